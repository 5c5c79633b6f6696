// Stand-in for the maker's game framework: the base context, which binds the framework's own models,
// services and signals before the game's context adds its own, then lets the plug-in stand-ins bind
// theirs (BindPluginServices, implemented with them).
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;

namespace TabTale
{
	public partial class BaseContext : MVCSContext
	{
		public BaseContext(MonoBehaviour view) : base(view)
		{
			BindFramework();
			BindConfigModels();
			BindStateModels();
			BindFrameworkServices();
			BindFrameworkSignals();
			BindPluginServices();
		}

		/// <summary>Binds the plug-in stand-ins (written beside them).</summary>
		partial void BindPluginServices();

		/// <summary>Dispatches StartSignal, when the context binds it, once every binding is made.</summary>
		public virtual void Launch()
		{
			injectionBinder.DispatchIfBound<StartSignal>();
		}

		/// <summary>Dispatches OnDestroySignal, when the context binds it, as the context goes.</summary>
		public override void OnRemove()
		{
			injectionBinder.DispatchIfBound<OnDestroySignal>();
			base.OnRemove();
		}

		/// <summary>A singleton shared by every context, unless one is bound already (by a context still alive).</summary>
		protected IInjectionBinding BindShared<T>()
		{
			return injectionBinder.GetBinding<T>() != null ? null : injectionBinder.Bind<T>().ToSingleton().CrossContext();
		}

		protected IInjectionBinding BindShared<TKey, TConcrete>() where TConcrete : TKey
		{
			return injectionBinder.GetBinding<TKey>() != null ? null : injectionBinder.Bind<TKey>().To<TConcrete>().ToSingleton().CrossContext();
		}

		protected IInjectionBinding BindSharedValue<T>(T value)
		{
			return injectionBinder.GetBinding<T>() != null ? null : injectionBinder.Bind<T>().ToValue(value).CrossContext();
		}

		void BindFramework()
		{
			injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
			var app = GameApplication.Instance;
			BindSharedValue<IGameApplication>(app);
			BindSharedValue<IRoutineRunner>(app.RoutineRunner);
			var backButton = app.GetService<BackButtonService>();
			BindSharedValue(backButton);
			BindSharedValue<IBackButtonService>(backButton);
			BindSharedValue(SoundManagerObject());
			BindShared<ITTLogger, TTLogger>();
		}

		void BindConfigModels()
		{
			BindShared<ItemConfigModel>();
			BindShared<ItemGroupConfigModel>();
			BindShared<RewardItemConfigModel>();
			BindShared<RewardConfigModel>();
			BindShared<GeneralParameterConfigModel>();
			BindShared<CollectibleConfigModel>();
			BindShared<LeaderboardConfigModel>();
			BindShared<IAPConfigModel>();
			BindShared<EventConfigModel>();
			BindShared<AchievementsConfigModel>();
		}

		void BindStateModels()
		{
			BindShared<GameStateModel>();
			BindShared<InventoryStateModel>();
			BindShared<CurrencyStateModel>();
			BindShared<ProgressStateModel>();
			BindShared<LevelStateModel>();
			BindShared<MatchStateModel>();
			BindShared<SettingsStateModel>();
			BindShared<SocialStateModel>();
			BindShared<RewardStateModel>();
			BindShared<RateUsStateModel>();
			BindShared<RelationshipStateModel>();
			BindShared<RelationshipScoreStateModel>();
			BindShared<RequestStateModel>();
			BindShared<EventStateModel>();
			BindShared<EnergyStateModel>();
			BindShared<DailyRewardStateModel>();
		}

		void BindFrameworkServices()
		{
			BindShared<ObjectPool>();
			BindShared<IModalityManager, ModalityManager>();
			BindShared<IGeneralDialogService, GeneralDialogService>();
			BindShared<NetworkCheck>();
			BindShared<ServerTime>();
			BindShared<StoreManager>();
			BindShared<IStoreManager, StoreManager>();
			BindShared<RestrictionVerifier>();
			BindShared<GameElementsCollector>();
			BindShared<RewardService>();
			BindShared<EnergySystemService>();
		}

		void BindFrameworkSignals()
		{
			BindShared<FirstWinInLevelSignal>();
			BindShared<EnergyChargeCompleteSignal>();
			// A signal bound already belongs to a context still alive, whose commands run on it.
			if (BindShared<CollectGameElementsSignal>() != null) commandBinder.Bind<CollectGameElementsSignal>().To<CollectGameElementsCommand>();
		}

		/// <summary>The sound manager, on its own object kept across scene loads.</summary>
		static SoundManager SoundManagerObject()
		{
			var go = GameObject.Find(SoundManager.ObjectName);
			var manager = go != null ? go.GetComponent<SoundManager>() : null;
			if (manager != null) return manager;
			go = new GameObject(SoundManager.ObjectName);
			Object.DontDestroyOnLoad(go);
			return go.AddComponent<SoundManager>();
		}
	}
}
