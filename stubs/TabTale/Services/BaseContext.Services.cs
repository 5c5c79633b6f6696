// Stand-in plug-in services bound into every context: the plug-ins' interfaces to their stand-ins,
// their signals as singletons, all shared across contexts. A key already bound (by an earlier
// context) is left as it is. IAudience and DeltaDNAEventsService are the game's to bind.
using strange.extensions.injector.api;
using TabTale.Publishing;

namespace TabTale
{
	public partial class BaseContext
	{
		partial void BindPluginServices()
		{
			PluginBinding<RequestRewardedAdsSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RewardedAdResultSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RewardedAdReadySignal>()?.ToSingleton().CrossContext();
			PluginBinding<RewardedAdWillShowSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RewardedAdClosedSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RequestInterstitialSignal>()?.ToSingleton().CrossContext();
			PluginBinding<InterstitialDoneSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RequestAppShelfSignal>()?.ToSingleton().CrossContext();
			PluginBinding<LocationLoadedSignal>()?.ToSingleton().CrossContext();
			PluginBinding<IRewardedAds>()?.To<RewardedAdsService>().ToSingleton().CrossContext();
			PluginBinding<ILocationManager>()?.To<LocationManager>().ToSingleton().CrossContext();

			PluginBinding<PurchasedIAPSignal>()?.ToSingleton().CrossContext();
			PluginBinding<IBillingService>()?.To<BillingService>().ToSingleton().CrossContext();

			PluginBinding<SocialNetworkLoginCompletedSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RelationshipsUpdateSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RelationshipsScoresUpdateSignal>()?.ToSingleton().CrossContext();
			PluginBinding<RequestReceivedSignal>()?.ToSingleton().CrossContext();
			PluginBinding<ISocialService>()?.To<SocialService>().ToSingleton().CrossContext();
			PluginBinding<ISocialNetworkService>()?.To<SocialNetworkService>().ToSingleton().CrossContext();
			PluginBinding<SocialServiceEvents>()?.ToSingleton().CrossContext();
			PluginBinding<RequestsManager>()?.ToSingleton().CrossContext();
			PluginBinding<RemoteImageService>()?.ToSingleton().CrossContext();
			PluginBinding<EventSystemService>()?.ToSingleton().CrossContext();
			var socialSync = new SocialSync();
			PluginBinding<SocialSync>()?.ToValue(socialSync).CrossContext();
			PluginBinding<ISocialSync>()?.ToValue(socialSync).CrossContext();

			PluginBinding<ModelSyncStartSignal>()?.ToSingleton().CrossContext();
			PluginBinding<ModelSyncCompletedSignal>()?.ToSingleton().CrossContext();
			var modelSync = new ModelSyncService();
			PluginBinding<ModelSyncService>()?.ToValue(modelSync).CrossContext();
			PluginBinding<ISyncService>()?.ToValue(modelSync).CrossContext();

			PluginBinding<TabTale.Analytics.IAnalyticsService>()?.To<TabTale.Analytics.AnalyticsService>().ToSingleton().CrossContext();
			PluginBinding<ICrashTools>()?.To<PSdkCrashTools>().ToSingleton().CrossContext();
			PluginBinding<IRateUsService>()?.To<RateUsService>().ToSingleton().CrossContext();
		}

		/// <summary>A new binding of T, or null when T is already bound here or across contexts.</summary>
		IInjectionBinding PluginBinding<T>()
		{
			return injectionBinder.GetBinding<T>() == null ? injectionBinder.Bind<T>() : null;
		}
	}
}
