/*
 * Sets up the game's dependency injection with the StrangeIoC binders. The constructor reads the
 * shared application instance and then calls StartStrange, which runs a fixed series of binding
 * groups: lifecycle, config models, services, signal-to-command links, game events, level and map
 * UI signals, and state models, followed by a save checker and the managers. Most bindings are
 * singletons marked CrossContext, so every class that injects the type gets the same object, both
 * here and in other contexts. Asset configs are bound as the exact objects loaded from Resources,
 * and only when a load returns an object.
 */
using strange.extensions.command.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using TabTale;
using strange.extensions.injector.api;


namespace TabTale
{
    /// <summary>
    /// All of the class's own work happens inside the constructor, so every binding below exists as
    /// soon as an instance is built with its view.
    /// </summary>
    public class GameContext : BaseContext
    {
        /// <summary>
        /// Holds whatever GameApplication.Instance returns when the constructor runs, null
        /// included; later changes to that static property are not picked up here.
        /// </summary>
        IGameApplication _container;
        /// <summary>
        /// The base constructor runs first with the view. Only after that is the application looked
        /// up and the bindings made, so anything BaseContext does on construction happens before
        /// any binding from StartStrange exists.
        /// </summary>
        public GameContext(MonoBehaviour view)
            : base(view)
        {
            _container = GameApplication.Instance;

            // Binding is synchronous inside the constructor, so the caller receives a context
            // whose bindings are already registered.
            StartStrange();

        }

        /// <summary>
        /// Runs the binding groups in a fixed order. A binding is resolved when a type is injected,
        /// not when it is bound, so the order of plain Bind calls has little effect. The Unbind and
        /// ReBind calls act on whatever is registered at the moment they run, so moving groups
        /// around changes what those calls find.
        /// </summary>
        public void StartStrange()
        {
            BindLifecycle();
            BindConfigModels();
            BindServices();
            BindCommands();
            BindEvents();
            BindLevelUIEvents();
            BindMapUIEvents();
            BindStateModels();

            // Bound here rather than in a group method: one SaveGameChecker is created at its
            // first injection and shared with other contexts.
            injectionBinder.Bind<SaveGameChecker>().ToSingleton().CrossContext();
            BindManagers();
        }

        /// <summary>
        /// Binds the asset-backed configs and storages and the manager classes. None of the
        /// bindings in this method uses CrossContext, so other contexts cannot inject these objects
        /// through this context.
        /// </summary>
        private void BindManagers()
        {
            // Resources.Load returns null when no asset of that type exists at that path under a
            // Resources folder. In that case no binding is made, and any class that injects
            // GameConfig has nothing to resolve. Each load in this method follows the same
            // pattern, with the path equal to the type name.
            var gameConfig = Resources.Load<GameConfig>("GameConfig");
            if (gameConfig != null)
            {
                // ToValue binds the loaded asset object itself rather than creating a new
                // instance. Every injection therefore receives that one object, and a change made
                // through one consumer is seen by all the others.
                injectionBinder.Bind<GameConfig>().ToValue(gameConfig);
            }

            var guiConfig = Resources.Load<GUIConfig>("GUIConfig");
            if (guiConfig != null)
            {
                injectionBinder.Bind<GUIConfig>().ToValue(guiConfig);
            }

            var itemManagerConfig = Resources.Load<ItemManagerConfig>("ItemManagerConfig");
            if (itemManagerConfig != null)
            {
                injectionBinder.Bind<ItemManagerConfig>().ToValue(itemManagerConfig);
            }

            var gameStorage = Resources.Load<GameStorage>("GameStorage");
            if(gameStorage != null)
            {
                injectionBinder.Bind<GameStorage>().ToValue(gameStorage);
            }

            var spriteStorage = Resources.Load<SpriteStorage>("SpriteStorage");
            if(spriteStorage != null)
            {
                injectionBinder.Bind<SpriteStorage>().ToValue(spriteStorage);
            }

            var tutorialLevelstorage = Resources.Load<TutorialLevelStorage>("TutorialLevelStorage");
            if (tutorialLevelstorage != null)
            {
                injectionBinder.Bind<TutorialLevelStorage>().ToValue(tutorialLevelstorage);
            }

            // The two transition assets use the same load-and-bind pattern. A missing asset
            // affects only the consumers of that transition type.
            var slideTransition = Resources.Load<SlideTransition>("SlideTransition");
            if (slideTransition != null)
            {
                injectionBinder.Bind<SlideTransition>().ToValue(slideTransition);
            }

            var scaleTransition = Resources.Load<ScaleTransition>("ScaleTransition");
            if (scaleTransition != null)
            {
                injectionBinder.Bind<ScaleTransition>().ToValue(scaleTransition);
            }

            // Interface-to-class singletons: a class that asks for IGameManager gets one shared
            // GameManager, and the same holds for the GUI, shop and item managers on the next
            // lines.
            injectionBinder.Bind<IGameManager>().To<GameManager>().ToSingleton();
            injectionBinder.Bind<IGUIManager>().To<GUIManager>().ToSingleton();
            injectionBinder.Bind<IShopManager>().To<ShopManager>().ToSingleton();
            injectionBinder.Bind<IItemManager>().To<ItemManager>().ToSingleton();

            // Bound to its own class as a singleton. It is a separate object from the
            // IAnalyticsService binding made in BindServices.
            injectionBinder.Bind<AnalyticsManager>().ToSingleton();
            // Five handlers share the IPurchaseHandler key and are told apart only by the name
            // string. A consumer must ask for the exact name; for example, an injection named
            // "Coins" gets a CoinItemPurchaseHandler. None of them is a singleton, so each
            // injection builds a new handler, and a misspelled name on either side leaves that
            // injection without a binding.
            injectionBinder.Bind<IPurchaseHandler>().To<PowerupPurchaseHandler>().ToName("Powerup");
            injectionBinder.Bind<IPurchaseHandler>().To<RewardItemPurchaseHandler>().ToName("Reward");
            injectionBinder.Bind<IPurchaseHandler>().To<BoostItemPurchaseHandler>().ToName("Boost");
            injectionBinder.Bind<IPurchaseHandler>().To<CoinItemPurchaseHandler>().ToName("Coins");
            injectionBinder.Bind<IPurchaseHandler>().To<DoorItemPurchaseHandler>().ToName("CorridorDoors");
            // One InterventionManager is shared by every class in this context that injects the
            // interface.
            injectionBinder.Bind<IInterventionManager>().To<InterventionManager>().ToSingleton();

            // There is no ToSingleton here, so each class that injects IPhaseManager gets its own
            // new PhaseManager, and state held by one of them is not visible to another.
            injectionBinder.Bind<IPhaseManager>().To<PhaseManager>();

            // The manager is bound before its storage asset is loaded. Because bindings resolve
            // only at injection time, the order of these two steps does not matter.
            injectionBinder.Bind<IGraffitiManager>().To<GraffitiManager>().ToSingleton();
            var graffitiStorage = Resources.Load<GraffitiStorage>("GraffitiStorage");
            if(graffitiStorage != null)
            {
                injectionBinder.Bind<GraffitiStorage>().ToValue(graffitiStorage);
            }
        }

        /// <summary>
        /// Links signals to commands: when a bound signal is dispatched, the command binder runs
        /// the command mapped to it. This method also contains two injection bindings that are not
        /// commands.
        /// </summary>
        private void BindCommands()
        {
            // This signal uses SafeBind while the two after it use plain Bind. The effect of each
            // call comes from the respective binder method, so keep the form a signal already has
            // when editing.
            commandBinder.SafeBind<MysteryBoxOpenedSignal>().To<ShowMysteryBoxModalCommand>();
            commandBinder.Bind<OpenMysteryBoxSignal>().To<OpenMysteryBoxCommand>();
            commandBinder.Bind<DoubleUpMysteryBoxSignal>().To<DoubleUpMysteryBoxCommand>();

            // Removes any existing cross-context binding for RewardedAdResultSignal before binding
            // it again. A context built later therefore replaces the binding an earlier context
            // left in the shared binder instead of binding the same key a second time.
            injectionBinder.CrossContextBinder.Unbind<RewardedAdResultSignal>();
            // Bound directly on the shared cross-context binder and marked CrossContext, so every
            // context injects the same signal instance, and a result dispatched in one context
            // reaches listeners in the others.
            injectionBinder.CrossContextBinder.Bind<RewardedAdResultSignal>().ToSingleton().CrossContext();

            // An injection binding placed among the commands: IAudience resolves to a single
            // PsdkAudienceProvider that is shared across contexts.
            injectionBinder.Bind<IAudience>().To<PsdkAudienceProvider>().ToSingleton().CrossContext();
            // Dispatching PurchasedIAPSignal runs PurchaseItemGroupCommand.
            commandBinder.Bind<PurchasedIAPSignal>().To<PurchaseItemGroupCommand>();
        }

        /// <summary>
        /// Binds the start and destroy signals that the context's lifecycle dispatches.
        /// </summary>
        void BindLifecycle()
        {
            // Both signals are singletons local to this context, so a dispatcher and its listeners
            // share one instance; other contexts cannot inject either of them from here.
            injectionBinder.Bind<StartSignal>().ToSingleton();
            injectionBinder.Bind<OnDestroySignal>().ToSingleton();
            // Launching the context dispatches StartSignal once, which runs the StartCommand.
            commandBinder.Bind<StartSignal>().To<StartCommand>().Once();
        }

        /// <summary>
        /// Shared services. Every binding in this method is CrossContext, and most are singletons,
        /// so other contexts inject the same instances as this one.
        /// </summary>
        void BindServices()
        {
            injectionBinder.Bind<DeltaDNAEventsService>().ToSingleton().CrossContext();
            injectionBinder.Bind<AchievementStateModel>().ToSingleton().CrossContext();
            // This line and the ones for IRateUsService, IAnalyticsService and ICrashTools call
            // ReBind, while the other services call Bind. Changing one of them to Bind changes
            // which binder method handles a type that may already be registered.
            injectionBinder.ReBind<AchievementsConfigModel>().ToSingleton().CrossContext();
            // Bound to its own class without ToSingleton. Unlike the bindings around it, each
            // injection of AchievementTracker gets a new instance, in any context.
            injectionBinder.Bind<AchievementTracker>().To<AchievementTracker>().CrossContext();
            injectionBinder.Bind<AchievementManager>().ToSingleton().CrossContext();
            injectionBinder.ReBind<IRateUsService>().To<RateUsService>().ToSingleton().CrossContext();
            injectionBinder.Bind<PictureLoadingManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<Store>().ToSingleton().CrossContext();
            injectionBinder.Bind<ItemServices>().ToSingleton().CrossContext();
            injectionBinder.Bind<GeneralServices>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerInfoService>().ToSingleton().CrossContext();
            injectionBinder.Bind<OutfitService>().ToSingleton().CrossContext();
            injectionBinder.Bind<InterstitialChecker>().ToSingleton().CrossContext();
            // The full namespace makes TabTale.Analytics.IAnalyticsService the key. It resolves to
            // one AnalyticsService shared across contexts, separate from the AnalyticsManager
            // singleton bound in BindManagers.
            injectionBinder.ReBind<TabTale.Analytics.IAnalyticsService>().To<TabTale.Analytics.AnalyticsService>().ToSingleton().CrossContext();
            injectionBinder.ReBind<ICrashTools>().To<PSdkCrashTools>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// Config models bound as shared cross-context singletons. Each one is created at its first
        /// injection and then reused by every later consumer, whichever context it is in.
        /// </summary>
        void BindConfigModels()
        {
            injectionBinder.Bind<LevelConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<VisualStyleConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<LayoutConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<MapConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<WatcherConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<WatcherBeamConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerupConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<OutfitConfigModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<PhaseConfigModel>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// MapStateModel is the only binding in this method. As a cross-context singleton, its
        /// contents live as long as the binding does, not as long as any single consumer.
        /// </summary>
        void BindStateModels()
        {
            injectionBinder.Bind<MapStateModel>().ToSingleton().CrossContext();

        }

        /// <summary>
        /// Game event signals. Each is a singleton, so a dispatcher and its listeners meet on one
        /// instance. CrossContext lets a listener added in another context hear a dispatch made
        /// here, and the reverse. Removing CrossContext from one of them leaves other contexts
        /// unable to inject this context's instance.
        /// </summary>
        void BindEvents()
        {
            injectionBinder.Bind<RefreshHudButtons>().ToSingleton().CrossContext();
            injectionBinder.Bind<ForceHeroToSafeZone>().ToSingleton().CrossContext();
            injectionBinder.Bind<OnDoorUnlocked>().ToSingleton().CrossContext();
            injectionBinder.Bind<OnCostumeUnlocked>().ToSingleton().CrossContext();

            injectionBinder.Bind<GameObjectReferencesValid>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelInitialized>().ToSingleton().CrossContext();
            injectionBinder.Bind<BriefingStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<BriefingFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<FeedingStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<FeedingUpdate>().ToSingleton().CrossContext();
            injectionBinder.Bind<FeedingEnded>().ToSingleton().CrossContext();
            injectionBinder.Bind<HeroLeftPatron>().ToSingleton().CrossContext();
            injectionBinder.Bind<HungerChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<FoodLaunched>().ToSingleton().CrossContext();
            injectionBinder.Bind<IncreaseBonusScore>().ToSingleton().CrossContext();

            injectionBinder.Bind<IncreaseScore>().ToSingleton().CrossContext();
            injectionBinder.Bind<ScoreChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<Caught>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelTimerUpdated>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReviveAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReviveAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReviveStart>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReviveSuccess>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReviveFailed>().ToSingleton().CrossContext();

            injectionBinder.Bind<StartWithTargetsBreathing>().ToSingleton().CrossContext();
            injectionBinder.Bind<StopWithTargetsBreathing>().ToSingleton().CrossContext();
            injectionBinder.Bind<AlertWatcher>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronAngered>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronStartedBlinking>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronLeft>().ToSingleton().CrossContext();
            injectionBinder.Bind<HeroSavedFromBeam>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelTimeDroppedBelowTutorialLimit>().ToSingleton().CrossContext();
            injectionBinder.Bind<AngryPatronsNewCount>().ToSingleton().CrossContext();
            injectionBinder.Bind<GoToLevel>().ToSingleton().CrossContext();
            // GoToMap is the only signal in this method without CrossContext, so only classes
            // injected through this context share it.
            injectionBinder.Bind<GoToMap>().ToSingleton();
            injectionBinder.Bind<StarEarned>().ToSingleton().CrossContext();
            injectionBinder.Bind<GameplayStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelWon>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelFailed>().ToSingleton().CrossContext();

            injectionBinder.Bind<LevelEndAnimationsStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelEndAnimationsEnded>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelRestart>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelRetry>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelTogglePause>().ToSingleton().CrossContext();
            injectionBinder.Bind<PickedCurrency>().ToSingleton().CrossContext();
            injectionBinder.Bind<PickedMisteryBox>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerUpStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerUpBlink>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerUpFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerUpTimerUpdated>().ToSingleton().CrossContext();
            injectionBinder.Bind<OdieArrived>().ToSingleton().CrossContext();
            injectionBinder.Bind<TomPowerupPicked>().ToSingleton().CrossContext();
            injectionBinder.Bind<TomRunStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<TomDanceStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<TomDanceUpdate>().ToSingleton().CrossContext();
            injectionBinder.Bind<TomDanceEnded>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronSwitchMood>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronBlockingStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<PatronBlockingEnded>().ToSingleton().CrossContext();
            injectionBinder.Bind<TeleportationSucceeded>().ToSingleton().CrossContext();
            injectionBinder.Bind<CostumeWorn>().ToSingleton().CrossContext();
            injectionBinder.Bind<CostumeRemoved>().ToSingleton().CrossContext();
            injectionBinder.Bind<NewStuffUnlocked>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialPowerupActivated>().ToSingleton().CrossContext();
            injectionBinder.Bind<CurrencyStateChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelDropSoftCurrency>().ToSingleton().CrossContext();
            injectionBinder.Bind<SuppressedWatcherAlert>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialIntroducingPowerupSpawned>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialOdiePowerupSpawned>().ToSingleton().CrossContext();
            injectionBinder.Bind<WatcherSpreadingNormalBeam>().ToSingleton().CrossContext();
            injectionBinder.Bind<WatcherSpreadingAlertBeam>().ToSingleton().CrossContext();
            injectionBinder.Bind<SingleUseItemQuantuityChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<LastAdditiveSceneLoaded>().ToSingleton().CrossContext();
            injectionBinder.Bind<StartScenesSequenceLoading>().ToSingleton().CrossContext();
            injectionBinder.Bind<UnlockDoorModalPopupAnimOutFinished>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// Mixes local and shared signals. The objective-slide, end-screen animation,
        /// big-countdown, pause-panel started and animation, and gate-panel signals are local to
        /// this context; the rest are CrossContext.
        /// </summary>
        void BindLevelUIEvents()
        {
            injectionBinder.Bind<ObjectiveSlideInFinished>().ToSingleton();
            injectionBinder.Bind<ObjectiveSlideOutFinished>().ToSingleton();
            injectionBinder.Bind<ShowEndScreen>().ToSingleton().CrossContext();
            injectionBinder.Bind<EndScreenModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EndScreenAnimationInFinished>().ToSingleton();
            injectionBinder.Bind<EndScreenAnimationOutFinished>().ToSingleton();
            injectionBinder.Bind<BigCountdownModalStarted>().ToSingleton();
            injectionBinder.Bind<QuitAppModalOpen>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuitAppModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuitPanelAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuitPanelAnimationOutFinished>().ToSingleton().CrossContext();
            // PausePanelModalOpen is shared across contexts, but the pause-panel started and
            // animation signals after it are local. A listener in another context can therefore
            // hear the open request but not those follow-up signals.
            injectionBinder.Bind<PausePanelModalOpen>().ToSingleton().CrossContext();
            injectionBinder.Bind<PausePanelModalStarted>().ToSingleton();
            injectionBinder.Bind<PausePanelAnimationInFinished>().ToSingleton();
            injectionBinder.Bind<PausePanelAnimationOutFinished>().ToSingleton();
            injectionBinder.Bind<GatePanelModalStarted>().ToSingleton();
            injectionBinder.Bind<GatePanelAnimationInFinished>().ToSingleton();
            injectionBinder.Bind<GatePanelAnimationOutFinished>().ToSingleton();
            // The gate currency-unlock signal is local like the other gate-panel signals, so its
            // dispatcher and listeners must both be injected through this context.
            injectionBinder.Bind<GateUnlockWithCurrencySignal>().ToSingleton();
            injectionBinder.Bind<ReviveModalStarted>().ToSingleton().CrossContext();

            injectionBinder.Bind<StoryIntroModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<StoryIntroAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<StoryIntroAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxOpen>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxRewardStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxRewardInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxRewardOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxPrizeListStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxPrizeListInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalMysteryBoxPrizeListOutFinished>().ToSingleton().CrossContext();

            injectionBinder.Bind<ModalFacebookPermissionPopupStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalFacebookPermissionPopupInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalFacebookPermissionPopupOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<MysteryBoxIsOpenFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<MysteryBoxTutorialBought>().ToSingleton().CrossContext();
            injectionBinder.Bind<PowerupUpgradedFirstTimeInShop>().ToSingleton().CrossContext();
            injectionBinder.Bind<SetupTutorialInLevel>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialStepStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialStepFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalYearBookStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalYearBookOutFinished>().ToSingleton().CrossContext();

            injectionBinder.Bind<ModalPrelevelBoosterStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<PreLevelPopupBoosterOpened>().ToSingleton().CrossContext();
            injectionBinder.Bind<PrelevelBoosterAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<PrelevelBoosterAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<BoosterNotificationAnimStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<BoosterNotificationAnimOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<CheckNextDoorTutorialInCorridorStart>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialClickOnFirstDoorInCorridorStart>().ToSingleton().CrossContext();
            injectionBinder.Bind<CheckNextDoorTutorialInCorridorFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelCompletedMapUI>().ToSingleton().CrossContext();
            // The three OnEmpty close signals are separate types, so a listener must subscribe to
            // each one it needs.
            injectionBinder.Bind<OnEmptyModalClose>().ToSingleton().CrossContext();
            injectionBinder.Bind<OnEmptyCatalogModalClose>().ToSingleton().CrossContext();
            injectionBinder.Bind<OnEmptyAgeGateModalClose>().ToSingleton().CrossContext();
        }

        /// <summary>
        /// Every signal in this method is a cross-context singleton. The map popups, corridor
        /// arrows, shop, catalog and character-selection signals are therefore shared with any
        /// other context that injects them.
        /// </summary>
        void BindMapUIEvents()
        {
            injectionBinder.Bind<PreLevelPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<PreLevelPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<PreLevelPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<OutOfLivesPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<OutOfLivesPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<GetMoreLivesPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<GetMoreLivesPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<AskForLivesPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<AskForLivesPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<RewardNotificationPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<RewardNotificationPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<EnergyRestoredPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EnergyRestoredPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<RestoringPurchasesPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<RestoringPurchasesCloseModal>().ToSingleton().CrossContext();
            injectionBinder.Bind<RestorePurchaseClicked>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalSelectHeroPopupStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalSelectHeroPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventNotConnectedPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventNotConnectedPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventNoEventsPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventNoEventsPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventAvailableEventsPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventAvailableEventsPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventEnterNamePopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventEnterNamePopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<MessagesPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<MessagesPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<MessagesPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<RefreshMessagesUI>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReadMessagePopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ReadMessagePopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<CurrentEventPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventLeaderboardPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<SettingsPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<SettingsPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<SettingsPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShopModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShopPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShopPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<LeftCorridorArrowButtonClick>().ToSingleton().CrossContext();
            injectionBinder.Bind<RightCorridorArrowButtonClick>().ToSingleton().CrossContext();
            injectionBinder.Bind<LeftCorridorArrowButtonChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<RightCorridorArrowButtonChanged>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionModalStarted>().ToSingleton().CrossContext();

            // These door signals are separate types from OnDoorUnlocked in BindEvents and from the
            // "CorridorDoors" purchase handler; this class makes no link between them.
            injectionBinder.Bind<UnlockDoorModalPopupStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<CorridorDoorUnlocked>().ToSingleton().CrossContext();

            injectionBinder.Bind<CharacterSelectionPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<RateUsModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<RateUsAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<DailyRewardModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<DailyRewardAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<UnlockPopupModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<UnlockPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<OpenPreLevelPopup>().ToSingleton().CrossContext();
            injectionBinder.Bind<PromptModalStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<PromptAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowRateUsPanel>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowPromptPanel>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionShowBig>().ToSingleton().CrossContext();
            injectionBinder.Bind<BuyNotificationPopupStarted>().ToSingleton().CrossContext();
            injectionBinder.Bind<BuyNotificationPopupAnimationInFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<BuyNotificationPopupAnimationOutFinished>().ToSingleton().CrossContext();
            injectionBinder.Bind<UnlocGiftBoxAnimOpenFinished>().ToSingleton().CrossContext();
            // Shop, catalog and character selection each have a separate opened signal and closed
            // signal, each a singleton of its own, so tracking whether a panel is open requires
            // listening to both.
            injectionBinder.Bind<ShopOpenedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShopClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CatalogOpenedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CatalogClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionOpenedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionClosedSignal>().ToSingleton().CrossContext();
            // These three closed signals are different types from the OnEmpty close signals in
            // BindLevelUIEvents. Dispatching one of them does not reach listeners of the other.
            injectionBinder.Bind<FakeEmptyModalClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FakeEmptyCatalogModalClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FakeEmptyAgeGateModalClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CharacterSelectionNewElementInCenter>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlaySoundInAnimation>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalCreditsAnimationIN>().ToSingleton().CrossContext();
            injectionBinder.Bind<ModalCreditsAnimationOUT>().ToSingleton().CrossContext();
            injectionBinder.Bind<LevelChosen>().ToSingleton().CrossContext();
            injectionBinder.Bind<EventModalRequested>().ToSingleton().CrossContext();
            // The tutorial map and level animation signals are four separate singletons, so the in
            // and out events for map and level must be dispatched and listened to individually.
            injectionBinder.Bind<TutorialMapAnimInFinised>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialMapAnimOutFinised>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialLevelAnimInFinised>().ToSingleton().CrossContext();
            injectionBinder.Bind<TutorialLevelAnimOutFinised>().ToSingleton().CrossContext();
            injectionBinder.Bind<FinishTutorialMapStep>().ToSingleton().CrossContext();
            injectionBinder.Bind<WatcherWarningShown>().ToSingleton().CrossContext();
            injectionBinder.Bind<OutroIn>().ToSingleton().CrossContext();
            injectionBinder.Bind<PhaseCompleted>().ToSingleton().CrossContext();
            injectionBinder.Bind<UpdateCharacterIcon>().ToSingleton().CrossContext();
        }
    }
}
