/*
 * Runs one level of play. LoadLevel builds the room, obstacles, seats, patrons, safe zone, hero,
 * watcher and optional principal from the layout and visual-style configs. SetGameMode then picks
 * the win test for the level's game mode by assigning levelRequirementsMet. Update walks a state
 * machine from INITIALIZING_LEVEL, which takes three frames, into BRIEFING; objective and optional
 * pre-level booster signals then lead to StartGamePlay and PLAYING. A multicast updater delegate
 * carries GameplayUpdater, which counts the level timer down and is removed and re-added around
 * pause, tutorial steps and revive. Score, meal, patron and capture signals lead either to win
 * paths or to fail paths; both start timed end animations, after which the level offers a revive,
 * fails for good, or shows mystery-box rewards and the end screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;

public class Game : GameView
{
    #region State data
    /// <summary>
    /// Serves two roles. Its string form "100" is compared with level.id in OnReturnToMap to play
    /// the outro instead of loading the map. GetObjectiveScoreSecondary also returns it as a full
    /// objective result in the pass/fail modes.
    /// </summary>
    public const int LASTLEVEL_WIN_OUTRO = 100;

    /// <summary>
    /// Seconds of end animation after a win; fail causes use half of it (5 gives 2.5).
    /// SetPatronTurnDelays also splits it across the patrons, so 5 seconds with 10 patrons staggers
    /// them 0.5 seconds apart.
    /// </summary>
    public static float levelEndAnimationDuration = 5f;

    /// <summary>
    /// Properties marked Inject must be filled before Start runs, because Start uses them at once.
    /// The signal properties among them are subscribed in AddListeners or SetGameMode and
    /// dispatched from the gameplay methods below.
    /// </summary>
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject]
    public LevelInitialized levelInitialized { get; set; }
    [Inject]
    public BriefingStarted briefingStarted { get; set; }
    [Inject]
    public BriefingFinished briefingFinished { get; set; }
    [Inject]
    public IncreaseBonusScore increaseBonusScore { get; set; }
    [Inject]
    public IncreaseScore increaseScore { get; set; }
    [Inject]
    public ScoreChanged scoreChanged { get; set; }
    [Inject]
    public Caught caught { get; set; }
    [Inject]
    public GoToMap goToMap { get; set; }
    [Inject]
    public LevelRestart levelRestart { get; set; }
    [Inject]
    public LevelRetry levelRetry { get; set; }
    [Inject]
    public GameplayStarted gameplayStarted { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]
    public LevelTimerUpdated levelTimerUpdated { get; set; }
    [Inject]
    public StarEarned starEarned { get; set; }
    [Inject]
    public LevelWon levelWon { get; set; }
    [Inject]
    public LevelFailed levelFailed { get; set; }
    [Inject]
    public LevelEndAnimationsStarted levelAnimationsStarted { get; set; }
    [Inject]
    public LevelEndAnimationsEnded levelAnimationsEnded { get; set; }
    [Inject]
    public ShowEndScreen showEndScreen { get; set; }
    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }
    [Inject]
    public ReviveStart reviveStart { get; set; }
    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }
    [Inject]
    public ReviveFailed reviveFailed { get; set; }
    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }
    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }
    [Inject]
    public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }
    [Inject]
    public PatronLeft patronLeft { get; set; }
    [Inject]
    public FeedingEnded feedingEnded { get; set; }
    [Inject]
    public LayoutConfigModel layoutModel { get; set; }
    [Inject]
    public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }
    [Inject]
    public VisualStyleConfigModel visualStyleModel { get; set; }
    [Inject]
    public PatronConfigModel patronModel { get; set; }
    [Inject]
    public WatcherConfigModel watcherModel { get; set; }
    [Inject]
    public WatcherBeamConfigModel watcherBeamModel { get; set; }
    [Inject]
    public PatronSwitchMood patronSwitchMood { get; set; }
    [Inject]
    public PatronStartedBlinking patronStartedBlinking { get; set; }
    /// <summary>
    /// Its listener is added per game mode in SetGameMode: anger management fails on the first
    /// angry patron, and the riot mode counts distinct angry patrons.
    /// </summary>
    [Inject]
    public PatronAngered patronAngeredSignal { get; set; }
    [Inject]
    public AngryPatronsNewCount angryPatronsNewCount { get; set; }
    /// <summary>
    /// Same signal type as patronLeft. This property carries only the FIRST_TO_FINISH listener,
    /// while patronLeft carries OnPatronLeft for every mode.
    /// </summary>
    [Inject]
    public PatronLeft patronLeftSignal { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public SetupTutorialInLevel setupTutorialInLevel { get; set; }
    [Inject]
    public TabTale.MapStateModel mapStateModel { get; set; }
    [Inject]
    public MapConfigModel mapConfigModel { get; set; }
    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public GameStorage GameStorage { get; set; }
    [Inject]
    public ObjectPool ObjectPool { get; set; }
    [Inject]
    public TabTale.ItemConfigModel itemConfigModel { get; set; }
    [Inject]
    public OutfitService outfitService { get; set; }
    [Inject]
    public TabTale.LevelStateModel levelStateModel { get; set; }
    [Inject]
    public TabTale.ProgressStateModel progressStateModel { get; set; }
    [Inject]
    public TabTale.NetworkCheck networkCheck { get; set; }
    [Inject]
    public HungerChanged hungerChanged { get; set; }
    [Inject]
    public BoosterNotificationAnimStarted BoosterNotificationAnimStarted { get; set; }
    [Inject]
    public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }
    [Inject]
    public GeneralServices generalServices { get; set; }
    [Inject]
    public IItemManager ItemManager { get; set; }
    [Inject]
    public TabTale.ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject]
    public TutorialStepStarted tutorialStepStarted { get; set; }
    [Inject]
    public TutorialStepFinished tutorialStepFinished { get; set; }
    [Inject]
    public TabTale.OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }
    [Inject]
    public TabTale.MysteryBoxOpenedSignal mysteryBoxOpenedSignal { get; set; }
    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
    [Inject]
    public TabTale.CurrencyStateModel currenyStateModel { get; set; }
    [Inject]
    public TabTale.MatchStateModel matchStateModel { get; set; }
    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }
    [Inject]
    public TabTale.GeneralParameterConfigModel generalParameterConfig { get; set; }
    [Inject]
    public TabTale.EnergySystemService energySystemService { get; set; }
    [Inject]
    public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
    [Inject]
    public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }
    [Inject]
    public TabTale.EventStateModel eventStateModel { get; set; }
    [Inject]
    public TabTale.EventSystemService eventSystemService { get; set; }
    [Inject]
    public TabTale.EventConfigModel eventConfigModel { get; set; }
    [Inject]
    public TabTale.FirstWinInLevelSignal firstWinInLevel { get; set; }
    [Inject]
    public OutroIn outroIn { get; set; }
    [Inject]
    public ModalPrelevelBoosterStarted modalPrelevelBoosterStarted { get; set; }
    [Inject]
    public BoosterNotificationAnimOutFinished boosterNotificationAnimOutFinished { get; set; }
    [Inject]
    public TabTale.IModalityManager modalityManager { get; set; }
    [Inject]
    public TabTale.RequestInterstitialSignal requestInterstitialSignal { get; set; }
    [Inject]
    public TabTale.InterstitialDoneSignal interstitialDoneSignal { get; set; }
    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }
    [Inject]
    public ObjectiveSlideOutFinished objectiveSlideOutFinished { get; set; }
    [Inject]
    public TabTale.IInterventionManager InterventionManager { get; set; }
    [Inject]
    public IGUIManager GuiManager { get; set; }


    //This is a static instance of Game.cs. It is set in Initialize.
    private static Game _game;
    /// <summary>
    /// Returns the instance stored by Initialize. When none is stored yet it only logs and still
    /// returns null, so callers that dereference it during early startup will fail.
    /// </summary>
    public static Game game
    {
        get
        {
            if (_game == null)
            {
                DevDebug.Log("NO!");
            }
            return _game;
        }
    }

    /// <summary>
    /// Current state-machine state. It is set directly to INITIALIZING_LEVEL in InitializeLevel and
    /// through SwitchState everywhere else; Update and GameplayUpdater branch on it.
    /// </summary>
    [HideInInspector]
    public Game.State state;
    /// <summary>
    /// Points, not meals: OnIncreaseScore adds meals times the "scoreByMeal" parameter. Most win
    /// tests compare this value with level.oneStarScore.
    /// </summary>
    [HideInInspector]
    public int score;
    /// <summary>
    /// Compared with level.minFinishedPhases in the COMPLETE_X_GRAFFITI win test and in the
    /// graffiti percentage. It is reset to 0 in InitializeLevel and raised outside this class.
    /// </summary>
    [HideInInspector]
    public int CountFinishedGrffiti;
    /// <summary>
    /// Raw meal count. OnIncreaseScore caps it at levelData.maxScore except in event mode. It is
    /// tested against star thresholds, levelData.minScore on time-out or when all patrons leave,
    /// and maxScore for a full win.
    /// </summary>
    [HideInInspector]
    public int mealsEaten;

    /// <summary>
    /// Invoked every Update. Initialize adds Empty so the delegate is never null when invoked or
    /// scanned. GameplayUpdater is added on play start, resume, revive and tutorial step end, and
    /// removed on pause, time-out and tutorial timer steps.
    /// </summary>
    [HideInInspector]
    public Updater updater = null;
    private Updater updaterBeforePause = null;

    /// <summary>
    /// Starts as Ready and becomes Playing at play start or unpause. shouldSkipUpdater halts the
    /// timer whenever it is not Playing, and TryOpenRevive refuses a revive unless it is still
    /// Playing.
    /// </summary>
    private MatchStatus matchStatus = MatchStatus.Ready;

    public LevelData levelData = null; //This class is a wrapper for the currently loaded level.

    private float hybernationTime = 3f;

    /// <summary>
    /// gameplayTimer is reset in StartGamePlay and is compared with patronDissapearancesStartTime
    /// to decide when the patron-blink cooldown starts ticking.
    /// </summary>
    [HideInInspector]
    public float gameplayTimer = 0; //How long the level has been going on for in seconds. 
    /// <summary>
    /// Starting time plus the outfit bonus. It is also the ceiling for levelTimeLeft when meals
    /// refill hunger or a revive adds time.
    /// </summary>
    [HideInInspector]
    public float levelTotalTime = 0;

    /// <summary>
    /// Float countdown of the level clock. In BELLY_RUMBLE and EVENT_MODE it doubles as the hunger
    /// value sent through hungerChanged and refilled by meals.
    /// </summary>
    public float levelTimeLeft = 0;

    /// <summary>
    /// Pooled objects. OnDestroy releases any still allocated and removes them from the pool before
    /// clearing the list.
    /// </summary>
    [HideInInspector]
    public List<GameObject> allCleaners = new List<GameObject>();
    
    // Revive
    private float reviveTime = 10f;
    /// <summary>
    /// Passed unchanged to reviveStart together with reviveTime when the revive popup opens.
    /// </summary>
    [HideInInspector]
    private bool showCacheButtonRevive = false;

    /// <summary>
    /// InitializeLevel regenerates its navigation map each level, after LoadLevel has placed the
    /// obstacles.
    /// </summary>
    public PolyNav2D polyNav;

    #endregion

    #region Private vars
    /// <summary>
    /// frameCounter is incremented in FixedUpdate, so it counts physics steps rather than rendered
    /// frames. It stops while Time.timeScale is 0 and is reset to 0 in InitializeLevel.
    /// </summary>
    [HideInInspector]
    public int frameCounter = 0; //Like Time.frameCount, but starts at 0 and ignores pausing
    /// <summary>
    /// Together with referencesValid, this spreads level initialization over three Update calls;
    /// both are cleared in InitializeLevel.
    /// </summary>
    private bool firstFramePassed = false;
    private bool referencesValid = false;
    /// <summary>
    /// Cache used by randomForThisFrame, so that every call made in the same physics step gets the
    /// same number.
    /// </summary>
    private int lastRandomFrame = 0;
    private int lastRandom = 0;

    /// <summary>
    /// Per-level collection counters, reset in InitializeLevel.
    /// </summary>
    [HideInInspector]
    public int hardCurrencyCollectedInLevel = 0;
    /// <summary>
    /// softCurrencyCollectedInLevel is raised by meal drops in OnFeedingEnded and added to the star
    /// coins when the coin total is computed.
    /// </summary>
    [HideInInspector]
    public int softCurrencyCollectedInLevel = 0;
    [HideInInspector]
    public int mysteryBoxesCollectedInLevel = 0;
    [HideInInspector]
    public int mysteryBoxesPremiumCollectedInLevel = 0;
    /// <summary>
    /// Sum of every increaseBonusScore dispatch this level: angered patrons, remaining time, or
    /// remaining hunger.
    /// </summary>
    [HideInInspector]
    public int colectedBonusScore = 0;

    /// <summary>
    /// Set true for MAIN and ANGER tutorial levels in OnSetupTutorialInLevel, which suppresses the
    /// remaining-time bonus on a win outside event mode.
    /// </summary>
    private bool ignoreIncreaseBonusScoreForRemainingTime = false;

    /// <summary>
    /// These drop chances and amounts are overwritten from the general parameters in
    /// InitializeLevel, where a missing key gives 0 and switches that drop off; OnFeedingEnded
    /// turns them into percentage bands.
    /// </summary>
    private int cahnceForSoftDropInLevelFirst = 25;
    private int cahnceForSoftDropInLevelSecond = 5;
    private int softDropInLevelFirst = 10;
    private int softDropInLevelSecond = 50;
    /// <summary>
    /// Set from the outfit service each level. When it is non-null, level time and coin totals are
    /// adjusted through the outfit service.
    /// </summary>
    [HideInInspector]
    public OutfitConfigData activeOutfit = null;
    /// <summary>
    /// Seconds added to levelTotalTime. In BELLY_RUMBLE it holds the outfit's hunger bonus instead
    /// of its time bonus.
    /// </summary>
    [HideInInspector]
    public int gameTimeBonusFromOutfit = 0;

    /// <summary>
    /// Fetched from this GameObject on first InitializeLevel if not already assigned; fail paths
    /// force its active power-up to quit.
    /// </summary>
    [HideInInspector]
    public PowerupManager powerupManager;

    #endregion

    #region public vars


    /// <summary>
    /// Reset to NONE each level and on restart or retry.
    /// </summary>
    [HideInInspector]
    public Game.CaughtBy coughtBy = Game.CaughtBy.NONE;

    /// <summary>
    /// Filled through AddAnimationGroupOptimizer.
    /// </summary>
    [HideInInspector]
    public List<AnimationGroupOptimizer> animationGroupOptimizers = new List<AnimationGroupOptimizer>();


    //Patron
    private int numPatronsBlinking = 0;
    /// <summary>
    /// Cooldown before the next patron may start blinking. It starts at 0.1 seconds, ticks down
    /// only after gameplayTimer passes patronDissapearancesStartTime, and is refilled with a random
    /// gap by decreaseBlinkingPatrons.
    /// </summary>
    [HideInInspector]
    public float timeUntilNextPatronAllowedToBlink = 0;

    /// <summary>
    /// Drawn at random from the level config range in InitializeLevel.
    /// </summary>
    [HideInInspector]
    public float patronDissapearancesStartTime = 0;  // delay since the level start to patron starts to begin to blink
    public float patronTurnInterval= 0; // need for turning of patrons, one after another.
    /// <summary>
    /// Counts down from the end-animation duration while the state is PLAYING_END_ANIMATIONS; the
    /// level continues once it drops below 0.
    /// </summary>
    private float levelEndAnimationTimer = 0;
    /// <summary>
    /// Stored by StartLevelEndAnimations and read when the animations finish, to choose between
    /// revive, final failure or the reward/end screen.
    /// </summary>
    private LevelEndCause levelEndCause;

    [HideInInspector]
    public bool blockAnimOutObjectiveMsgTimer = false;
    [HideInInspector]
    public bool objectiveMsgAnimInFinished = false;
    [HideInInspector]
    public bool preLevelBoosterRVClicked = false;

    /// <summary>
    /// Coins granted per star tier, read from the general parameters; CalculateEarnedSoftCurrency
    /// sums the tiers reached.
    /// </summary>
    [HideInInspector]
    public int bounusCoinsForWinOneStar;
    [HideInInspector]
    public int bounusCoinsForWinTwoStars;
    [HideInInspector]
    public int bounusCoinsForWinThreeStars;

    /// <summary>
    /// Tracks the pause toggle. RequestAd unpauses when no interstitial is shown and the game is
    /// still paused.
    /// </summary>
    [HideInInspector]
    public bool isPaused;

    /// <summary>
    /// Cleared in Start before the level is initialized.
    /// </summary>
    [HideInInspector]
    public PatronConfigData patronForStopLeavingTutorialChosen = null;

    public int numberBoughtBoosters = 0;
    public int numberUsedBoosters = 0;

    public string chosenOutfit = string.Empty;

    public bool RVWatchedForRevive = false;

    /// <summary>
    /// Reported as the last argument of the win analytics event; nothing in this class assigns it.
    /// </summary>
    public int remainingTimeUntilEndLevel = 0;

    /// <summary>
    /// Mirrors the riot-mode angered set's size and feeds the ANGER_X_CLIENTS percentage in
    /// GetObjectiveScoreSecondary.
    /// </summary>
    public int numberAngryPatrons = 0;

    /// <summary>
    /// Incremented on every successful revive, whether from an ad or from the free costume revive;
    /// reset per level.
    /// </summary>
    public int numberOfRevivesUsed = 0;

    /// <summary>
    /// Quantity of the "SummonTom" item captured at level start.
    /// </summary>
    [HideInInspector]
    public int distractionFriendInitialCount = 0;
    /// <summary>
    /// Stars the level had before this attempt. It is sent with the start, fail, quit, win and
    /// power-up analytics events.
    /// </summary>
    private int initialLevelNumberOfStarsOnStart = 0;

    /// <summary>
    /// Largest progression prize value of the current event. It is the target score in event mode
    /// and the maximum shown in scoreChanged.
    /// </summary>
    private int eventMaxPrize = 0;
    /// <summary>
    /// First entry of the current events list, set in InitializeLevel for event mode; its id is
    /// used when saving event score.
    /// </summary>
    private EventStateData currentEventData = null;

    /// <summary>
    /// Typical order: INITIALIZING_LEVEL, BRIEFING, SHOWING_PRE_BOOSTER, PLAYING,
    /// PLAYING_END_ANIMATIONS, then WAITING_FOR_REVIVE (back to PLAYING on success) or
    /// SHOWING_ENDSCREEN.
    /// </summary>
    public enum State
    {
        INITIALIZING_LEVEL,
        BRIEFING,
        PLAYING,
        PAUSED,
        PLAYING_END_ANIMATIONS,
        WAITING_FOR_REVIVE,
        SHOWING_ENDSCREEN,
        SHOWING_PRE_BOOSTER
    }

    public enum CaughtBy
    {
        NONE,
        WATCHER,
        PRINCIPAL
    }

    public enum LevelProgress
    {
        LEVEL_STARS,
        LEVEL_SCORE
    }

    /// <summary>
    /// Fail causes other than FAIL_ALL_PATRONS_LEFT can lead to a revive; WIN and QUIT go straight
    /// to rewards and the end screen when the end animations finish.
    /// </summary>
    public enum LevelEndCause
    {
        WIN,
        FAIL_CAUGHT,
        FAIL_TIME_OUT,
        FAIL_OBJECTIVE_UNFULFILLED,
        FAIL_ALL_PATRONS_LEFT,
        QUIT
    }

    /// <summary>
    /// Destroyed and re-created by each LoadLevel call, then placed on the safe zone's sitting
    /// spot.
    /// </summary>
    public Hero hero;
    public FeedBar feedBar;

    public List<Transform> foodSplatFXPrefabs = new List<Transform>();

    public GameObject WinEffectOnEndLevel;

    /// <summary>
    /// The Range attributes only limit the values settable in the inspector.
    /// </summary>
    [UnityEngine.Range(0f, 3f)]
    public float cleanerMovingTime = 1.5f;
    [UnityEngine.Range(0f, 5f)]
    public float cleanerCleaningTime = 2.65f;
    [UnityEngine.Range(0f, 1.5f)]
    public float cleanerHappyTime = 1f;

    /// <summary>
    /// Stored as enum names; reset to NONE's name each level.
    /// </summary>
    [HideInInspector]
    public string interventionOne = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
    [HideInInspector]
    public string interventionTwo = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
    [HideInInspector]
    public string interventionThree = TabTale.InterventionManager.EffectOnGame.NONE.ToString();

    /// <summary>
    /// Per-level spawn and use counters for five power-up kinds, all reset in InitializeLevel.
    /// </summary>
    [HideInInspector]
    public int invisibilitySpawn;
    [HideInInspector]
    public int invisibilityUsed;
    [HideInInspector]
    public int lasagnaSpawn;
    [HideInInspector]
    public int lasagnaUsed;
    [HideInInspector]
    public int odieSpawn;
    [HideInInspector]
    public int odieUsed;
    [HideInInspector]
    public int pookieSpawn;
    [HideInInspector]
    public int pookieUsed;
    [HideInInspector]
    public int timefreezeSpawn;
    [HideInInspector]
    public int timefreezeUsed;

    #endregion


    #region Finite state machine


    /// <summary>
    /// Signature of the per-frame callbacks combined into updater.
    /// </summary>
    public delegate void Updater();

    /// <summary>
    /// Logs and assigns with no transition check, so any state may follow any other; callers are
    /// responsible for the order.
    /// </summary>
    public void SwitchState(State newState)
    {
        DevDebug.Log("Game.SwitchState( " + newState.ToString() + " )");
        state = newState;
    }


    /// <summary>
    /// Same pattern as SwitchState, applied to the match status that gates the timer and revives.
    /// </summary>
    public void SwitchMatchStatus(MatchStatus newMatchStatus)
    {
        DevDebug.Log("Game.SwitchMatchStatus( " + newMatchStatus.ToString() + " )");
        matchStatus = newMatchStatus;
    }

    #endregion

    #region Life cycle methods and Initialize
    /// <summary>
    /// Initialize runs here so the static game property is available before Start, where listeners
    /// are added and the level is built.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        Initialize(); 
    }

    /// <summary>
    /// Adding Empty keeps updater non-null for Update and for the invocation-list scan in
    /// SubscribeGameplayUpdaterIfUnsubscribed. A second call adds another Empty, which does nothing
    /// when invoked.
    /// </summary>
    public void Initialize()
    {
        updater += Empty;
        _game = this;
        
    }

    /// <summary>
    /// Listeners are added before InitializeLevel because loading the level dispatches signals
    /// handled here: the unpause toggle and setupTutorialInLevel both reach this object's handlers
    /// during the load.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        patronForStopLeavingTutorialChosen = null;

        AddListeners();
        InitializeLevel();

        // Music, to prevent destroying with a clip
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, TabTale.SoundLayer.Music, true);
    }

    /// <summary>
    /// Removing listeners stops signals from calling into this object after it is destroyed. The
    /// cleaners are returned to the pool only when the pool still tracks them.
    /// </summary>
    public void OnDestroy()
    {
        base.OnDestroy();
        RemoveListeners();

        for (int cleaner = 0; cleaner < allCleaners.Count; cleaner++)
        {
            if (!ObjectPool.IsInPool(allCleaners[cleaner])) continue;
            if (ObjectPool.IsInstanceAllocated(allCleaners[cleaner]))
                ObjectPool.Release(allCleaners[cleaner]);

            ObjectPool.RemoveFromPool(allCleaners[cleaner]);
        }
        allCleaners.Clear();
    }

    /// <summary>
    /// Resets all per-level state and builds the level; Start calls it once, after listeners are
    /// subscribed.
    /// </summary>
    public void InitializeLevel()
    {
        DevDebug.Log("State = INITIALIZING_LEVEL in Game.InitializeLevel");

        // This reaches OnLevelTogglePause, which restores Time.timeScale to 1, sets match status
        // to Playing and subscribes GameplayUpdater. The updater then runs but leaves the level
        // clock alone until the state becomes PLAYING.
        levelTogglePause.Dispatch(false);

        allCleaners.Clear();

        numberBoughtBoosters = 0;
        numberUsedBoosters = 0;
        CountFinishedGrffiti = 0;
        RVWatchedForRevive = false;
        
        firstFramePassed = false;
        referencesValid = false;
        state = State.INITIALIZING_LEVEL;

        // LoadLevel must come first: it assigns level and levelData, which SetGameMode and
        // everything below read.
        LoadLevel();
        SetGameMode();

        LevelLoader.levelName = level.id;

        //Level time
        levelTotalTime = 0;

        gameTimeBonusFromOutfit = 0;
        activeOutfit = outfitService.GetActiveOutfit();

        // In BELLY_RUMBLE the outfit's hunger bonus replaces its time bonus rather than adding to
        // it.
        if (activeOutfit != null)
        {
            gameTimeBonusFromOutfit = outfitService.GetModedGameTime();
            if (levelData.config.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE)
            {
                gameTimeBonusFromOutfit = outfitService.GetModedHugerTime();
            }
            outfitService.WearOutfit(hero);
        }

        // Config values replace the field defaults; any missing key yields 0.
        cahnceForSoftDropInLevelFirst = generalParameterConfig.GetInt("cahnceForSoftDropInLevelFirst", 0);
        cahnceForSoftDropInLevelSecond = generalParameterConfig.GetInt("cahnceForSoftDropInLevelSecond", 0);
        softDropInLevelFirst = generalParameterConfig.GetInt("softDropInLevelFirst", 0);
        softDropInLevelSecond = generalParameterConfig.GetInt("softDropInLevelSecond", 0);

        bounusCoinsForWinOneStar = generalParameterConfig.GetInt("bounusCoinsForWinOneStar", 0);
        bounusCoinsForWinTwoStars = generalParameterConfig.GetInt("bounusCoinsForWinTwoStars", 0);
        bounusCoinsForWinThreeStars = generalParameterConfig.GetInt("bounusCoinsForWinThreeStars", 0);

        //Level time
        levelTotalTime = levelData.levelTimeLeft + gameTimeBonusFromOutfit;
        levelTimeLeft = levelTotalTime;

        // currentTime is the whole-second value shown on the timer. GameplayUpdater dispatches an
        // update only when the rounded countdown drops below it.
        levelData.currentTime = (int)(levelTotalTime);

        levelTimerUpdated.Dispatch((int)(levelTotalTime));

        polyNav.GenerateMap(true);

        score = 0;
        colectedBonusScore = 0;
        mealsEaten = 0;

        patronLeftXMark.gameObject.SetActive(false);

        invisibilitySpawn = 0;
        invisibilityUsed = 0;

        lasagnaSpawn = 0;
        lasagnaUsed = 0;

        odieSpawn = 0;
        odieUsed = 0;

        pookieSpawn = 0;
        pookieUsed = 0;

        timefreezeSpawn = 0;
        timefreezeUsed = 0;

        numPatronsBlinking = 0;

        // The cooldown starts at 0.1 seconds, so the first patron may blink shortly after the
        // random start time has passed.
        patronDissapearancesStartTime = GetRandomPatronDissaperanceStartTime();
        timeUntilNextPatronAllowedToBlink = 0.1f;

        frameCounter = 0;
        lastRandomFrame = 0;

        if (powerupManager == null)
        {
            powerupManager = gameObject.GetComponent<PowerupManager>();
        }


        this.hardCurrencyCollectedInLevel = 0;
        this.mysteryBoxesCollectedInLevel = 0;
        this.mysteryBoxesPremiumCollectedInLevel = 0;
        this.softCurrencyCollectedInLevel = 0;

        // Seconds the revive popup stays open, read from the general parameters; a missing key
        // gives 0.
        reviveTime = generalParameterConfig.GetFloat("reviveTime", 0);
        numberOfRevivesUsed = 0;

        WinEffectOnEndLevel.SetActive(false);

        // Event mode requires at least one current event and at least one prize, since element 0
        // and the last element are read.
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            List<EventStateData> events = eventSystemService.GetCurrentEvents();
            currentEventData = events[0];
            List<EventPrizeData> prizes = eventConfigModel.GetProgressionPrizes(events[0].id);
            // Ascending sort by value, so the last element is the largest. Example: prizes 50,
            // 200, 100 sort to 50, 100, 200, giving an eventMaxPrize of 200.
            prizes.Sort( (EventPrizeData x, EventPrizeData y) => { return x.value < y.value ? -1 : x.value > y.value ? 1 : 0; } );
            eventMaxPrize = prizes[prizes.Count - 1].value;
            // Event score from earlier attempts; the event-mode win test and SaveEventModeProgress
            // add this level's score to it.
            eventScoreEarnedTillNow = currentEventData.score;
        }

        initialLevelNumberOfStarsOnStart = levelStateModel.GetLevelProgress(level.id, Game.LevelProgress.LEVEL_STARS).value;

        // In BASIC mode the objective text is a format string filled with oneStarScore; other
        // modes send their fixed objective text. The same pattern recurs in the other analytics
        // calls.
        analytics.MissionStartedEvent(
            level.tutorialType != TutorialLevel.TutorialLevelType.NONE,                                                // bool isTutorial
            (levelData.config.gameMode == GameDefinitions.GameModes.BASIC) ? 
                                   String.Format(GameDefinitions.objectives[GameDefinitions.GameModes.BASIC], level.oneStarScore) :
                                   GameDefinitions.objectives[levelData.config.gameMode],                              // string objective,
            level.oneStarScore,                                                                                        // int oneStarScore,
            level.twoStarsScore,                                                                                       // int twoStarsScore,
            level.threeStarsScore,                                                                                     // int threeStarsScore,
            level.id,                                                                                                  // string levelIndex
            levelData.config.id,                                                                                       // string levelId,
            initialLevelNumberOfStarsOnStart);                                                                         // int initialNumberOfStarsOnStart

        coughtBy = CaughtBy.NONE;

        interventionOne = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
        interventionTwo = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
        interventionThree = TabTale.InterventionManager.EffectOnGame.NONE.ToString();

        distractionFriendInitialCount = itemServices.GetQuantityForItem("SummonTom");
        InterventionManager.Init();

        // The debug overlay flag comes from config, and its background texture is rebuilt for
        // every level.
        _dynamicFUUUDeviceConsoleEnabled = generalParameterConfig.GetBool("DynamicFUUUDeviceConsoleEnabled", false);
        CreateOnGUITexture();

        // These report-once flags are cleared so each analytics milestone can fire again in the
        // new level.
        isReportedFirstSprayApplied = false;
        isReportedPowerupImpression = false;
        isReportedPowerupCollected = false;
        isReportedPowerupUsed = false;

        this.allPatronsWithCompletedGraffiti.Clear();

        analytics.LevelLoadedEvent(level.id);

    }


    /// <summary>
    /// Shows the win effect object; PlayWinFX calls it after its delay.
    /// </summary>
    private void PlayWinEffectOnEnd()
    {
        WinEffectOnEndLevel.SetActive(true);
    }

    /// <summary>
    /// The star tiers are cumulative. Example with bonuses 10, 20, 30: 1 star gives 10, 2 stars
    /// give 30, 3 stars give 60, and 0 or fewer gives 0.
    /// </summary>
    public int CalculateEarnedSoftCurrency(int stars)
    {
        int result = 0;
        if (stars > 0)
            result += this.bounusCoinsForWinOneStar;
        if (stars > 1)
            result += this.bounusCoinsForWinTwoStars;
        if (stars > 2)
            result += this.bounusCoinsForWinThreeStars;

        return result;
    }

    #endregion

    #region Helpers
    /// <summary>
    /// The float overload of Random.Range can return either bound.
    /// </summary>
    public float GetRandomTimeBetweenPatronDisappearances()
    {
        return UnityEngine.Random.Range(levelData.config.patronTimeBetweenDisappearances.min, levelData.config.patronTimeBetweenDisappearances.max);
    }

    public float GetRandomPatronDissaperanceStartTime()
    {
        return UnityEngine.Random.Range(levelData.config.patronDisappearanceStartTime.min, levelData.config.patronDisappearanceStartTime.max);
    }

    #endregion

    #region Event Listeners

    /// <summary>
    /// Mode-specific listeners are added separately in SetGameMode.
    /// </summary>
    public void AddListeners()
    {
        briefingFinished.AddListener(OnBriefingFinished);
        increaseScore.AddListener(OnIncreaseScore);
        caught.AddListener(OnCaught);
        goToMap.AddListener(OnReturnToMap);
        levelRestart.AddListener(OnRestart);
        levelRetry.AddListener(OnLevelRetry);
        levelTogglePause.AddListener(OnLevelTogglePause);
        reviveSuccess.AddListener(OnReviveSuccess);
        reviveFailed.AddListener(OnReviveFailed);
        powerUpStarted.AddListener(OnPowerUpStarted);
        powerUpFinished.AddListener(OnPowerUpFinished);
        patronLeft.AddListener(OnPatronLeft);
        feedingEnded.AddListener(OnFeedingEnded);
        increaseBonusScore.AddListener(OnIncreaseBonusScore);
        patronSwitchMood.AddListener(OnPatronSwitchMood);
        patronStartedBlinking.AddListener(OnPatronStartedBlinking);
        setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
        modalMysteryBoxRewardOutFinished.AddListener(OnRewardOpened);
        tutorialStepStarted.AddListener(OnTutorialStepStarted);
        tutorialStepFinished.AddListener(OnTutorialStepFinished);
        firstWinInLevel.AddListener(PlayerFirstWin);
        boosterNotificationAnimOutFinished.AddListener(OnPreBoosterOutFinished);
        objectiveSlideInFinished.AddListener(OnObjectiveSlideInFinished);
        objectiveSlideOutFinished.AddListener(OnObjectiveSlideOutFinished);

    }

    /// <summary>
    /// This also removes the mode listeners, which depends on level already being loaded.
    /// </summary>
    public void RemoveListeners()
    {
        briefingFinished.RemoveListener(OnBriefingFinished);
        increaseScore.RemoveListener(OnIncreaseScore);
        caught.RemoveListener(OnCaught);
        goToMap.RemoveListener(OnReturnToMap);
        levelRestart.RemoveListener(OnRestart);
        levelRetry.RemoveListener(OnLevelRetry);
        levelTogglePause.RemoveListener(OnLevelTogglePause);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        reviveFailed.RemoveListener(OnReviveFailed);
        powerUpStarted.RemoveListener(OnPowerUpStarted);
        powerUpFinished.RemoveListener(OnPowerUpFinished);
        patronStartedBlinking.RemoveListener(OnPatronStartedBlinking);
        patronLeft.RemoveListener(OnPatronLeft);
        feedingEnded.RemoveListener(OnFeedingEnded);
        increaseBonusScore.RemoveListener(OnIncreaseBonusScore);
        patronSwitchMood.RemoveListener(OnPatronSwitchMood);
        setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);
        modalMysteryBoxRewardOutFinished.RemoveListener(OnRewardOpened);
        tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
        tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
        firstWinInLevel.RemoveListener(PlayerFirstWin);
        boosterNotificationAnimOutFinished.RemoveListener(OnPreBoosterOutFinished);
        objectiveSlideInFinished.RemoveListener(OnObjectiveSlideInFinished);
        objectiveSlideOutFinished.RemoveListener(OnObjectiveSlideOutFinished);

        RemoveGameModesListeners();
   }

    /// <summary>
    /// Reports a level-up analytics event carrying the coin total and the current star index.
    /// </summary>
    private void PlayerFirstWin(int levelNumber)
    {
        analytics.LevelUpEvent(
          GetTotalCoinsEarnedInLevel(),                                         
          level.tutorialType != TutorialLevel.TutorialLevelType.NONE,            // bool isTutorial
          levelData.config.id,                                                    // string levelId, 
          GameDefinitions.objectives[levelData.config.gameMode],                  // string objective, 
          level.oneStarScore,                                                     // int oneStarRequired, 
          level.twoStarsScore,                                                    // int twoStarsRequired, 
          level.threeStarsScore,                                                  // int threeStarsRequired, 
          levelData.currentStarIndex                                              // int numberOfStars
     );
    }

    #endregion

    #region Main updater

    /// <summary>
    /// Runs updater before the state switch every frame. In INITIALIZING_LEVEL, the first frame
    /// only sets a flag, the second dispatches gameObjectReferencesValid, and the third dispatches
    /// levelInitialized and starts the briefing. Objects instantiated in LoadLevel have therefore
    /// been through at least one frame before those signals go out.
    /// </summary>
    public void Update()
    {
        updater();

        switch (state)
        {
            case State.INITIALIZING_LEVEL:
                if (!firstFramePassed)
                {
                    firstFramePassed = true;
                }
                else if(!referencesValid)
                {
                    referencesValid = true;
                    MakeSpaghetti();
                    gameObjectReferencesValid.Dispatch();
                }
                else
                {
                    levelInitialized.Dispatch(levelData);
                    // A safe-zone seat with the hero BEHIND is left untouched by LoadLevel; here
                    // it keeps its x and y and gets a z one unit less than the hero visual.
                    if (_safeZoneSeat.heroPositionOnSafeZone == Seat.HeroPosition.BEHIND && hero != null)
                    {
                        Vector3 shPos;
                        Vector3 chair_pos = _safeZoneSeat.visual.transform.position;
                        shPos = new Vector3(chair_pos.x, _safeZoneSeat.visual.transform.position.y, hero.visual.transform.position.z - 1);
                        _safeZoneSeat.visual.transform.position = shPos;
                    }
                    
                    SwitchState(State.BRIEFING);
                    DevDebug.Log("BRIEFING STARTED");
                    briefingStarted.Dispatch();
                }
                break;

            case State.BRIEFING:
                break;

            case State.PLAYING:
                break;

            case State.PAUSED:
                break;

            case State.PLAYING_END_ANIMATIONS:
                // Each frame spent in end animations counts the timer down and may finish the
                // level.
                ShowLevelEndAnimations();
                break;

            case State.WAITING_FOR_REVIVE:
                break;

            case State.SHOWING_ENDSCREEN:
                break;
        }
    }

    /// <summary>
    /// Counts physics steps; see frameCounter.
    /// </summary>
    private void FixedUpdate()
    {
        frameCounter++;
    }

    #endregion


    #region Gameplay cycle

    /// <summary>
    /// updater is unsubscribed before being subscribed so that GameplayUpdater, possibly added
    /// already by the unpause during InitializeLevel, ends up in the delegate only once. Resetting
    /// gameplayTimer measures the patron start delay from the start of play.
    /// </summary>
    private void StartGamePlay()
    {
        DevDebug.Log("START GAME PLAY");
        SwitchState(State.PLAYING);
        SwitchMatchStatus(TabTale.MatchStatus.Playing);
        updater -= GameplayUpdater;
        updater += GameplayUpdater;
        gameplayTimer = 0;

        gameplayStarted.Dispatch();
    }

    /// <summary>
    /// Example with the default 5 seconds: a win animates for 5 seconds and any failure for 2.5
    /// seconds.
    /// </summary>
    private void StartLevelEndAnimations(LevelEndCause levelEndCause)
    {
        DevDebug.Log("START LEVEL END ANIMATIONS");
        DevDebug.Log("CAUSE:" + levelEndCause);

        this.levelEndCause = levelEndCause;
        levelEndAnimationTimer = levelEndAnimationDuration;

        if (levelEndCause != LevelEndCause.WIN)
        {
            levelEndAnimationTimer = levelEndAnimationDuration / 2;
        }

        SwitchState(State.PLAYING_END_ANIMATIONS);
        levelAnimationsStarted.Dispatch();
    }
    /// <summary>
    /// Time.deltaTime is scaled, so a pause with timeScale 0 freezes this countdown.
    /// </summary>
    private void ShowLevelEndAnimations()
    {
        levelEndAnimationTimer -= Time.deltaTime;
        if (levelEndAnimationTimer < 0)
        {
            FinishLevelEndAnimations();
        }
    }

    /// <summary>
    /// Chooses what follows the end animations. All patrons gone fails with no revive. Caught,
    /// time-out or unmet objective first tries an ad revive, then one free revive per level while
    /// "CostumeKing" is worn, and otherwise fails. WIN and any other cause go to rewards and the
    /// end screen.
    /// </summary>
    private void FinishLevelEndAnimations()
    {
        DevDebug.Log("FINISH LEVEL END ANIMATIONS");

        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, TabTale.SoundLayer.Music, true);

        if (levelEndCause == LevelEndCause.FAIL_ALL_PATRONS_LEFT)
        {
            FailLevelIrrevocably(levelEndCause);
        }
        else if (levelEndCause == LevelEndCause.FAIL_CAUGHT || levelEndCause == LevelEndCause.FAIL_TIME_OUT ||
                 levelEndCause == LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)
        {
            if (TryOpenRevive())
            {
                ModalPopupRevive.ReasonForRevive reasonForRevive = ConvertToReasonForRevive(levelEndCause);
                SwitchState(State.WAITING_FOR_REVIVE);
                reviveStart.Dispatch(reasonForRevive, reviveTime, showCacheButtonRevive);
            }
            else
            {
                // The free revive is marked used for this level in the map state before being
                // granted, so it succeeds at most once per level.
                bool isFreeReviveUsed = mapStateModel.IsFreeReviveUsedInLevel(game.level.id);
                if (!isFreeReviveUsed && inventoryStateModel.ItemInUse("CostumeKing"))
                {
                    mapStateModel.UseFreeReviveOnLevel(game.level.id);
                    // Dispatching reviveSuccess runs OnReviveSuccess with the extra seconds from
                    // "additionalTimeRevive", exactly as an ad revive would.
                    reviveSuccess.Dispatch(generalParameterConfig.GetInt("additionalTimeRevive", 0));
                }
                else
                {
                    FailLevelIrrevocably(levelEndCause);
                }

            }
        }
        else
        {
            ShowMysteryBoxRewardsOrEndScreen();
        }
    }

    /// <summary>
    /// OnReviveFailed performs the reverse mapping when the popup closes without a revive.
    /// </summary>
    private ModalPopupRevive.ReasonForRevive ConvertToReasonForRevive(LevelEndCause endCause)
    {
        switch (endCause)
        {
            case LevelEndCause.FAIL_CAUGHT:
                return ModalPopupRevive.ReasonForRevive.CAUGHT;

            case LevelEndCause.FAIL_TIME_OUT:
                return ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT;

            case LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
                return ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED;

            default:
                return ModalPopupRevive.ReasonForRevive.UNDEFINED;
        }
    }

    private void LevelEndCauseSpecificCleanupForRevive(LevelEndCause levelEndCause)
    {
    }


    #region Gameplay updater and its helpers

    /// <summary>
    /// True once the countdown is negative or the match is not Playing, which covers paused, won,
    /// lost and not yet started.
    /// </summary>
    public bool shouldSkipUpdater() 
    {
        return ((levelTimeLeft < 0) || (matchStatus != MatchStatus.Playing));
    }

    private void Empty() { }

    private bool _isSubscribedGameplayUpdater = false;
    /// <summary>
    /// Scans the invocation list by method name and adds GameplayUpdater only if absent, so resume,
    /// revive and tutorial steps never stack duplicate copies. It needs updater to be non-null,
    /// which Initialize ensures.
    /// </summary>
    private void SubscribeGameplayUpdaterIfUnsubscribed()
    {
        _isSubscribedGameplayUpdater = false;
        foreach (var item in updater.GetInvocationList())
        {
            if(item.Method.Name == "GameplayUpdater")
            {
                _isSubscribedGameplayUpdater = true;
            }
        }

        if(!_isSubscribedGameplayUpdater)
        {
            updater += GameplayUpdater;
        }
    }

    /// <summary>
    /// Step order matters. The blink cooldown still ticks while a TOM power-up is active or outside
    /// PLAYING, but the level clock counts down only in PLAYING with no TOM power-up.
    /// </summary>
    private void GameplayUpdater()
    {
        if(shouldSkipUpdater())
        {
            return;
        }

        gameplayTimer += Time.deltaTime;

        // The cooldown is clamped at 0 so that canNextPatronStartBlinking sees a settled value.
        if (gameplayTimer > patronDissapearancesStartTime && timeUntilNextPatronAllowedToBlink > 0)
        {
            timeUntilNextPatronAllowedToBlink -= Time.deltaTime;
            if (timeUntilNextPatronAllowedToBlink <= 0)
            {
                            timeUntilNextPatronAllowedToBlink = 0;
            }
  
        }

        // An active TOM power-up holds the level clock still.
        if (game.powerupManager.activePower && game.powerupManager.activePower.powerType == PowerupConfigData.Type.TOM)
        {
            Debug.Log("GAME RETURN TIME");
            return;
        }

        if (state != Game.State.PLAYING)
        {
            return;
        }

        levelTimeLeft -= Time.deltaTime;
        // Example: levelTimeLeft 59.4 rounds to 59, which is below currentTime 60, so 59 is
        // dispatched. Because of rounding, 0 is reached once fewer than about half a second
        // remain.
        int seconds = Mathf.RoundToInt(levelTimeLeft);
        if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            hungerChanged.Dispatch(levelTimeLeft);
        }

        if (seconds < levelData.currentTime)
        {
            levelData.currentTime = seconds;
            levelTimerUpdated.Dispatch(levelData.currentTime);
            // At zero the level times out, the clock is clamped to 0 and the updater is removed,
            // so FailTimeOut fires only once.
            if (levelData.currentTime <= 0)
            {
                FailTimeOut();
                levelTimeLeft = 0;
                updater -= GameplayUpdater;
            }
        }
    }

    #endregion


    /// <summary>
    /// Adds to both the float clock and the shown seconds. Unlike revive, it applies no
    /// levelTotalTime cap.
    /// </summary>
    public void IncreaseTime(int seconds)
    {
        levelTimeLeft += seconds;
        levelData.currentTime += seconds;
    }
    #endregion


    /// <summary>
    /// In event mode leftover hunger becomes bonus: 37.8 truncates to 37, and with a factor of 5
    /// that gives 185; nothing is dispatched at 0 or below. Other modes add the remaining-time
    /// bonus unless a tutorial suppressed it.
    /// </summary>
    private void IncreaseBonusScoreOnEnd()
    {
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            currentHungerAmmount = levelTimeLeft;
            int currentHunger = (int)currentHungerAmmount;
            int eventScoreBonus = currentHunger * generalParameterConfig.GetInt("scoreByRemainingHungerFraction", 0);
            if (currentHunger > 0)
            {
                increaseBonusScore.Dispatch(eventScoreBonus);
            }
        }
        else if (!ignoreIncreaseBonusScoreForRemainingTime)
        {
            IncreaseBonusScoreForRemainingTime();
        }
    }

    /// <summary>
    /// Example: 12.6 seconds left times a "scoreByRemainingSecond" of 10 gives a bonus of 126 after
    /// truncation.
    /// </summary>
    private void IncreaseBonusScoreForRemainingTime()
    {
        int bonus = (int)(levelTimeLeft * generalParameterConfig.GetInt("scoreByRemainingSecond", 0));
        increaseBonusScore.Dispatch(bonus);
    }

    /// <summary>
    /// Full win. Match status turns Won first, which halts GameplayUpdater through
    /// shouldSkipUpdater; then the full-length end animations, the end bonus and the staggered
    /// patron turns are started, the win effect is scheduled 1.5 seconds later, and levelWon(true)
    /// is sent.
    /// </summary>
    private void WinMassive()
    {
        DevDebug.Log("Game.WinMassive: DISPATCH LevelWon");
        
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelWinSmall, TabTale.SoundLayer.Music, false);

        SwitchMatchStatus(MatchStatus.Won);
        StartLevelEndAnimations(LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();

        SetPatronTurnDelays();

        DevDebug.Log("Before coroutine:" + Time.deltaTime);

        StartCoroutine(PlayWinFX());

        DevDebug.Log("After coroutine:" + Time.deltaTime);

        DevDebug.Log("Dispatch");

        levelWon.Dispatch(true);
    }

    public void StartEndEffectForDebugWin()
    {
        StartCoroutine(PlayWinFX());
    }

    /// <summary>
    /// Win reached through time-out or all patrons leaving with enough meals. It follows the same
    /// sequence as WinMassive but has no win effect and sends levelWon(false).
    /// </summary>
    private void WinFeeble()
    {
        DevDebug.Log("Game.WinFeeble: DISPATCH LevelWon");
        
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelWinSmall, TabTale.SoundLayer.Music, false);

        SetPatronTurnDelays();

        SwitchMatchStatus(TabTale.MatchStatus.Won);
        StartLevelEndAnimations(LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();
        levelWon.Dispatch(false);
    }


    /// <summary>
    /// Staggers the patrons evenly over the end animation: patron i waits i times the interval.
    /// With no patrons the loop body never runs.
    /// </summary>
    private void SetPatronTurnDelays()
    {
        patronTurnInterval = Game.levelEndAnimationDuration / allPatrons.Count;

        for (int i = 0; i < allPatrons.Count; i++)
        {
            Patron p = allPatrons[i].GetComponent<Patron>();
            p.turnDelay = i * patronTurnInterval;
        }
    }

    /// <summary>
    /// Scratch reference reused by the FailCaught loop.
    /// </summary>
    private Patron _loopPatron;

    /// <summary>
    /// Match status stays Playing here, which TryOpenRevive later requires. The clock still stops,
    /// because the end-animation state fails GameplayUpdater's PLAYING check. Mode flags are
    /// cleared so the level counts as failed unless a revive resets them.
    /// </summary>
    private void FailCaught()
    {
        powerupManager.ForcePowerupQuitOnReviveStart();
        StartLevelEndAnimations(LevelEndCause.FAIL_CAUGHT);

        switch (level.gameMode)
        {
            case GameDefinitions.GameModes.BASIC: break;
            case GameDefinitions.GameModes.ANGER_MANAGEMENT: break;
            case GameDefinitions.GameModes.FIRST_TO_FINISH: firstToFinishModeObjectiveMet = false; break;
            case GameDefinitions.GameModes.NOWHERE_TO_RUN: break;
            case GameDefinitions.GameModes.BELLY_RUMBLE: bellyRumbleManagementModeObjectiveMet = false; break;
            case GameDefinitions.GameModes.ANGER_X_CLIENTS: break;
            case GameDefinitions.GameModes.EVENT_MODE: bellyRumbleManagementModeObjectiveMet = false; break;
        }

        for (int i = 0; i < allPatrons.Count; i++)
        {
            _loopPatron = allPatrons[i].GetComponent<Patron>();

            // Patrons whose graffiti is already complete are skipped; every other patron has its
            // target re-enabled.
            if (_loopPatron != null && !allPatronsWithCompletedGraffiti.Contains(_loopPatron.transform))
            {
                _loopPatron.target.enabled = true;
            }
        }

        levelFailed.Dispatch(LevelEndCause.FAIL_CAUGHT);

        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Main, false);
    }

    /// <summary>
    /// Triggered by the mode listeners when an objective breaks. Like FailCaught, it leaves match
    /// status at Playing so that a revive remains possible.
    /// </summary>
    private void FailObjectiveUnfulfilled()
    {
        DevDebug.Log("FAIL OBJECTIVE UNFULLFILLED");

        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);

        powerupManager.ForcePowerupQuitOnReviveStart();
        StartLevelEndAnimations(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        levelFailed.Dispatch(Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
    }


    /// <summary>
    /// Called when the last patron leaves. Enough meals still count as a win; otherwise the cause
    /// is one that FinishLevelEndAnimations never revives.
    /// </summary>
    private void FinishLevelAllPatronsLeft()
    {
        if (mealsEaten >= levelData.minScore)
        {
            WinFeeble();
        }
        else
        {
            DevDebug.Log("FAIL ALL PATRONS LEFT");

            soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);

            powerupManager.ForcePowerupQuitOnReviveStart();
            StartLevelEndAnimations(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
            levelFailed.Dispatch(Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT);
        }
    }


    /// <summary>
    /// Called by GameplayUpdater when the clock reaches 0. The belly-rumble flag is cleared first,
    /// so in those modes the win test fails and the time-out leads to the fail path.
    /// </summary>
    private void FailTimeOut()
    {
        if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
            bellyRumbleManagementModeObjectiveMet = false;

        powerupManager.ForcePowerupQuitOnReviveStart();

        // A time-out is still a win when minScore meals were eaten and the mode's requirement
        // holds.
        if (mealsEaten >= levelData.minScore && levelRequirementsMet())
        {
            WinFeeble();
        }
        else
        {
            soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, TabTale.SoundLayer.Music, false);


            StartLevelEndAnimations(LevelEndCause.FAIL_TIME_OUT);
            levelFailed.Dispatch(Game.LevelEndCause.FAIL_TIME_OUT);
        }
    }


    /// <summary>
    /// Final loss: the status becomes Lost, the failure and power-up analytics are sent, one energy
    /// may be consumed, and the reward or end screen follows.
    /// </summary>
    private void FailLevelIrrevocably(LevelEndCause reason)
    {
        SwitchMatchStatus(TabTale.MatchStatus.Lost);

        analytics.MissionFailedEvent(GetTotalCoinsEarnedInLevel(), 
            level.tutorialType != TutorialLevel.TutorialLevelType.NONE,                   // bool isTutorial
            ((levelData.config.gameMode == GameDefinitions.GameModes.BASIC)  ? 
                                       String.Format(GameDefinitions.objectives[GameDefinitions.GameModes.BASIC], level.oneStarScore) : 
                                       GameDefinitions.objectives[levelData.config.gameMode]),                            // string objective, 
            level.id,                                                                                                     // string levelIndex, 
            levelData.config.id,                                                                                          // string levelId, 
            level.oneStarScore,                                                                                           // int oneStarRequired, 
            level.twoStarsScore,                                                                                          // int twoStarsRequired, 
            level.threeStarsScore,                                                                                        // int threeStarsRequired, 
            reason.ToString(),                                                                                            // string reason
            initialLevelNumberOfStarsOnStart);                                                                            // int initialNumberOfStarsOnStart

        ReportPowerupToAnalytics("FAILED");
        ReduceEnergy();
        ShowMysteryBoxRewardsOrEndScreen();
    }


    /// <summary>
    /// WaitForSeconds uses scaled time, so a pause delays the effect.
    /// </summary>
    private IEnumerator PlayWinFX()
    {
        DevDebug.Log("playWinFX timer: " + Time.deltaTime);

        yield return new WaitForSeconds(1.5f);

        PlayWinEffectOnEnd();

        DevDebug.Log("Coroutine playWinFX ended");
    }

    private void ReportWinToAnalytics()
    {
        analytics.MissionCompletedEvent(
            GetTotalCoinsEarnedInLevel(),                                                          // int coinsEarned, 
            level.tutorialType != TutorialLevel.TutorialLevelType.NONE,                            // bool isTutorial
            (levelData.config.gameMode == GameDefinitions.GameModes.BASIC)?
                String.Format(GameDefinitions.objectives[GameDefinitions.GameModes.BASIC], level.oneStarScore) :
                GameDefinitions.objectives[levelData.config.gameMode],                             // string objective, 
            level.id,                                                                              // string levelIndex, 
            levelData.config.id,                                                                   // string levelId, 
            level.oneStarScore,                                                                    // int oneStarRequired, 
            level.twoStarsScore,                                                                   // int twoStarsRequired, 
            level.threeStarsScore,                                                                 // int threeStarsRequired,
            levelData.currentStarIndex,                                                            // int numberOfStars,
            initialLevelNumberOfStarsOnStart,                                                      // int initialNumberOfStarsOnStart
            remainingTimeUntilEndLevel
            );                      
    }

    //These vars are for optimization of the analytics call
    private ItemGroupConfigData analyticsInvisibilityGroupData;
    private ItemGroupConfigData analyticsLasagnaGroupData;
    private ItemGroupConfigData analyticsOdieGroupData;
    private ItemGroupConfigData analyticsPookieGroupData;
    private ItemGroupConfigData analyticsTimefreezeGroupData;

    /// <summary>
    /// The five group configs are looked up on every call; a group missing from config is reported
    /// as upgrade level 0.
    /// </summary>
    public void ReportPowerupToAnalytics(string levelStatus)
    {
        analyticsInvisibilityGroupData = itemGroupConfigModel.GetConfig("Invisibility");
        analyticsLasagnaGroupData = itemGroupConfigModel.GetConfig("Lasagna");
        analyticsOdieGroupData = itemGroupConfigModel.GetConfig("Odie");
        analyticsPookieGroupData = itemGroupConfigModel.GetConfig("Pookie");
        analyticsTimefreezeGroupData = itemGroupConfigModel.GetConfig("Timefreeze");

        analytics.PowerupEvent(
                               (levelData.config.gameMode == GameDefinitions.GameModes.BASIC) ?
                               String.Format(GameDefinitions.objectives[GameDefinitions.GameModes.BASIC], level.oneStarScore) :
                               GameDefinitions.objectives[levelData.config.gameMode],                                    // string objectiveType, 
                               level.id,                                                                                 // string levelIndex, 
                               levelData.config.id,                                                                      // string LevelID, 
                               level.oneStarScore,                                                                       // int requiredForOneStar, 
                               level.twoStarsScore,                                                                      // int requiredForTwoStars, 
                               level.threeStarsScore,                                                                    // int requiredForThreeStars, 
                               initialLevelNumberOfStarsOnStart,                                                                              // int numberOfStarsEarned, 
                               levelStatus,                                                                              // string levelEndReason, 
                               analyticsInvisibilityGroupData == null ? 0 : this.ItemManager.GetItemUpgradeLevel(analyticsInvisibilityGroupData),                                   // int invisibilityLevel, 
                               analyticsLasagnaGroupData == null ? 0 : this.ItemManager.GetItemUpgradeLevel(analyticsLasagnaGroupData),                                    // int lasagnaLevel, 
                               analyticsOdieGroupData == null ? 0 : this.ItemManager.GetItemUpgradeLevel(analyticsOdieGroupData),                                      // int odieLevel, 
                               analyticsPookieGroupData == null ? 0 : this.ItemManager.GetItemUpgradeLevel(analyticsPookieGroupData),                                    // int pookieLevel, 
                               analyticsTimefreezeGroupData == null ? 0 : this.ItemManager.GetItemUpgradeLevel(analyticsTimefreezeGroupData),                                 // int timefreezeLevel, 
                               itemServices.GetQuantityForItem("SummonTom")                        // static int numberOfSummonTom 
                               );
    }

    public void ReportQuitToAnalytics()
    {
        analytics.MissionAbandonedEvent(
            level.tutorialType != TutorialLevel.TutorialLevelType.NONE,                                                // bool isTutorial
            (levelData.config.gameMode == GameDefinitions.GameModes.BASIC) ?
                                   String.Format(GameDefinitions.objectives[GameDefinitions.GameModes.BASIC], level.oneStarScore) :
                                   GameDefinitions.objectives[levelData.config.gameMode],                              // string objective, 
            level.id,                                                                                                  // string levelIndex, 
            levelData.config.id,                                                                                       // string levelId, 
            level.oneStarScore,                                                                                        // int oneStarRequired, 
            level.twoStarsScore,                                                                                       // int twoStarsRequired, 
            level.threeStarsScore,                                                                                     // int threeStarsRequired, 
            "QUIT",                                                                                                    // string quitReason,
            initialLevelNumberOfStarsOnStart);                                                                         // int initialNumberOfStarsOnStart
    }

    /// <summary>
    /// The level's index is its 1-based position in the "Default" map, so the fourth entry gives 5
    /// and an id not found gives 0. One energy is consumed when the map enables energy at that
    /// index, and always in event mode.
    /// </summary>
    public void ReduceEnergy()
    {
        MapConfigData defaultMap = mapConfigModel.GetMapConfigById("Default");
        int levelIndex = defaultMap.levelNames.IndexOf(game.level.id) + 1;

        if (mapStateModel.isEnergySystemEnabled(levelIndex) || game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)        
        {
            energySystemService.ConsumeEnergy(1);
        }
    }

    /// <summary>
    /// Works as a loop with OnRewardOpened. Each time a box reward modal closes this runs again,
    /// opening regular boxes before premium ones, and it shows the end screen only once both
    /// inventory counts are below 1.
    /// </summary>
    private void ShowMysteryBoxRewardsOrEndScreen()
    {
        string MysteryBoxId = "MysteryBox";
        string MysteryBoxPremiumId = "MysteryBoxPremium";

        int MysteryBoxCnt = inventoryStateModel.GetQuantity(MysteryBoxId);
        int MysteryBoxPremiumCnt = inventoryStateModel.GetQuantity(MysteryBoxPremiumId);

        if (MysteryBoxCnt < 1 && MysteryBoxPremiumCnt < 1)
        {
            ShowEndScreen(levelEndCause);
            return;
        }
        if (MysteryBoxCnt > 0)
        {
            SwitchState(State.SHOWING_ENDSCREEN);
            TabTale.ItemConfigData mysteryBoxItemData = itemConfigModel.GetItem(MysteryBoxId);
            openMysteryBoxSignal.Dispatch(mysteryBoxItemData);
            return;
        }
        if (MysteryBoxPremiumCnt > 0)
        {
            SwitchState(State.SHOWING_ENDSCREEN);
            TabTale.ItemConfigData mysteryBoxItemData = itemConfigModel.GetItem(MysteryBoxPremiumId);
            openMysteryBoxSignal.Dispatch(mysteryBoxItemData);
            return;
        }
    }

    private void OnRewardOpened()
    {
        ShowMysteryBoxRewardsOrEndScreen();
    }

    /// <summary>
    /// In event mode the event score is saved before the end screen is signalled.
    /// </summary>
    private void ShowEndScreen(Game.LevelEndCause reason)
    {
        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
            SaveEventModeProgress();

        SwitchState(State.SHOWING_ENDSCREEN);
        showEndScreen.Dispatch(reason);
    }


    #region Shortcut helpers
    /// <summary>
    /// The last star counts as reached when the current index equals maxStars.
    /// </summary>
    private bool lastStarReached()
    {
        return ( levelData.currentStarIndex == levelData.maxStars );
    }

    /// <summary>
    /// Reads the meal threshold for the next star. It is only called when the last star has not
    /// been reached, so the index is below maxStars.
    /// </summary>
    private int getPointsUntilNextStar()
    {
        return levelData.pointsUntilNextStar[levelData.currentStarIndex];
    }

    private bool canNextPatronBlink;
    /// <summary>
    /// Blinking is allowed once the cooldown is at or near zero (0.001 tolerance for float drift)
    /// and fewer than maxPatronsBlinking patrons are blinking. The result is also stored in
    /// canNextPatronBlink.
    /// </summary>
    public bool canNextPatronStartBlinking()
    {
        canNextPatronBlink = timeUntilNextPatronAllowedToBlink <= 0.001f && numPatronsBlinking < levelData.config.maxPatronsBlinking;
        return canNextPatronBlink;
    }

    /// <summary>
    /// Each time the blinking count falls below the maximum, the cooldown restarts with a random
    /// gap from config. A call at 0 logs an error instead of letting the count go negative.
    /// </summary>
    public void decreaseBlinkingPatrons()
    {
        if (numPatronsBlinking > 0)
        {
            numPatronsBlinking--;
            if (numPatronsBlinking < levelData.config.maxPatronsBlinking)
            {
                timeUntilNextPatronAllowedToBlink = GetRandomTimeBetweenPatronDisappearances();
                DevDebug.LogDralara("timeUntilNextPatronAllowedToBlink: " + timeUntilNextPatronAllowedToBlink);
            }
        }
        else
        {
            Debug.LogError("ERROR: number of blinking patrons less than 0!");
        }
    }

    #endregion

    #region Revive logic

    /// <summary>
    /// An ad revive needs a level other than "1" or "2", a ready rewarded ad, no earlier revive
    /// this level, and a Playing match. The availability analytic counts up even if the status
    /// check then fails.
    /// </summary>
    private bool TryOpenRevive()
    {
        if (level.id == "1" || level.id == "2")
        {
            return false;
        }

        if(rewardedAds.IsAdReady())
        {
            if (levelData.reviveCounter == 0)
            {
                LevelLoader.Loader.rvAvailableCountAnalytic++;
                if (matchStatus == MatchStatus.Playing)
                {
                    levelData.reviveCounter++;
                    return true;
                }
                else
                {
                    Debug.LogError("Revive tried while MatchStatus is not Playing");
                }
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Appends without any duplicate check.
    /// </summary>
    public void AddAnimationGroupOptimizer(AnimationGroupOptimizer optimizer)
    {
        animationGroupOptimizers.Add(optimizer);
    }

    private void MakeSpaghetti()
    {
    }

    /// <summary>
    /// Play does not start here; it waits for the objective slide or the pre-level booster popup.
    /// </summary>
    private void OnBriefingFinished()
    {
        SwitchState(State.SHOWING_PRE_BOOSTER);
    }

    /// <summary>
    /// Range(0, 101) yields 0 to 100, so the booster popup shows for 51 to 100, 50 of 101 outcomes,
    /// and only with an internet connection and enough map progress. Its closing later calls
    /// StartGamePlay through OnPreBoosterOutFinished; otherwise play starts after the objective
    /// slides out.
    /// </summary>
    private void OnObjectiveSlideInFinished()
    {
        int randPrelevelBoosterChance = UnityEngine.Random.Range(0, 101);
        if ((progressStateModel.GetMaxLevel() >= generalServices.GetDistractionTokenLevelIndex()) && (networkCheck.HasInternetConnection()) && (randPrelevelBoosterChance > 50))
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/PrelevelBooster", TabTale.IModalMaskType.NonMasked), true, true);
            modalPrelevelBoosterStarted.Dispatch();
        }
        else
        {
            _startGameAfterObjectiveMsgAnimOut = true;
        }
    }

    /// <summary>
    /// Set when no booster popup was shown; consumed once by the next slide-out.
    /// </summary>
    private bool _startGameAfterObjectiveMsgAnimOut;
    private void OnObjectiveSlideOutFinished()
    {
        if (_startGameAfterObjectiveMsgAnimOut)
        {
            _startGameAfterObjectiveMsgAnimOut = false;
            StartGamePlay();
        }
    }

    private void OnPreBoosterOutFinished()
    {
        StartGamePlay();
    }

    /// <summary>
    /// amount counts meals; score grows by amount times "scoreByMeal". Event mode skips the cap and
    /// the star logic. At most one star is granted per call: with thresholds 5, 10 and 15, reaching
    /// 5 meals raises starsEarned and currentStarIndex from 0 to 1.
    /// </summary>
    private void OnIncreaseScore(int amount)
    {
        mealsEaten += amount;
        score += amount * generalParameterConfig.GetInt("scoreByMeal", 0);

        if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            CheckScoreInEndlessMode();
            return;
        }

        if (mealsEaten > levelData.maxScore) mealsEaten = levelData.maxScore;

        scoreChanged.Dispatch(score, levelData.maxScore);
        if (!lastStarReached() && mealsEaten >= getPointsUntilNextStar())
        {
            levelData.starsEarned++;

            if (!lastStarReached())
            {
                levelData.currentStarIndex++;
            }

            // For levels "1" to "6", each of stars 1 to 3 is reported once as a tutorial step
            // named after the level.
            if (Array.IndexOf(_starsAnalyticAllowedLevels, level.id) > -1)
            {
                if (_starsAnalyticsMapper.ContainsKey(levelData.starsEarned))
                {
                    analyticsStarSuffix = _starsAnalyticsMapper[levelData.starsEarned];
                }

                if (analyticsStarSuffix != string.Empty)
                {
                    analytics.TutorialStepCompleteEvent("level_" + level.id + analyticsStarSuffix);
                    analyticsStarSuffix = string.Empty;
                }
            }

            starEarned.Dispatch();
        }

        // Because of the cap, mealsEaten reaching maxScore means it equals it; a full win also
        // needs the mode's requirement.
        if (levelRequirementsMet() && mealsEaten >= levelData.maxScore)
        {
            WinMassive();
        }
    }

    /// <summary>
    /// Score of this event attempt, equal to meals eaten; eventScoreEarnedTillNow holds the earlier
    /// total.
    /// </summary>
    public int eventScoreEarnedInLevel = 0;
    public int eventScoreEarnedTillNow = 0;
    /// <summary>
    /// Shows progress against the largest prize and wins as soon as the event-mode requirement
    /// holds.
    /// </summary>
    private void CheckScoreInEndlessMode()
    {
        eventScoreEarnedInLevel = mealsEaten;
        scoreChanged.Dispatch(eventScoreEarnedInLevel, eventMaxPrize);
        if (levelRequirementsMet())
        {
            WinMassive();
        }
    }

    private void OnCaught()
    {
        FailCaught();
    }

    /// <summary>
    /// NEXT_LEVEL commits score, stars and coins and reports the win; QUIT and any other reason
    /// mark the match Lost. Time scale is restored in case the game was left paused. The match ends
    /// before the map loads, and level "100" plays the outro instead.
    /// </summary>
    private void OnReturnToMap(GoToMap.ReasonForLeavingLevel reason)
    {
        //if hero won here goes If Else statement with first branch where we have won
        bool finalOutroShouldBePlayed = false;

        if (reason == GoToMap.ReasonForLeavingLevel.NEXT_LEVEL)
        {
            UpdateMatchScoreAndProgerss();
            ReportWinToAnalytics();
            ReportPowerupToAnalytics("COMPLETED");

            if (level.id == LASTLEVEL_WIN_OUTRO.ToString())
            {
                finalOutroShouldBePlayed = true;
            }
        }
        else if(reason == GoToMap.ReasonForLeavingLevel.QUIT)
        {
            SwitchMatchStatus(MatchStatus.Lost);
        }
        else
        {
            if (matchStatus != MatchStatus.Lost)
            {
                Debug.Log("SUSPISIOS CASE, INVESTIGATE " + matchStatus.ToString() + " reason: " + reason.ToString());
            }

            SwitchMatchStatus(MatchStatus.Lost);
        }

        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }

        matchStateModel.EndMatch(matchStatus);

        if (!finalOutroShouldBePlayed)
        {
            LevelLoader.LoadMap();
        }
        else
        {
            outroIn.Dispatch();
        }
    }

    /// <summary>
    /// Coins come only from star tiers above the previous best. Example with bonuses 10, 20, 30: an
    /// old best of 1 star (10) and a new 3 (60) give 50; adding 15 collected gives 65, the outfit
    /// may change that, and the coin doubler makes 130. A lower new star count is clamped to 0.
    /// </summary>
    public void UpdateMatchScoreAndProgerss()
    {
        matchStateModel.SetScore(score);
        matchStateModel.SetProgress(LevelProgress.LEVEL_SCORE, score, true);

        int oldStarsamount = levelStateModel.GetLevelProgress(level.id, (System.Enum)Game.LevelProgress.LEVEL_STARS).value;
        int oldCoinAmount = CalculateEarnedSoftCurrency(oldStarsamount);
        int newStarsAmount = levelData.currentStarIndex;
        int newCoinAmount = CalculateEarnedSoftCurrency(newStarsAmount);

        int differenceOfStars = newCoinAmount - oldCoinAmount;
        if (differenceOfStars < 0)
        {
            differenceOfStars = 0;
        }

        int totalResult = differenceOfStars + softCurrencyCollectedInLevel;

        if (activeOutfit != null)
        {
            totalResult = outfitService.GetModedTotalSoftCurrency(totalResult);
        }

        if (inventoryStateModel.HasItem("CoinDoubler"))
        {
            totalResult = 2 * totalResult;
            Debug.Log("UpdateMatchScoreAndProgerss " + totalResult);
        }

        matchStateModel.SetProgress(LevelProgress.LEVEL_STARS, levelData.currentStarIndex, true);

        currencyStateModel.IncreaseCurrency(Currency.SOFT, totalResult);
        currencyStateChanged.Dispatch();
    }

    /// <summary>
    /// Only a finished feeding cycle grants drops, hunger and a requirement check. Example with
    /// chances 25 and 5: a roll of 71 to 95 grants the first amount, 96 to 100 the second, and
    /// anything lower nothing. With both chances 0 every roll misses.
    /// </summary>
    private void OnFeedingEnded(Patron p, bool feedCycleFinished)
    {
        if (feedCycleFinished)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.GarfieldEats, TabTale.SoundLayer.Main, false);

            int chance = UnityEngine.Random.Range(1, 101);
            int result = 0;

            int firstChanceMin = ( 100 - cahnceForSoftDropInLevelFirst - cahnceForSoftDropInLevelSecond);
            int firstChanceMax = ( firstChanceMin + cahnceForSoftDropInLevelFirst);
            int secondChanceMin = (100 - cahnceForSoftDropInLevelSecond);

            if (chance > firstChanceMin && chance <= firstChanceMax)
            {
                result = softDropInLevelFirst;
            }
            if (chance > secondChanceMin && chance <= 100)
            {
                result = softDropInLevelSecond;
            }

            // The pirate outfit and the coin doubler each double the drop, so 10 can become 40.
            if (result > 0)
            {
                if (inventoryStateModel.ItemInUse("PirateOutfit") || inventoryStateModel.ItemInUse("PirateOutfitFemale"))
                {
                    result *= 2;                                              
                }
                if (inventoryStateModel.HasItem("CoinDoubler"))
                {
                    result *= 2;                                            
                }
                softCurrencyCollectedInLevel += result;
                levelDropSoftCurrency.Dispatch(p, result);
            }

            // Meals refill hunger by hungerDecreasePerMeal, twice that for a double-points patron,
            // capped at levelTotalTime. Example: 12 per meal gives 24 for a double patron.
            if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
            {
                float doublePointsForPatron = p.config.doublePoints ? 2 : 1;
                levelTimeLeft += levelData.config.hungerDecreasePerMeal * doublePointsForPatron;
                if (levelTimeLeft > levelTotalTime)
                {
                    levelTimeLeft = levelTotalTime;
                }
            }

            StartCoroutine(CheckLevelRequirements());
        }
    }

    /// <summary>
    /// Waits 0.1 seconds of scaled time after the meal, then only COMPLETE_X_GRAFFITI can win here.
    /// </summary>
    private IEnumerator CheckLevelRequirements()
    {
        yield return new WaitForSeconds(0.1f);
        if (level.gameMode == GameDefinitions.GameModes.COMPLETE_X_GRAFFITI && levelRequirementsMet() && mealsEaten >= levelData.maxScore)
        {
            WinMassive();
        }
    }

    /// <summary>
    /// Restart counts as a win: score, stars and coins are committed and a new match begins in the
    /// same level. The interstitial listener is added before RequestAd so an ad's completion
    /// unpauses; RequestAd removes it when no ad is shown.
    /// </summary>
    private void OnRestart()
    {
        interstitialDoneSignal.AddListener(LoadLevelAfterAd);

        UpdateMatchScoreAndProgerss();
        matchStateModel.EndMatch(MatchStatus.Won);
        matchStateModel.StartMatchInLevel(level.id);

        ReportWinToAnalytics();
        ReportPowerupToAnalytics("COMPLETED");
        
        coughtBy = Game.CaughtBy.NONE;
        LevelLoader.LoadLevel();
        RequestAd();
    }

    /// <summary>
    /// Retry commits nothing, ends the match as Lost and reloads with the same ad handling as
    /// OnRestart.
    /// </summary>
    private void OnLevelRetry()
    {
        interstitialDoneSignal.AddListener(LoadLevelAfterAd);

        matchStateModel.EndMatch(MatchStatus.Lost);
        matchStateModel.StartMatchInLevel(level.id);
        coughtBy = Game.CaughtBy.NONE;

        LevelLoader.LoadLevel();
        RequestAd();
    }

    /// <summary>
    /// With no interstitial due, the game is unpaused directly and the unused listener is removed.
    /// </summary>
    private void RequestAd()
    {
        if (interstitialChecker.ShouldDisplayInterstitial())
        {
            requestInterstitialSignal.Dispatch();
        }
        else
        {
            if (isPaused) 
            {
                levelTogglePause.Dispatch(false);    
            }

            interstitialDoneSignal.RemoveListener(LoadLevelAfterAd);
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself before unpausing.
    /// </summary>
    private void LoadLevelAfterAd(TabTale.Publishing.LocationResult result)
    {
        interstitialDoneSignal.RemoveListener(LoadLevelAfterAd);
        levelTogglePause.Dispatch(false);
    }

    /// <summary>
    /// Pausing removes GameplayUpdater, pauses the Main sound layer and sets timeScale to 0.
    /// Resuming sets the status to Playing and re-adds the updater only if it is missing.
    /// </summary>
    private void OnLevelTogglePause(bool pause)
    {
        if (pause)
        {
            updater -= GameplayUpdater;
            SwitchMatchStatus(MatchStatus.Pause);
            soundManager.PauseSoundLayer(TabTale.SoundLayer.Main);
            Time.timeScale = 0;
            isPaused = true;            
        }
        else
        {
            SwitchMatchStatus(MatchStatus.Playing);
            soundManager.UnPauseSoundLayer(TabTale.SoundLayer.Main);
            Time.timeScale = 1.0f;
            isPaused = false;

            SubscribeGameplayUpdaterIfUnsubscribed();
        }
    }

    /// <summary>
    /// Restores the belly-rumble objective, resets the other modes' objectives, and adds the extra
    /// time capped at levelTotalTime. Example with a total of 60: 0 left plus 15 gives 15, while 50
    /// left plus 15 is clamped to 60.
    /// </summary>
    private void OnReviveSuccess(int additionalTimeRevive)
    {
        if (levelData.config.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || levelData.config.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            if (bellyRumbleManagementModeObjectiveMet == false)
            {
                bellyRumbleManagementModeObjectiveMet = true;
            }
        }

        ++numberOfRevivesUsed;
        levelTimeLeft += additionalTimeRevive;
        levelData.currentTime += additionalTimeRevive;

        if (levelTimeLeft > levelTotalTime)
        {
            levelTimeLeft = levelTotalTime;
            levelData.currentTime = (int)levelTotalTime;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.Revive, TabTale.SoundLayer.Main, false);
        CheckObjectivesAndResetIfNecessary();
        SubscribeGameplayUpdaterIfUnsubscribed();
        SwitchState(State.PLAYING);
    }


    /// <summary>
    /// Maps the popup reason back to a final failure; UNDEFINED fails nothing. The distraction
    /// object is destroyed in every case.
    /// </summary>
    private void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
        if(reason == ModalPopupRevive.ReasonForRevive.CAUGHT)
        {
            FailLevelIrrevocably(LevelEndCause.FAIL_CAUGHT);
        }
        else if (reason == ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT)
        {
            FailLevelIrrevocably(LevelEndCause.FAIL_TIME_OUT);
        }
        else if (reason == ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED)
        {
            FailLevelIrrevocably(LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
        }

        if (distractionDog != null)
        {
            Destroy(distractionDog.gameObject);
        }
    }


    /// <summary>
    /// Mode-specific result: 0 for BASIC; 100 or 0 for the pass/fail modes; -1 for FIRST_TO_FINISH
    /// and NOWHERE_TO_RUN; a percentage for the count modes (3 of 4 angry patrons gives 75); and -2
    /// for any other mode, such as EVENT_MODE.
    /// </summary>
    public int GetObjectiveScoreSecondary()
    {
        switch (level.gameMode)
        {
            case GameDefinitions.GameModes.BASIC: return 0;
            case GameDefinitions.GameModes.ANGER_MANAGEMENT: return LevelRequirementsMetInAngerManagementMode() ? LASTLEVEL_WIN_OUTRO: 0;
            case GameDefinitions.GameModes.FIRST_TO_FINISH: return -1;
            case GameDefinitions.GameModes.NOWHERE_TO_RUN: return -1;
            case GameDefinitions.GameModes.BELLY_RUMBLE: return LevelRequirementsMetInBellyRumbleMode() ? LASTLEVEL_WIN_OUTRO : 0;
            case GameDefinitions.GameModes.ANGER_X_CLIENTS:
                float percentage = ((float)numberAngryPatrons / (float)level.minAngeredClients) * 100;
                return (int)percentage;
            case GameDefinitions.GameModes.COMPLETE_X_GRAFFITI:
                float percentageGraffiti = ((float)CountFinishedGrffiti / (float)level.minFinishedPhases) * 100;
                return (int)percentageGraffiti;
            default: return -2;
        }
    }

    private void OnPowerUpStarted(Powerup pow)
    {
    }

    private void OnPowerUpFinished(Powerup pow)
    {
    }

    /// <summary>
    /// Paired with decreaseBlinkingPatrons; the count limits simultaneous blinking in
    /// canNextPatronStartBlinking.
    /// </summary>
    private void OnPatronStartedBlinking(Patron patron)
    {
        numPatronsBlinking++;
    }

    /// <summary>
    /// A leaving patron is taken to have been blinking, so the blink count drops too; when the last
    /// patron leaves the level is decided.
    /// </summary>
    private void OnPatronLeft(Patron patron)
    {
        allPatrons.Remove(patron.transform);
        decreaseBlinkingPatrons();

        if (allPatrons.Count < 1)
        {
            FinishLevelAllPatronsLeft();
        }
    }

    private void OnIncreaseBonusScore(int bonus)
    {
        colectedBonusScore += bonus;
    }

    /// <summary>
    /// Each patron turning ANGRY adds the "scoreByAngeredPatron" bonus.
    /// </summary>
    private void OnPatronSwitchMood(PatronConfigData.Mood mood, Patron patron)
    {
        if (mood == PatronConfigData.Mood.ANGRY)
        {
            increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByAngeredPatron", 0));
        }
    }

    /// <summary>
    /// Dispatched from LoadLevel. The time-bonus flag is reset first, so only MAIN and ANGER
    /// tutorials suppress that bonus; SUMMON_TOM tutorials grant one item only when the player has
    /// none.
    /// </summary>
    private void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        ignoreIncreaseBonusScoreForRemainingTime = false;

        switch (levelConfData.tutorialType)
        {
            case TutorialLevel.TutorialLevelType.MAIN:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;

            case TutorialLevel.TutorialLevelType.ANGER:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;

            case TutorialLevel.TutorialLevelType.SUMMON_TOM:
                if (itemServices.GetQuantityForItem("SummonTom") == 0)
                {
                    itemServices.AddSummonTom(1);
                }
                break;
        }
    }

    /// <summary>
    /// The int overload excludes its upper bound, so the result is 1 to n; n of 3 gives 1, 2 or 3.
    /// Later calls in the same step return the first value, whatever n they pass. Before the first
    /// FixedUpdate of a level both counters are 0, so the earlier cached value comes back.
    /// </summary>
    public int randomForThisFrame(int numberOfVariations)
    {
        if (frameCounter != lastRandomFrame)
        {
            lastRandom = UnityEngine.Random.Range(1, (numberOfVariations + 1));
            lastRandomFrame = frameCounter;
            return lastRandom;
        }
        else
        {
            return lastRandom;
        }
    }

    /// <summary>
    /// Computes the same coin total as UpdateMatchScoreAndProgerss without granting it, for use in
    /// analytics events.
    /// </summary>
    public int GetTotalCoinsEarnedInLevel()
    {
        TabTale.GameElementData stars = levelStateModel.GetLevelProgress(level.id, (System.Enum)Game.LevelProgress.LEVEL_STARS);
        int oldStarsamount = (int)stars.value;
        int newStarsAmount = game.levelData.currentStarIndex;
        int oldCoinAmount = CalculateEarnedSoftCurrency(oldStarsamount);
        int newCoinAmount = CalculateEarnedSoftCurrency(newStarsAmount);

        int differenceOfStars = newCoinAmount - oldCoinAmount;

        if (differenceOfStars < 0)
        {
            differenceOfStars = 0;
        }
        int totalResult = softCurrencyCollectedInLevel + differenceOfStars;

        if (activeOutfit != null)
        {
            totalResult = outfitService.GetModedTotalSoftCurrency(totalResult);
        }

        Debug.Log("[1] Total Result: " + totalResult);

        if (inventoryStateModel.HasItem("CoinDoubler"))
        {
            totalResult = 2 * totalResult;
            Debug.Log("[2 CoinDoubler] Total Result: " + totalResult);
        }
        Debug.Log("[3] Total Result: " + totalResult);
        return totalResult;
    }

    /// <summary>
    /// Saves the cumulative score: 120 from earlier attempts plus 30 this level stores 150.
    /// </summary>
    private void SaveEventModeProgress()
    {
        int newEventScoreEarnedInLevel = this.eventScoreEarnedInLevel + this.eventScoreEarnedTillNow;

        DevDebug.Log("<color=yello>Old event Score: " + this.eventScoreEarnedTillNow + "</color>");
        DevDebug.Log("<color=yello>New Event Score: " + newEventScoreEarnedInLevel + "</color>");

        eventSystemService.UpdateEventScore(this.currentEventData.id, newEventScoreEarnedInLevel);
    }







    #region onGUI debug

    /// <summary>
    /// Set per level from the "DynamicFUUUDeviceConsoleEnabled" parameter; it gates the overlay
    /// drawn in OnGUI.
    /// </summary>
    private bool _dynamicFUUUDeviceConsoleEnabled = false;
    private Texture2D _targetTexture;
    private RectOffset _onGuiLabelPadding;

    /// <summary>
    /// Fills an 850 by 130 texture with semi-transparent grey as the overlay's background and sets
    /// 10 pixels of top and left label padding.
    /// </summary>
    private void CreateOnGUITexture()
    {
     Color color = new Color(0.3f, 0.3f, 0.3f, 0.6f);
     _targetTexture = new Texture2D(850, 130, TextureFormat.ARGB32, false);
     for (int y = 0; y < 130; ++y) {
         for (int x = 0; x < 850; ++x) {
             _targetTexture.SetPixel(x, y, color);
         }
     }
     _targetTexture.Apply();

     _onGuiLabelPadding = new RectOffset();
     _onGuiLabelPadding.top = 10;
     _onGuiLabelPadding.left = 10;
    }

    private GUIStyle _guiStyleLabel = new GUIStyle();
    private GUIStyle _guiStyleImage = new GUIStyle();
    private GUIContent _guiContent = new GUIContent();
    private string intervationLabel = string.Empty;

    /// <summary>
    /// Draws only when config, the level flag and at least one intervention point all allow it.
    /// GUIStyle is a class, so both style fields end up referring to the same object; the
    /// background texture and the log text are drawn into the same rectangle.
    /// </summary>
    private void OnGUI()
    {
     if(_dynamicFUUUDeviceConsoleEnabled && level.dynamicFuuuEnabled && level.interventionPoints.Count > 0)
     {
         _guiStyleLabel.fontSize = 22;
         _guiStyleLabel.alignment = TextAnchor.UpperLeft;
         _guiStyleLabel.normal.textColor = Color.yellow;
         _guiStyleImage = _guiStyleLabel;
        _guiStyleLabel.padding = _onGuiLabelPadding;

        this.intervationLabel = InterventionManager.GetLogString();

        _guiContent.image = _targetTexture;
        GUI.Label(new Rect(10, 100, 850, 130), _guiContent, _guiStyleImage);
        
        GUI.Label(new Rect(10, 100, 850, 130), intervationLabel, _guiStyleLabel);
     }
    }

    #endregion

    /// <summary>
    /// Maps stars 1 to 3 to tutorial-step suffixes; OnIncreaseScore uses it for the levels in the
    /// next array.
    /// </summary>
    private Dictionary<int, string> _starsAnalyticsMapper = new Dictionary<int, string>() { { 1, "_first_star_won" }, { 2, "_second_star_won" }, { 3, "_third_star_won" } };
    private string[] _starsAnalyticAllowedLevels = { "1", "2", "3", "4", "5", "6" };
    private string analyticsStarSuffix = string.Empty;

    #region Updater methods

    /// <summary>
    /// Both maps are built in LoadLevel and route each patron's location id to its description and
    /// then to the seat instantiated for it.
    /// </summary>
    private Dictionary<LocatorDescription, Seat> touchAreaDescriptionToSeat = new Dictionary<LocatorDescription, Seat>(10);
    private Dictionary<int, LocatorDescription> touchAreaIdToDescription = new Dictionary<int, LocatorDescription>(10);

    /// <summary>
    /// Obstacles, touch areas and decorations are built only while their lists are empty, so
    /// repeated LoadLevel calls keep them; patrons are rebuilt every time.
    /// </summary>
    [HideInInspector]
    public List<Transform> allObstacels = new List<Transform>(30);
    [HideInInspector]
    public List<Transform> allTouchAreas = new List<Transform>(30);
    /// <summary>
    /// A patron is removed from this list when it leaves; an empty list ends the level.
    /// </summary>
    [HideInInspector]
    public List<Transform> allPatrons = new List<Transform>(30);
    /// <summary>
    /// Cleared per level; FailCaught skips these patrons when re-enabling targets.
    /// </summary>
    [HideInInspector]
    public List<Transform> allPatronsWithCompletedGraffiti = new List<Transform>(30);
    private List<Transform> allDecorations = new List<Transform>(30);
    /// <summary>
    /// Rebuilt together with the touch areas and never includes the safe-zone seat.
    /// </summary>
    public List<Seat> allSeats = new List<Seat>(30);

    [HideInInspector]
    public Room room;

    //This is the safe zone
    [HideInInspector]
    public Transform safeZoneTransform = null;

    /// <summary>
    /// Captured while building touch areas and used to place the safe zone when it is created.
    /// </summary>
    private LocatorDescription safeZoneDescription;


    //This is a reference to the Watcher.
    private Transform watcherTransform = null;
    private Transform principalTransform = null;

    /// <summary>
    /// The level config for the current match, assigned in LoadLevel.
    /// </summary>
    public LevelConfigData level;
    private string selectedHeroPrefabName = string.Empty;

    private Transform _backgroundTransform;


    private Transform disgustingFood;

    [HideInInspector]
    public WatcherBeamConfigData principalBeamConfig;


    [Header("Safe Zone Offset")]
    public float safeZoneYOffset = -1.37f;
    public float safeZoneZOffset = -0.9f;

    /// <summary>
    /// The watcher's beam from the last LoadLevel.
    /// </summary>
    [HideInInspector]
    public WatcherBeam watcherBeam;
    /// <summary>
    /// Re-created in each LoadLevel and destroyed when a revive fails.
    /// </summary>
    [HideInInspector]
    public DistractionPowerUp distractionDog;
    [HideInInspector]
    public string heroIdleAnimationByvisualStyle = string.Empty;

    private float yOffsetFromTheSittingSpot = 1.0f;

    /// <summary>
    /// Set only when the safe zone is created; Update repositions it for BEHIND seats.
    /// </summary>
    private Seat _safeZoneSeat;

    private Vector3 _shPos = new Vector3(0f, 0f, 0f);
    private RaycastHit2D _hit;
    private int _mask;

    #region Initialize
    /// <summary>
    /// Builds the level from config in a fixed order: room, obstacles, touch-area seats,
    /// decorations, patrons, safe zone, hero, watcher, optional principal and distraction object;
    /// it ends by creating levelData and dispatching setupTutorialInLevel. Each visual is picked at
    /// random from the visual style's choices.
    /// </summary>
    private void LoadLevel()
    {
        Canvas mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        // The level is looked up from the match state, so a match must already be set for this
        // level.
        level = levelConfigModel.GetConfig(matchStateModel.GetLevel());
        LayoutConfigData layout = layoutModel.GetConfig(level.layout);
        VisualStyleConfigData visualStyle = visualStyleModel.GetConfig(level.visualStyle);

        heroIdleAnimationByvisualStyle = visualStyle.idleHeroAnimation;

        GameObject prefab = null;
        GameObject inst = null;
        Transform inst_tran = null;

        // The room is created only once and provides the background, watcher and principal
        // positions.
        if (room == null)
        {
            prefab = Resources.Load("Prefabs/" + visualStyle.background) as GameObject;
            inst = GameObject.Instantiate(prefab, new Vector3(0f, 0f, 100f), Quaternion.identity) as GameObject;
            inst_tran = inst.transform;

            room = inst.GetComponent<Room>();
            _backgroundTransform = room.principalPosition;
        }
        
        if (allObstacels.Count == 0)
        {
            foreach (LocatorDescription obstacleDescription in layout.obstacleDescriptions)
            {
                List<string> choices = visualStyle.obstaclesToChoices[obstacleDescription.itemName];
                // The int overload of Random.Range excludes its upper bound, so every choice in
                // the list is equally likely.
                string chosenObstacle = choices[UnityEngine.Random.Range(0, choices.Count)];

                prefab = Resources.Load("Prefabs/" + chosenObstacle) as GameObject;
                inst = GameObject.Instantiate(prefab, obstacleDescription.localPosition, Quaternion.identity) as GameObject;
                inst_tran = inst.transform;

                //need to patch z position for top objects
                //Z position is equal explicitly to Y
                Vector3 newZPosition = GameVectorExtensions.GameZOffset(obstacleDescription.localPosition);

                // Tables take their z from the highest marker when there is one; the shadow goes
                // one unit further and a positive cone offset adds more.
                Table table = inst.GetComponent<Table>();
                if(table != null)
                {
                    Transform markee = table.GetHighestMarker();
                    if(markee != null)
                    {
                        newZPosition = GameVectorExtensions.GameZOffset(markee.position);
                    }

                    table.visual.localPosition = newZPosition;

                    if(table.shadow != null)
                    {
                        _shPos = new Vector3(table.shadow.localPosition.x, table.shadow.localPosition.y, newZPosition.z + (1));
                        table.shadow.localPosition = _shPos;
                    }

                    if(table.coneOffsetZ > 0)
                    {
                        Vector3 cPos = table.visual.localPosition;
                        cPos.z += table.coneOffsetZ;
                        table.visual.localPosition = cPos;
                    }
                }
                else
                {
                    // Non-table obstacles apply the z offset to their first child.
                    inst_tran.GetChild(0).transform.localPosition = newZPosition;
                }
                
                inst_tran.localRotation = obstacleDescription.localRotation;

                allObstacels.Add(inst_tran);
            }
        }

        if (allTouchAreas.Count == 0)
        {
            touchAreaDescriptionToSeat.Clear();

            allSeats.Clear();

            foreach (LocatorDescription touchAreaDescription in layout.touchAreaDescriptions)
            {
                // The safe-zone description is kept aside rather than made into a seat, so patrons
                // cannot be linked to it.
                if(touchAreaDescription.id == level.safeZoneDescription.id)
                {
                    safeZoneDescription = touchAreaDescription;
                    continue;
                }
                touchAreaIdToDescription[touchAreaDescription.id] = touchAreaDescription;
                List<string> choices = visualStyle.touchPositionsToChoices[touchAreaDescription.itemName];
                string chosenToucharea = choices[UnityEngine.Random.Range(0, choices.Count)];

                prefab = Resources.Load("Prefabs/" + chosenToucharea) as GameObject;
                inst = GameObject.Instantiate(prefab, touchAreaDescription.localPosition, Quaternion.identity) as GameObject;
                inst_tran = inst.transform;
                inst_tran.localRotation = touchAreaDescription.localRotation;

                Seat seat = inst.GetComponent<Seat>();

                Vector3 newZPosition = GameVectorExtensions.GameZOffset(touchAreaDescription.localPosition);

                seat.visual.localPosition = newZPosition;

                // The sitting spot is shifted by the same z vector as the seat visual.
                if (seat.sittingSpot != null)
                {
                    seat.sittingSpot.localPosition += newZPosition;
                }

                //Hot spots for hero
                foreach (Transform zePos in seat.hotSpots)
                {
                    // Hero hot spots are moved to the seat visual's depth.
                    Vector3 zvec = zePos.position;
                    zvec.z = seat.visual.position.z;
                    zePos.position = zvec;
                }

                touchAreaDescriptionToSeat[touchAreaDescription] = seat;

                allTouchAreas.Add(inst_tran);

                allSeats.Add(seat);
            }
        }

        if (allDecorations.Count == 0)
        {
            foreach (LocatorDescription decorationDescription in layout.decorationDescriptions)
            {
                List<string> choices = visualStyle.decorationToChoices[decorationDescription.itemName];
                string decorationChoice = choices[UnityEngine.Random.Range(0, choices.Count)];

                prefab = Resources.Load("Prefabs/" + decorationChoice) as GameObject;
                inst = GameObject.Instantiate(prefab, decorationDescription.localPosition, Quaternion.identity) as GameObject;
                inst_tran = inst.transform;

                // Decorations sit 8 units below the background's z, and their first child gets the
                // usual z offset.
                inst.transform.position = new Vector3(inst.transform.position.x, inst.transform.position.y, (_backgroundTransform.position.z) - 8); 
                Vector3 newZPosition = GameVectorExtensions.GameZOffset(decorationDescription.localPosition);
                inst_tran.GetChild(0).transform.localPosition = newZPosition;
                inst_tran.localRotation = decorationDescription.localRotation;

                allDecorations.Add(inst_tran);
            }
        }

        /// PATRONS start

        foreach (Transform patronTran in allPatrons)
        {
            // Old patrons are destroyed and the list cleared before rebuilding, so patrons never
            // carry over between loads.
            Destroy(patronTran.gameObject);
        }

        allPatrons.Clear();

        foreach (PatronDescription patronDescription in level.patrons)
        {

            LocatorDescription touchAreaDescription = null;

            // Patrons linked to a missing id or to the safe zone are skipped with a warning.
            if(!touchAreaIdToDescription.TryGetValue(patronDescription.location.id, out touchAreaDescription))
            {
                Debug.LogWarning("Patron: " + patronDescription.patronName + " is connected to an unexisting chair or a safe zone. Maybe layout was changed?");
                continue;
            }

            Seat fittingSeat = null;
            if(!touchAreaDescriptionToSeat.TryGetValue(touchAreaDescription, out fittingSeat))
            {
                Debug.LogWarning("seat not found for touch area " + touchAreaDescription.id);
                continue;
            }

            PatronConfigData patronConfig = patronModel.GetConfig(patronDescription.patronName);
            List<string> choices = visualStyle.patronToChoices[patronConfig.visual];
            string chosenPatron = choices[UnityEngine.Random.Range(0, choices.Count)];

            prefab = Resources.Load("Prefabs/" + chosenPatron) as GameObject;
            inst = GameObject.Instantiate(prefab, touchAreaDescription.localPosition, Quaternion.identity) as GameObject;
            inst_tran = inst.transform;

            Patron patron = inst.GetComponent<Patron>();

            // The patron visual sits half a unit along forward from the sitting spot, or from the
            // seat visual when there is none.
            if (fittingSeat.sittingSpot != null)
            {
                patron.visual.localPosition = fittingSeat.sittingSpot.localPosition + (Vector3.forward * 0.5f);
            }
            else
            {
                patron.visual.localPosition = fittingSeat.visual.localPosition + (Vector3.forward * 0.5f);
            }

            // Seat and patron reference each other.
            fittingSeat.patron = patron;
            patron.seat = fittingSeat;

            patron.config = patronConfig;

            allPatrons.Add(inst_tran);

            _mask = LayerMask.GetMask (
                "Obstacles"
            );

            // Casts on the "Obstacles" layer from the patron's target; a hit carrying a Table
            // becomes the patron's table.
            _hit = Physics2D.Raycast (patron.target.transform.position, Vector3.forward, Mathf.Infinity, _mask);
            if (_hit.transform != null && _hit.transform.GetComponent<Table> () != null) {
                    patron.table = _hit.transform.GetComponent<Table> ();
            }

            // Each patron gets a hidden cross marker and a hidden red glow parented to its visual.
            prefab = Resources.Load("Prefabs/XMark") as GameObject;
            inst = GameObject.Instantiate(prefab, patron.transform.position, Quaternion.identity) as GameObject;
            inst.transform.parent = patron.visual;
            inst.transform.position = patron.visual.transform.position;

            patron.xMark = inst.transform;
            patron.xMark.gameObject.SetActive(false);

            prefab = Resources.Load("Prefabs/glow_red_patron_leaving") as GameObject;
            inst = GameObject.Instantiate(prefab, patron.transform.position, Quaternion.identity) as GameObject;
            inst.transform.parent = patron.visual;
            inst.transform.position = patron.visual.transform.position;

            patron.redGlowWhenLeaving = inst.transform;
            patron.redGlowWhenLeaving.gameObject.SetActive(false);
        }

        /// PATRONS END

        Seat safeZoneSeat = null;

        // An existing safe zone is reused; otherwise one is created from storage and positioned
        // below.
        if (safeZoneTransform != null)
        {
            safeZoneSeat = (safeZoneTransform as Transform).gameObject.GetComponent<Seat>();
        }
        else
        {
            string safeZoneName = visualStyle.safeZoneChoices[UnityEngine.Random.Range(0, visualStyle.safeZoneChoices.Count)];
            prefab = GameObject.Instantiate<GameObject>(GameStorage.Get(safeZoneName));
            
            if (prefab == null)
            {
                Debug.LogError(safeZoneName + " doesn't exist! Trying load old one from previously game (CT4_BarberShop01_SafeZoneSeat)");
                prefab = Resources.Load("Prefabs/CT4_BarberShop01_SafeZoneSeat") as GameObject;

                if (prefab == null)
                {
                    Debug.LogError("Old safe spot also doesn't exist! (CT4_BarberShop01_SafeZoneSeat)");
                }
            }
            inst = prefab;
            inst.name = "SafeZone";
            

            safeZoneSeat = inst.GetComponent<Seat>();

            safeZoneTransform = inst.transform;
            safeZoneTransform.localPosition = safeZoneDescription.localPosition;

            Vector3 newZPosition = safeZoneSeat.visual.localPosition;

            // Non-BEHIND seats get the z offset plus one unit up; BEHIND seats are adjusted later
            // in Update against the hero.
            if(safeZoneSeat.heroPositionOnSafeZone != Seat.HeroPosition.BEHIND)
            {
                newZPosition = GameVectorExtensions.GameZOffset(newZPosition);
                newZPosition += Vector3.up;
                safeZoneSeat.visual.localPosition = newZPosition;
            }

            Debug.Log("SAFE ZONE " + safeZoneDescription.localPosition);

            Transform SafeZoneMarkerPlane;
            SafeZoneMarkerPlane = inst.transform.Find("SafeZoneMarkerPlane");
            
            // The marker plane is placed at the background's depth.
            if(SafeZoneMarkerPlane != null)
            {
                Vector3 posSafeZoneMarker = SafeZoneMarkerPlane.position;
                posSafeZoneMarker.z = _backgroundTransform.position.z;
                SafeZoneMarkerPlane.position = posSafeZoneMarker;
            }

            if (safeZoneSeat.heroPositionOnSafeZone != Seat.HeroPosition.BEHIND)
            {
                Vector3 shPos;
                Vector3 chair_pos = safeZoneSeat.visual.transform.position;
                shPos = new Vector3(chair_pos.x, safeZoneSeat.visual.transform.position.y, _backgroundTransform.position.z - 10);
                safeZoneSeat.visual.transform.position = shPos;
            }

            if (safeZoneSeat != null)
            {
                _safeZoneSeat = safeZoneSeat;
            }

            float x = 0.0f;
            float y = 0.0f;
            Table table = null;

            // Finds the first obstacle within 2 units horizontally and between 0 and 2 units above
            // the safe zone, for example one at dx 1.2 and dy 1.5, and hides its visual.
            for (int i = 0; i < allObstacels.Count; i++)
            {
                x = Mathf.Abs(allObstacels[i].position.x - inst.transform.position.x);
                y = allObstacels[i].position.y - inst.transform.position.y;

                if (x < 2.0f && y < 2.0f && y > 0.0f)
                {
                    table = allObstacels[i].GetComponent<Table>();
                    break;
                }
            }

            if (table != null)
            {
                Table sceneTable = table.GetComponent<Table>();
                if (sceneTable != null)
                {
                    sceneTable.visual.gameObject.SetActive(false);
                }
            }
        }

        if (hero != null)
        {
            GameObject.Destroy(hero.gameObject);
        }

        // The hero prefab and outfit follow the selected cheater; the male hero is the default.
        selectedHeroPrefabName = "CT5_Hero_Male";

        if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
        {
            selectedHeroPrefabName = "CT5_Hero_Male";
            chosenOutfit = "CostumeClassicTom";
        }
        else if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
        {
            selectedHeroPrefabName = "CT5_Hero_Female";
            chosenOutfit = "CostumeTaffyClassic";
        }

        // The hero is spawned far above the scene and then moved onto the safe zone's sitting
        // spot.
        inst = GameObject.Instantiate( GameStorage.Get(selectedHeroPrefabName) as GameObject, new Vector3(0, 1000.0f, 0), Quaternion.identity) as GameObject;

        hero = inst.GetComponent<Hero>();
        hero.startMarker = safeZoneTransform.gameObject;

        hero.transform.position = safeZoneSeat.sittingSpot.position;

        hero.visual.localPosition = Vector3.zero;

        // The watcher is rebuilt every load and parented at the room's watcher position.
        if (watcherTransform != null)
        {
            GameObject.Destroy(watcherTransform.gameObject);
        }

        WatcherConfigData watcherData = watcherModel.GetConfig(level.watcher);
        List<string> watcherVisuals = visualStyle.watcherToChoices[watcherData.visualName];
        string visualOption = watcherVisuals[UnityEngine.Random.Range(0, watcherVisuals.Count)];

        prefab = Resources.Load("Prefabs/" + visualOption) as GameObject;
        inst = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
        watcherTransform = inst.transform;

        watcherTransform.parent = room.watcherPosition;
        watcherTransform.localPosition = Vector3.zero;

        Watcher watcher = inst.GetComponent<Watcher>();

        WatcherBeam watcherBeam = watcher.watcherBeam;
        this.watcherBeam = watcherBeam;

        // The beam's original position is recorded before it is moved 1000 units along z.
        watcherBeam.originalPosition = watcherBeam.transform.position;
        watcherBeam.transform.position = watcherBeam.transform.position + new Vector3(0, 0, 1000);

        // Weighted normal and alert beams from config are appended to the new beam's lists.
        foreach (WeightedItem weightedItem in watcherData.normalBeams)
        {
            WatcherBeamDescription watcherBeamDescription = new WatcherBeamDescription();
            watcherBeamDescription.weight = weightedItem.weight;
            watcherBeamDescription.config = watcherBeamModel.GetConfig(weightedItem.itemId);

            watcherBeam.beams.Add(watcherBeamDescription);
        }

        foreach (WeightedItem weightedItem in watcherData.alertBeams)
        {
            WatcherBeamDescription watcherBeamDescription = new WatcherBeamDescription();
            watcherBeamDescription.weight = weightedItem.weight;
            watcherBeamDescription.config = watcherBeamModel.GetConfig(weightedItem.itemId);

            watcherBeam.alertBeams.Add(watcherBeamDescription);
        }


        if (principalTransform != null)
        {
            GameObject.Destroy(principalTransform.gameObject);
        }

        // A principal is created only when it can appear at least once; it starts at x = -30,
        // level with the room's principal position.
        if (level.principalMaxAppearances > 0)
        {
            WatcherConfigData watcherData2 = watcherModel.GetConfig(level.watcher);
            List<string> watcherVisuals2 = visualStyle.principaChoices;
            string visualOption2 = watcherVisuals2[UnityEngine.Random.Range(0, watcherVisuals2.Count)];

            prefab = Resources.Load("Prefabs/" + visualOption2) as GameObject;
            inst = GameObject.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            principalTransform = inst.transform;

            principalTransform.parent = room.transform;

            principalTransform.position = new Vector3(-30, (room.principalPosition.transform.position.y), (room.principalPosition.transform.position.z));

            Watcher principal = inst.GetComponent<Watcher>();

            WatcherBeam principalBeam = principal.watcherBeam as WatcherBeam;
            principalBeam.originalPosition = principalBeam.transform.position;
            principalBeam.transform.position = principalBeam.transform.position + new Vector3(0, 0, 1000);

            foreach (WeightedItem weightedItem in watcherData2.normalBeams)
            {
                WatcherBeamDescription watcherBeamDescription = new WatcherBeamDescription();
                watcherBeamDescription.weight = weightedItem.weight;
                watcherBeamDescription.config = watcherBeamModel.GetConfig(weightedItem.itemId);
                principalBeam.beams.Add(watcherBeamDescription);
            }

            foreach (WeightedItem weightedItem in watcherData2.alertBeams)
            {
                WatcherBeamDescription watcherBeamDescription = new WatcherBeamDescription();
                watcherBeamDescription.weight = weightedItem.weight;
                watcherBeamDescription.config = watcherBeamModel.GetConfig(weightedItem.itemId);
                principalBeam.alertBeams.Add(watcherBeamDescription);
            }
        }

        //Distraction Power of the Friend

        if(distractionDog != null)
        {
            // Any previous distraction object is destroyed before a new one is spawned at a fixed
            // position.
            Destroy(distractionDog.gameObject);
        }
        GameObject go = GameObject.Instantiate(GameStorage.Get("CT5_distraction_power_up"), new Vector3(20.0f, 14.0f, 0.0f), Quaternion.identity) as GameObject;
        if(go != null)
        {
            distractionDog = go.transform.GetComponent<DistractionPowerUp>();
        }
        else
        {
            Debug.LogError("There is no asset for CT5_distraction_power_up");
        }
        //// End of Distraction Power of the Friend
        
        levelData = new LevelData(level);
        // Dispatched after levelData exists; OnSetupTutorialInLevel sets the bonus rules.
        setupTutorialInLevel.Dispatch(level);
        
        // The principal's beam config is fixed by id rather than taken from the level.
        principalBeamConfig = watcherBeamModel.GetWatcherBeamConfigById("Nermal beam");

        // Only logs when a level's earliest disappearance start is shorter than the leaving
        // announcement; nothing is changed.
        if(levelData.config.patronDisappearanceStartTime.min < generalParameterConfig.GetFloat("LeavingAnnouncementDuration", 0))
        {
            Debug.LogError("ERROR: Patron DisappearanceStartTime cannot be less than LeavingAnnouncementDuration in GeneralEditor!");
        }
    }
    #endregion
    #endregion




    #region Game logic
    /// <summary>
    /// Win test for the current mode, assigned in SetGameMode; for any mode SetGameMode does not
    /// handle, it keeps its previous value.
    /// </summary>
    public BoolDelegate levelRequirementsMet;

    /// <summary>
    /// Listeners are removed before being added, so a repeated call leaves a single subscription.
    /// Flags and the cross marker are reset per mode.
    /// </summary>
    private void SetGameMode()
    {
        if (level.gameMode == GameDefinitions.GameModes.BASIC)
        {
            levelRequirementsMet = LevelRequirementsMetInBasicMode;
        }
        else if(level.gameMode == GameDefinitions.GameModes.COMPLETE_X_GRAFFITI)
        {
            levelRequirementsMet = LevelRequirementsMetInCutHairXTimes;
        }
        else if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
            patronAngeredSignal.AddListener(OnPatronAngeredInAngerManagementMode);
            levelRequirementsMet = LevelRequirementsMetInAngerManagementMode;
            angerManagementModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            patronAngeredSignal.AddListener(OnPatronAngeredInRiotMode);
            levelRequirementsMet = LevelRequirementsMetInRiotMode;
            angeredPatrons.Clear();
        }
        else if (level.gameMode == GameDefinitions.GameModes.NOWHERE_TO_RUN)
        {
            levelRequirementsMet = LevelRequirementsMetInNowhereToRunMode;
        }
        else if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE)
        {
            levelRequirementsMet = LevelRequirementsMetInBellyRumbleMode;
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            firstToFinishModeObjectiveMet = true;
            levelRequirementsMet = LevelRequirementsMetInFirstToFinishMode;
            patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
            patronLeftSignal.AddListener(OnPatronLeftInFirstToFinishMode);
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
        {
            eventScoreEarnedInLevel = 0;
            levelRequirementsMet = LevelRequirementsMetInEndless;
        }
    }

    /// <summary>
    /// One shared cross marker, moved onto whichever patron left in FIRST_TO_FINISH mode.
    /// </summary>
    public Transform patronLeftXMark;

    /// <summary>
    /// Mirrors the subscriptions made in SetGameMode for the current level's mode.
    /// </summary>
    private void RemoveGameModesListeners()
    {
        if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
        else if (level.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS)
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
            patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
    }

    /// <summary>
    /// After a revive, clears the objective failure for the anger-management and first-to-finish
    /// modes and hides the marker.
    /// </summary>
    private void CheckObjectivesAndResetIfNecessary()
    {
        if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            angerManagementModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
        }
        else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
        {
            firstToFinishModeObjectiveMet = true;
            patronLeftXMark.gameObject.SetActive(false);
        }
    }

    //Conditions for wining the level in different game modes
    private bool LevelRequirementsMetInBasicMode()
    {
        return (score >= level.oneStarScore);
    }

    private bool LevelRequirementsMetInCutHairXTimes()
    {
        return (CountFinishedGrffiti >= level.minFinishedPhases);
    }

    private bool LevelRequirementsMetInNowhereToRunMode()
    {
        return (score >= level.oneStarScore);
    }

    /// <summary>
    /// Example: 150 earlier plus 60 now gives 210, which meets a max prize of 200 if score also
    /// reaches oneStarScore.
    /// </summary>
    private bool LevelRequirementsMetInEndless()
    {
        return (((eventScoreEarnedTillNow + eventScoreEarnedInLevel) >= eventMaxPrize) && (score >= level.oneStarScore));
    }

    private bool firstToFinishModeObjectiveMet = true;

    /// <summary>
    /// Any patron leaving breaks the objective at once and shows the marker on that patron.
    /// </summary>
    private void OnPatronLeftInFirstToFinishMode(Patron patron)
    {
        firstToFinishModeObjectiveMet = false;
        ShowPatronLeftXMark(patron);
        game.FailObjectiveUnfulfilled();
    }

    private bool LevelRequirementsMetInFirstToFinishMode()
    {
        return (firstToFinishModeObjectiveMet && (score >= level.oneStarScore));
    }

    private HashSet<Patron> angeredPatrons = new HashSet<Patron>();

    /// <summary>
    /// Unsubscribes itself if the mode differs. HashSet.Add returns false for a repeat, so each
    /// patron counts once. At exactly minAngeredClients it checks for a win and unsubscribes, so
    /// later angry patrons are not counted.
    /// </summary>
    private void OnPatronAngeredInRiotMode(Patron patron)
    {
        if (game.level.gameMode != GameDefinitions.GameModes.ANGER_X_CLIENTS)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            return;
        }

        if (patron.data.mood == PatronConfigData.Mood.ANGRY)
        {
            if (angeredPatrons.Add(patron))
            {
                soundManager.PlaySound(CustomSoundMapping.Map.CarAlarm, TabTale.SoundLayer.Main, true);
                angryPatronsNewCount.Dispatch(angeredPatrons.Count, patron);
                patron.EnableAlarm();
                game.numberAngryPatrons = angeredPatrons.Count;
            }

            if (angeredPatrons.Count == game.level.minAngeredClients)
            {
                if (levelRequirementsMet() && mealsEaten >= game.levelData.maxScore)
                {
                    WinMassive();
                }
                patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            }
        }
    }

    /// <summary>
    /// Requires exactly minAngeredClients angry patrons and the one-star score.
    /// </summary>
    private bool LevelRequirementsMetInRiotMode()
    {
        return ((angeredPatrons.Count == level.minAngeredClients) && (score >= level.oneStarScore));
    }

    /// <summary>
    /// The first angry patron fails the objective; the listener unsubscribes itself, so this fires
    /// only once.
    /// </summary>
    private void OnPatronAngeredInAngerManagementMode(Patron patron)
    {
        if (patron.data.mood == PatronConfigData.Mood.ANGRY)
        {
            patron.xMark.gameObject.SetActive(true);
            patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
            angerManagementModeObjectiveMet = false;
            patron.EnableAlarm();
            game.FailObjectiveUnfulfilled();
        }
    }

    private bool angerManagementModeObjectiveMet = true;
    private bool LevelRequirementsMetInAngerManagementMode()
    {
        return angerManagementModeObjectiveMet;
    }

    private void ShowPatronLeftXMark(Patron patron)
    {
        patronLeftXMark.position = patron.visual.transform.position;
        patronLeftXMark.gameObject.SetActive(true);
    }

    private float startHungerAmmount = 100;
    private float currentHungerAmmount;
    private float hungerIncreasePerSecond = 10;
    private float hungerDecreasePerMeal = 12;
    /// <summary>
    /// Cleared when caught or timed out in the hunger modes and restored by a successful revive; it
    /// is the whole win test for BELLY_RUMBLE.
    /// </summary>
    private bool bellyRumbleManagementModeObjectiveMet = true;

    private bool LevelRequirementsMetInBellyRumbleMode()
    {
        return bellyRumbleManagementModeObjectiveMet;
    }

    #endregion

    #region SpecificGameModesLogic

    private bool ignoreHungerTick = false;

    /// <summary>
    /// The timer and hunger tutorial steps hold the clock by removing GameplayUpdater until the
    /// step finishes.
    /// </summary>
    private void OnTutorialStepStarted(TutorialLevel.TutorialStep currentStep)
    {
        if (currentStep == TutorialLevel.TutorialStep.TIMER_STEP_1 || currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
        {
            updater -= GameplayUpdater;
        }
    }

    private void OnTutorialStepFinished(TutorialLevel.TutorialStep currentStep)
    {
        if (currentStep == TutorialLevel.TutorialStep.TIMER_STEP_1 || currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
        {
            SubscribeGameplayUpdaterIfUnsubscribed();
        }
    }

    /// <summary>
    /// Report-once flags, reset in InitializeLevel.
    /// </summary>
    [HideInInspector]
    public bool isReportedFirstSprayApplied = false;
    [HideInInspector]
    public bool isReportedPowerupImpression = false;
    [HideInInspector]
    public bool isReportedPowerupCollected = false;
    [HideInInspector]
    public bool isReportedPowerupUsed = false;

    #endregion


    #region AnalyticsAllowedLevels

    // Первое нажатие на спрей //

    [HideInInspector]
    public string[] AnalyticAllowedLevelsFirstSprayApplied = { "1", "3", "4", "5" };

    // Появление бустера //

    [HideInInspector]
    public string[] AnalyticAllowedLevelsPowerupImpression = { "7", "8" };

    // Сбор бустера //

    [HideInInspector]
    public string[] AnalyticAllowedLevelsPowerupCollected = { "7", "8" };

    // Использование бустера //

    [HideInInspector]
    public string[] AnalyticAllowedLevelsPowerupUsed = { "7", "8" };

    // Финальный экран //

    [HideInInspector]
    public string[] AnalyticAllowedLevelsEndScreen = { "1", "2" };

    #endregion
}
