// Stand-in plug-in services bound into every context: the plug-ins' interfaces to their stand-ins and
// their signals, as singletons shared by every context (a key already bound by a context still alive
// is left as it is). IAudience and DeltaDNAEventsService are the game's to bind.
using TabTale.Analytics;
using TabTale.Publishing;

namespace TabTale
{
	public partial class BaseContext
	{
		partial void BindPluginServices()
		{
			BindShared<RequestRewardedAdsSignal>();
			BindShared<RewardedAdResultSignal>();
			BindShared<RewardedAdReadySignal>();
			BindShared<RewardedAdWillShowSignal>();
			BindShared<RewardedAdClosedSignal>();
			BindShared<RequestInterstitialSignal>();
			BindShared<InterstitialDoneSignal>();
			BindShared<RequestAppShelfSignal>();
			BindShared<LocationLoadedSignal>();
			BindShared<IRewardedAds, RewardedAdsService>();
			BindShared<ILocationManager, LocationManager>();

			BindShared<PurchasedIAPSignal>();
			BindShared<IBillingService, BillingService>();

			BindShared<SocialNetworkLoginCompletedSignal>();
			BindShared<RelationshipsUpdateSignal>();
			BindShared<RelationshipsScoresUpdateSignal>();
			BindShared<RequestReceivedSignal>();
			BindShared<ISocialService, SocialService>();
			BindShared<ISocialNetworkService, SocialNetworkService>();
			BindShared<SocialServiceEvents>();
			BindShared<RequestsManager>();
			BindShared<RemoteImageService>();
			BindShared<EventSystemService>();
			var socialSync = new SocialSync();
			BindSharedValue<SocialSync>(socialSync);
			BindSharedValue<ISocialSync>(socialSync);

			BindShared<ModelSyncStartSignal>();
			BindShared<ModelSyncCompletedSignal>();
			var modelSync = new ModelSyncService();
			BindSharedValue<ModelSyncService>(modelSync);
			BindSharedValue<ISyncService>(modelSync);

			BindShared<IAnalyticsService, AnalyticsService>();
			BindShared<ICrashTools, PSdkCrashTools>();
			BindShared<IRateUsService, RateUsService>();
		}
	}
}
