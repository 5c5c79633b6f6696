/*
 * Models one seated patron that is fed by the hero, grows from calm to annoyed to angry as feeds
 * pile up, can block further feeding, and blinks before leaving its seat. Injected signals drive
 * its lifecycle: level initialization runs Initialize, gameplay start hooks GameplayUpdater into
 * the updater delegate that Update calls each frame, level win or failure swaps it for
 * EndAnimationsUpdater, and a successful revive swaps it back. Feeding starts and ends through
 * signals filtered to this patron; ProcessFeeding accumulates feed time each frame, and the public
 * CompleteFeedingCycle scores a meal and advances the mood. A separate HUD prefab carrying the
 * emoticon, alarm and block icons is created in Start and destroyed in OnDestroy. Type-specific
 * behaviour goes to an optional IPatronSpecific chosen by config type, and the phase manager is
 * notified from Awake, Start, Update and OnDestroy.
 */
using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class Patron : GameView
{
    public enum State
    {
        IDLE,
        FEEDING,
        TELEPORTING_OUT,
        TELEPORTING_IN,
        SLEEPING,
    }
    /// <summary>
    /// Written only through SwitchState; isFeeding reads it, and GameplayUpdater uses that to
    /// choose between processing feeding and running the calm-down timers.
    /// </summary>
    private State state = State.IDLE;

    [HideInInspector] public Animator animator;
    [HideInInspector] public PatronConfigData config;
    /// <summary>
    /// Assigned in Initialize only for the BABY, WIZARD, SLEEPER and ALIEN types; every use in this
    /// class checks for null first.
    /// </summary>
    [HideInInspector] public IPatronSpecific specific;

    public Transform visual;
    public Transform angryFX;
    public Transform cryingFX;
    public Transform teleportFX;
    public Transform dissapearFX;
    public FaceController faceController;
    public SpriteRenderer Hair;
    public Transform DefaultHairstyleHolder;

    [HideInInspector] public Image EmoticonIcon;
    [HideInInspector] public Image AlarmIcon;
    [HideInInspector] public Image BlockIcon;

    [HideInInspector] public GameObject patronStateHUD;

    [HideInInspector] public Transform AlarmBell;
    [HideInInspector] public Transform xMark;
    [HideInInspector] public Transform redGlowWhenLeaving;

    [HideInInspector]
    public Animator emoticonPulseAnimator;

    /// <summary>
    /// Only ever set to true in this class, from OnFeedingStarted, when fullScoreChangeFactor is
    /// exactly 1 or -0.5.
    /// </summary>
    public bool doublePointsRandomlyFactor;
    public bool halfPointsRandomlyFactor;

    public SpriteRenderer target;
    public Animator targetAnimator;

    /// <summary>
    /// Fraction of the meal score added in CompleteFeedingCycle, rolled once in Start:
    /// percentChangePoints 100 gives 1 (score doubled), -50 gives -0.5 (score halved), and it stays
    /// 0 when the roll fails.
    /// </summary>
    float fullScoreChangeFactor = 0f;

    /// <summary>
    /// Animator state hashes, compared with shortNameHash to tell whether the hand is lowered
    /// (Sitting) or raised (Blocking).
    /// </summary>
    private int sittingState = Animator.StringToHash("Sitting");
    private int blockingState = Animator.StringToHash("Blocking");

    [HideInInspector] public Seat seat;
    [HideInInspector] public Table table;
    [HideInInspector] public float turnDelay;
    /// <summary>
    /// A value of -1 means no turn is pending; OnLevelWon loads turnDelay into it, and
    /// TurningUpdate counts it down and fires the "stand" trigger.
    /// </summary>
    float turnTimer = -1f;

    private PatronStateUI stateUI;
    [HideInInspector]
    public PatronData data = new PatronData();
    /// <summary>
    /// Counts down in LeavingUpdate; once blinking has started and it drops below zero, the patron
    /// leaves.
    /// </summary>
    float leaveTimer;
    float leavingAnnouncementDuration;
    /// <summary>
    /// Fraction of the announcement period taken by one blink, 1 / NumBlinksBeforeLeave, so 4
    /// blinks give 0.25.
    /// </summary>
    float oneBlinkDurationParam;
    /// <summary>
    /// Fraction at the start of each blink during which the visual is hidden; the rest of the blink
    /// it is shown.
    /// </summary>
    float blinkHiddenToShownTimeRatio;
    static bool blinkingPatronDone = false;

    /// <summary>
    /// Read by SetDryerOnHead: -1 selects the default haircut, 0 up to inBetweens.Count - 1 selects
    /// the Hair sprite, and inBetweens.Count or more selects the final haircut.
    /// </summary>
    private int _currentHaircutPhaseIndex = -1;
    private PhaseConfigData _currentPhaseConfig;
    private Pair<string, int> _currentElement;
    private Pair<string, int> _previousElement;

    /// <summary>
    /// Multicast per-frame hook that Update invokes; Awake adds Empty so the delegate is never
    /// null, even after every gameplay or end-animation updater has been removed.
    /// </summary>
    delegate void Updater();
    Updater updater;
    LevelData levelData;

    bool startedBlinking = false;

    [HideInInspector]
    public bool isModifiedAngryDelay = false;
    /// <summary>
    /// Counts down only while an angry patron is being fed; crossing from positive to zero or below
    /// fires the anger alert in CheckAngryAlertTimer.
    /// </summary>
    float angryAlertTimer;
    /// <summary>
    /// Keeps angryFX visible for angryFXDuration seconds after an alert; GameplayUpdater counts it
    /// down and hides the effect once it reaches zero.
    /// </summary>
    float angryFXTimer;
    static float angryFXDuration = 2f;
    [HideInInspector]
    public float angryAlertDelay = 0.8f;
    [HideInInspector]
    public float initialAngryAlertDelay = 0.8f;

    /// <summary>
    /// Feeds remaining before blocking starts; DecreaseBlockingCounter counts it down, and
    /// Initialize and CalmDownFromBlocking reload it from config.numMealsTilBlock.
    /// </summary>
    int numFeedsToBlock;
    [HideInInspector] public bool blocking;

    /// <summary>
    /// True from the start of tutorial step STOP_LEAVING_STEP_1 until that step finishes; while
    /// set, GameplayUpdater skips LeavingUpdate, so the leave timer freezes.
    /// </summary>
    bool _stopBlinkingDuringTutorial;
    int _kissingProgressCounter;
    int _totalDifficulty;
    float _respawnTime;
    float _respawnTimeLeft;

    GameObject _defaultHaircut;
    GameObject _finalHaircut;
    GameObject _sleepModeDryer;
    GameObject _patronEmoticonStateHolder;
    PatronEmoticonState _patronEmoticonState;
    /// <summary>
    /// In ANGER_X_CLIENTS mode on a vehicle table, CalmDownFromAnger waits until this is true;
    /// EnableAlarm sets it, and a completed calm-down or Start clears it.
    /// </summary>
    bool angryCooldownAllowed = false;

    [HideInInspector]
    public GameObject CompletedHaircutCoinsEffect;

    /// <summary>
    /// Random pause of 0.01 to 0.2 seconds between being allowed to blink and starting to blink;
    /// these fields are cleared only in Start, so after the first blink cycle the pause has already
    /// elapsed.
    /// </summary>
    float startingRandomDelay = 0;
    float startingRandomDelayTimer = 0;
    bool delayedBlinking = false;

    [Inject]
	public GameplayStarted gameplayStarted { get; set; }

    [Inject]
    public FeedingStarted feedingStarted { get; set; }

    [Inject]
    public FeedingUpdate feedingUpdate { get; set; }

    [Inject]public FeedingEnded feedingEnded {get; set;}    

	[Inject]public IncreaseScore increaseScore {get; set;}

	[Inject]public LevelInitialized levelInitialized { get; set; }

	[Inject]
	public LevelWon levelWon { get; set; }

	[Inject]
	public LevelFailed levelFailed { get; set; }

	[Inject]
	public LevelEndAnimationsStarted levelEndAnimationsStarted { get; set; }

	[Inject]
	public ReviveStart reviveStart { get; set; }

	[Inject]
	public ReviveSuccess reviveSuccess { get; set; }

	[Inject]
	public ReviveFailed reviveFailed { get; set; }

	[Inject]
	public ShowEndScreen showEndScreen { get; set; }

	[Inject]
	public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }

    [Inject]
    public PatronSwitchMood patronSwitchMood { get; set; }

    [Inject]
    public PatronAngered patronAngered { get; set; }

    [Inject]
    public PatronBlockingStarted patronBlockingStarted { get; set; }

    [Inject]
    public PatronBlockingEnded patronBlockingEnded { get; set; }

    [Inject]
    public AlertWatcher alertWatcher { get; set; }

    [Inject]
    public PatronStartedBlinking patronStartedBlinking { get; set; }

    [Inject]
    public PatronLeft patronLeft { get; set; }

    [Inject]
    public PowerUpStarted powerupStarted { get; set; }

    [Inject]
    public PowerUpFinished powerupFinished { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }

    [Inject]
    public IncreaseBonusScore increaseBonusScore {get; set;}

	[Inject]
	public TeleportationSucceeded teleportationSucceeded { get; set; }

	[Inject]
	public TabTale.SoundManager soundManager { get; set; }

	[Inject]
	public AchievementManager achievementManager { get; set; }

	[Inject]
	public TutorialStepStarted tutorialStepStarted { get; set; }

	[Inject]
	public TutorialStepFinished tutorialStepFinished { get; set; }

	[Inject]
	public SpriteStorage SpriteStorage { get; set; }

	[Inject]
	public PhaseConfigModel PhasesConfigModel { get; set; }

	[Inject]
	public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }

	[Inject]
	public StartWithTargetsBreathing StartWithTargetsBreathing { get; set; }

	[Inject]
	public StopWithTargetsBreathing StopWithTargetsBreathing { get; set; }

	[Inject]
	public PhaseCompleted PhaseCompleted { get; set; }

	[Inject]
	public GameStorage GameStorage { get; set; }

	[Inject]
	public IPhaseManager PhaseManager { get; set; }

	/// <summary>
	/// Zeroing feed time makes the next ProcessFeeding start its ratio from 0.
	/// </summary>
	public void PlayerLeaving()
	{
		data.feedTime = 0;
	}

    /// <summary>
    /// Every signal subscribed here is unsubscribed in OnDestroy; both lists must be kept in step
    /// when a handler is added or removed.
    /// </summary>
    protected override void Awake()
    {
	    base.Awake();
        // Ensures Update can call the delegate before any gameplay updater is attached.
        updater += Empty;	

	    gameplayStarted.AddListener(OnGameplayStarted);
	    feedingStarted.AddListener(OnFeedingStarted);
	    feedingEnded.AddListener(OnFeedingEnded);
	    levelInitialized.AddListener(OnLevelInitialized);
	    levelWon.AddListener(OnLevelWon);
	    levelFailed.AddListener(OnLevelFailed);
	    levelEndAnimationsStarted.AddListener(OnLevelEndAnimationsStarted);
	    reviveStart.AddListener(OnReviveStart);
	    reviveSuccess.AddListener(OnReviveSuccess);
	    reviveFailed.AddListener(OnReviveFailed);
	    showEndScreen.AddListener(OnShowEndScreen);
	    endScreenAnimationInFinished.AddListener(OnEndScreenAnimationInFinished);


        powerupFinished.AddListener(OnPowerupFinished);
        powerupStarted.AddListener(OnPowerupStarted);
        tutorialStepStarted.AddListener(OnTutorialStepStarted);
        tutorialStepFinished.AddListener(OnTutorialStepFinished);
        StartWithTargetsBreathing.AddListener(OnStartWithTargetsBreathing);
        StopWithTargetsBreathing.AddListener(OnStopWithTargetsBreathing);

        PhaseManager.PatronAwake(this);
   	}

	/// <summary>
	/// The HUD is parented under a separate scene holder rather than under this patron, so it has
	/// to be destroyed explicitly here or it would outlive the patron.
	/// </summary>
	protected override void OnDestroy()
	{
		gameplayStarted.RemoveListener(OnGameplayStarted);
	    feedingStarted.RemoveListener(OnFeedingStarted);
	    feedingEnded.RemoveListener(OnFeedingEnded);
	    levelInitialized.RemoveListener(OnLevelInitialized);
	    levelWon.RemoveListener(OnLevelWon);
	    levelFailed.RemoveListener(OnLevelFailed);
	    levelEndAnimationsStarted.RemoveListener(OnLevelEndAnimationsStarted);
	    reviveStart.RemoveListener(OnReviveStart);
	    reviveSuccess.RemoveListener(OnReviveSuccess);
	    reviveFailed.RemoveListener(OnReviveFailed);
	    showEndScreen.RemoveListener(OnShowEndScreen);
	    endScreenAnimationInFinished.RemoveListener(OnEndScreenAnimationInFinished);

        powerupFinished.RemoveListener(OnPowerupFinished);
        powerupStarted.RemoveListener(OnPowerupStarted);
        tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
        tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
        StartWithTargetsBreathing.RemoveListener(OnStartWithTargetsBreathing);
        StopWithTargetsBreathing.RemoveListener(OnStopWithTargetsBreathing);

        PhaseManager.PatronOnDestroy();

        Destroy(patronStateHUD);
	}

    /// <summary>
    /// PhaseCompleted is subscribed through the base class listener hooks, separately from the
    /// signals wired in Awake.
    /// </summary>
    protected override void AddListeners()
    {
        base.AddListeners();
        PhaseCompleted.AddListener(OnPhaseCompleted);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        PhaseCompleted.RemoveListener(OnPhaseCompleted);
    }

    /// <summary>
    /// Outside the ANGER tutorial, shows the alarm on vehicle tables and lets the anger calm-down
    /// run; in that tutorial, CheckAngryAlertTimer shows the alarm instead. A second call while the
    /// icon is already active changes nothing.
    /// </summary>
    public void EnableAlarm()
    {
        if (Game.game.level.tutorialType != TutorialLevel.TutorialLevelType.ANGER && table.IsVehicle &&
            !AlarmIcon.gameObject.activeSelf)
        {
            angryCooldownAllowed = true;
            AlarmIcon.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// PhaseCompleted reaches every patron, so the handler acts only for the patron that finished
    /// the phase, and only on a vehicle table.
    /// </summary>
    void OnPhaseCompleted(int graffitiCompletedCount, Patron patron)
    {
        if (patron == this)
            if (table.IsVehicle)
                if (AlarmIcon.gameObject.activeSelf)
                    AlarmIcon.gameObject.SetActive(false);
    }

	/// <summary>
	/// The animator is taken from the first child of visual, so the visual hierarchy must hold the
	/// animated model at index 0.
	/// </summary>
	protected override void Start()
    {
        base.Start();

        animator = visual.GetChild(0).GetComponent<Animator>() as Animator;

        if (config.scorePerMeal > 1 && config.chanceToChangeFullPoints > 0)
        {
            // Int Random.Range excludes its maximum, so percent is 1 to 100; with
            // chanceToChangeFullPoints 30, values 1 to 29 pass, which is 29 of the 100 possible
            // values.
            int percent = UnityEngine.Random.Range(1, 101); //1 - 100
            if (percent < config.chanceToChangeFullPoints)
                fullScoreChangeFactor = config.percentChangePoints / 100f;
        }

        SetupPatronEmoticonState();
        PhaseManager.PatronStart();

        delayedBlinking = false;
        startingRandomDelay = 0;
        startingRandomDelayTimer = 0;
        angryCooldownAllowed = false;
    }

    /// <summary>
    /// Runs on each level initialization: it resets state, mood, blocking and blink flags, reads
    /// the leave and blink parameters, and picks the type-specific helper. Invalid config values
    /// are logged but do not stop setup.
    /// </summary>
    void Initialize()
    {
        SwitchState(State.IDLE);

        data.mood = config.initialMood;
        // The emoticon sprite is refreshed directly here because mood is assigned without
        // SwitchMood, so no mood signal is dispatched.
        SetEmoticonBasedOnMoodAndModifiers();
        
        data.blockingCooldown = config.blockingDuration;

        _respawnTime = config.nextPatronTime;
        _respawnTimeLeft = 0;

        if (config.numMealsCalmToAnnoyed == 0)
        {
            Debug.LogError("INVALID PARAMETER: " + config.id + " mealsToAnnoy is 0");
        }

        startedBlinking = false;
        blocking = false;
        // Both flags are true, so the visual is shown without the disappear particles and the
        // emoticon's active state is left alone.
        SetVisibility(true, true);

        numFeedsToBlock = config.numMealsTilBlock;

        xMark.gameObject.SetActive(false);

        if (config.canLeave)
        {
            // Initialize does not clamp the leave range; it logs when min exceeds max or when
            // either bound is below the announcement duration, and then continues.
            leavingAnnouncementDuration = generalParameterConfig.GetFloat("LeavingAnnouncementDuration", 0);
            
            if (config.leaveTime.min > config.leaveTime.max)
                Debug.LogError("ERROR: Patron " + config.id + " Leave Time min is greater than max!");
            else if (config.leaveTime.min < leavingAnnouncementDuration ||
                config.leaveTime.max < leavingAnnouncementDuration)
                Debug.LogError("ERROR: Patron " + config.id + " Leave Time min or max cannot be less than leavingAnnouncementDuration in General Parameters!");

            // First leave time comes from the shared game start time rather than from the config
            // range; the config range is used only after PreventFromLeaving or a revive.
            leaveTimer = GetRandomStartLeaveTime();

            //assign patron to stop leaving tutorial, if specific gameMode is selected
            //if null, then choose one for next levels
            if (Game.game.patronForStopLeavingTutorialChosen == null)
            {
                for (int i = 0; i < Game.game.level.patrons.Count; i++)
                {
                    if (Game.game.level.patrons[i].patronName == config.id && config.type != PatronConfigData.Type.SLEEPER && config.type != PatronConfigData.Type.WIZARD)
                    {
                        Game.game.patronForStopLeavingTutorialChosen = config;
                    }
                }
            }
            //assign leaving times in stop leaving tutorial to 1s
            if (Game.game.patronForStopLeavingTutorialChosen != null)
            {
                // Before blinking starts, LeavingUpdate raises any value below
                // leavingAnnouncementDuration up to that duration, so this 1 mainly makes the
                // chosen patron ready to blink at once.
                if (Game.game.patronForStopLeavingTutorialChosen == config && Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH && Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.STOP_LEAVING)
                {
                    leaveTimer = 1;
                }
            }

            // With NumBlinksBeforeLeave 4, oneBlinkDurationParam becomes 0.25, so each blink lasts
            // a quarter of the announcement period.
            float NumBlinksBeforeLeaveParam = generalParameterConfig.GetInt("NumBlinksBeforeLeave", 0);
            blinkHiddenToShownTimeRatio = generalParameterConfig.GetFloat("BlinkHiddenToShownTimeRatio", 0);
            oneBlinkDurationParam = 1 / NumBlinksBeforeLeaveParam;
        }

        PhaseManager.Init();
        //specific
        switch (config.type)
        {
            case PatronConfigData.Type.BABY:
                specific = new PatronSpecificBaby(this);
                break;
            case PatronConfigData.Type.WIZARD:
                specific = new PatronSpecificWizard(this);
                break;
            case PatronConfigData.Type.SLEEPER:
                specific = new PatronSpecificSleeper(this);
                break;
            case PatronConfigData.Type.ALIEN:
                specific = new PatronSpecificAlien(this);
                break;
        }
    }

    /// <summary>
    /// Enabling hides every hair variant and shows the dryer, playing the blocking sound only when
    /// a dryer exists. Disabling restores the haircut matching _currentHaircutPhaseIndex: with 3
    /// in-betweens, -1 shows the default, 1 shows Hair and 3 shows the final haircut.
    /// </summary>
    public void SetDryerOnHead(bool enable)
    {
        if (enable)
        {
            if (_defaultHaircut != null)
            {
                _defaultHaircut.SetActive(false);
            }

            if (_finalHaircut != null)
            {
                _finalHaircut.SetActive(false);
            }

            if (Hair != null)
            {
                Hair.gameObject.SetActive(false);
            }

            if (_sleepModeDryer != null)
            {
                _sleepModeDryer.SetActive(true);
                soundManager.PlaySound(CustomSoundMapping.Map.PatronBlocking);
            }
        }
        else
        {
            //bring back phase blink
            if (_defaultHaircut != null)
            {
                _defaultHaircut.SetActive(_currentHaircutPhaseIndex == -1);
            }

            if (_finalHaircut != null)
            {
                // The disable branch reads _currentPhaseConfig.inBetweens, so a phase config must
                // be assigned whenever a final haircut or Hair is present.
                _finalHaircut.SetActive(_currentHaircutPhaseIndex >= _currentPhaseConfig.inBetweens.Count);
            }

            if (Hair != null)
            {
                Hair.gameObject.SetActive(_currentHaircutPhaseIndex > -1 && _currentHaircutPhaseIndex < _currentPhaseConfig.inBetweens.Count);
            }

            if (_sleepModeDryer != null)
            {
                _sleepModeDryer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the HUD for this patron: it instantiates the prefab, parents it under the scene
    /// object named PatronEmoticonStateHolder, places it at the seat, and copies the icon
    /// references off its PatronEmoticonState component.
    /// </summary>
    private void SetupPatronEmoticonState()
    {
        _kissingProgressCounter = 0;
        patronStateHUD = GameObject.Instantiate(GameStorage.Get("Patron_Emoticon_State"));
        _patronEmoticonStateHolder = GameObject.Find("PatronEmoticonStateHolder");
        patronStateHUD.transform.parent = _patronEmoticonStateHolder.transform;
        patronStateHUD.transform.localScale = Vector3.one;
        patronStateHUD.transform.position = seat.transform.position;

        Debug.Log("world: " + Camera.main.WorldToScreenPoint(seat.transform.position));
        Debug.Log("local: " + Camera.main.WorldToScreenPoint(seat.transform.localPosition));

        float zOffset = 2500;

        // Depth is pushed out in bands by the seat visual's world z: below 15 adds 800, strictly
        // between 15 and 50 adds 3200, and anything else, including exactly 15, adds 5600. A seat
        // at z 20 therefore moves the HUD's local z by 3220.
        if (seat.visual.transform.position.z < 15)
        {
            zOffset = 800;
        }
        else if (seat.visual.transform.position.z > 15 && seat.visual.transform.position.z < 50)
        {
            zOffset = 3200;
        }
        else
        {
            zOffset = 5600;
        }

        var localPos = patronStateHUD.transform.localPosition;
        localPos.z = localPos.z + (seat.visual.transform.position.z + zOffset);
        patronStateHUD.transform.localPosition = localPos;

        _patronEmoticonState = patronStateHUD.GetComponent<PatronEmoticonState>();

        if (_patronEmoticonState != null)
        {
            AlarmIcon = _patronEmoticonState.AlarmIcon;
            EmoticonIcon = _patronEmoticonState.EmoticonIcon;
            BlockIcon = _patronEmoticonState.BlockIcon;
            CompletedHaircutCoinsEffect = _patronEmoticonState.CompletedHaircutCoinsEffect;
            // The emoticon starts hidden.
            SetPatronEmoticonVisibility(false);
        }

        // OnFeedingEnded fires the "pulse" trigger on this animator once a feed cycle completes.
        if (EmoticonIcon.GetComponent<Animator>() != null)
        {
            emoticonPulseAnimator = EmoticonIcon.GetComponent<Animator>();
        }
    }

    public void SetPatronEmoticonVisibility(bool enable)
    {
        EmoticonIcon.gameObject.SetActive(enable);
    }

    /// <summary>
    /// With a shared start time of 12, the result lies between 12.01 and 12.05 seconds.
    /// </summary>
    public float GetRandomStartLeaveTime()
    {
        return Game.game.patronDissapearancesStartTime + UnityEngine.Random.Range(0.01f, 0.05f);
    }

    /// <summary>
    /// Float Random.Range includes both bounds; Initialize logs when min exceeds max.
    /// </summary>
    public float GetNextRandomLeaveTime()
    {
        return UnityEngine.Random.Range(config.leaveTime.min, config.leaveTime.max);
    }

    void Empty()
    {

    }
		
    /// <summary>
    /// The updater runs first, followed by the phase manager, on every frame the object is active.
    /// </summary>
    void Update()
    {
        updater();
        PhaseManager.PatronUpdate();
    }

    /// <summary>
    /// Feeding work runs only when the type-specific helper allows it. Otherwise, with no block in
    /// place, calm-downs run only back toward a lower initial mood: an initially annoyed patron
    /// never calms from annoyed, and an initially angry one never calms from anger.
    /// </summary>
    void GameplayUpdater()
    {
        if (isFeeding())
        {
            if (specific == null || specific.CanFeed())
            {
                if (!isBlocking())
                {
                    ProcessFeeding();
                }

                if (isAngry())
                {
                    CheckAngryAlertTimer();
                }
            }
        }
        else
        {
            if (!isBlocking())
            {
                if (isAnnoyed() && config.initialMood == PatronConfigData.Mood.CALM)
                {
                    CalmDownFromAnnoyed();
                }
                else if (isAngry())
                {
                    if (config.initialMood == PatronConfigData.Mood.CALM || config.initialMood == PatronConfigData.Mood.ANNOYED)
                    {
                        CalmDownFromAnger();
                    }
                }
            }
        }

        // While the timer is at zero, angryFX is deactivated again on every frame.
        if (angryFXTimer > 0)
        {
            angryFXTimer -= Time.deltaTime;
        }
        else
        {
            angryFXTimer = 0;
            if (angryFX != null)
            {
                angryFX.gameObject.SetActive(false);
            }
        }

        if (specific != null)
        {
            specific.Update();
        }

        if (config.canLeave)
        {
            if (!_stopBlinkingDuringTutorial)
            {
                LeavingUpdate();
            }
        }
    }

    /// <summary>
    /// The "breathing" trigger fires only while the hero has idled long and the target's current
    /// animator state is tagged "static", so repeated signals do not restart a breathing animation
    /// already playing.
    /// </summary>
    void OnStartWithTargetsBreathing()
    {
        if (Game.game.hero != null)
        {
            if (Game.game.hero.LongTimeInIdle)
            {
                if (targetAnimator != null)
                {
                    if (targetAnimator.GetCurrentAnimatorStateInfo(0).IsTag("static"))
                    {
                        targetAnimator.SetTrigger("breathing");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the target to "static" and resets the hero's long-idle values, so breathing can
    /// start again only after another long idle.
    /// </summary>
    void OnStopWithTargetsBreathing()
    {
        if (Game.game.hero != null)
        {
            if (Game.game.hero.LongTimeInIdle)
            {
                targetAnimator.SetTrigger("static");
                Game.game.hero.RevertLongIdleTimeOnInitialValues();
            }
        }
    }

    void EndAnimationsUpdater()
    {
        TurningUpdate();
    }

    /// <summary>
    /// Edge-triggered on the frame the timer goes from positive to zero or below. With a delay of
    /// 0.8 and frames of 0.3 seconds, it reads 0.5, then 0.2, then -0.1, and fires on the third
    /// frame. It does not fire again until the timer is re-armed by a mood switch to angry, by
    /// ResetAngerAndBlockingTimers, or by a revive.
    /// </summary>
    void CheckAngryAlertTimer()
    {
        float before = angryAlertTimer;

        if (isFeeding())
        {
           angryAlertTimer -= Time.deltaTime;
        }
        else
        {
            angryAlertTimer = angryAlertDelay;
        }

        if (angryAlertTimer <= 0 && before > 0)
        {
            // When the watcher beam last targeted this patron, or the POOKIE power-up is active on
            // the crossing frame, the alert is skipped, and the timer stays negative until it is
            // re-armed.
            if (Game.game.watcherBeam.lastTargetedPatron != this && !Game.game.powerupManager.isPookieActive())
            {
                patronAngered.Dispatch(this);

                if (Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.ANGER && table.IsVehicle && !AlarmIcon.gameObject.activeSelf)
                {
                    DevDebug.LogDralara("+++ AlarmIcon enabled");
                    AlarmIcon.gameObject.SetActive(true);
                }

                if (angryFX != null)
                {
                    angryFX.gameObject.SetActive(true);
                }
                
                soundManager.PlaySound(CustomSoundMapping.Map.PatronAngerStart);

                angryFXTimer = angryFXDuration;
                
                 // ANGER_MANAGEMENT mode still plays the anger effects but does not alert the
                 // watcher.
                 if (Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT)
                {
                    alertWatcher.Dispatch(this);
                }
            }
        }
    }

    /// <summary>
    /// While blocking, the leave timer is frozen. Before blinking, the timer is held at the
    /// announcement duration until the game allows another patron to blink and the random start
    /// pause has elapsed; sleepers and wizards return before that point, so they never blink or
    /// leave.
    /// </summary>
    void LeavingUpdate()
    {
        if (blocking)
            return;

        if (leaveTimer >= 0)
        {
            leaveTimer -= Time.deltaTime;

            if (startedBlinking == false)
            {
                // Holding the timer here means the blink phase always runs over the full
                // announcement duration once it begins.
                if (leaveTimer < leavingAnnouncementDuration)
                {
                    leaveTimer = leavingAnnouncementDuration;
                }

                // In the FIRST_TO_FINISH STOP_LEAVING tutorial, the chosen patron skips the game's
                // blinking limit, and every other patron still needs permission.
                if (Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH && Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.STOP_LEAVING)
                {
                    if (Game.game.patronForStopLeavingTutorialChosen != null && Game.game.patronForStopLeavingTutorialChosen == config)
                    {
                        
                    }
                    else
                    {
                        if (!Game.game.canNextPatronStartBlinking())
                       {
                            return;
                        }
                    }
                }
                else
                {
                    if (!Game.game.canNextPatronStartBlinking())
                    {
                        return;
                    }
                }

                if (!delayedBlinking)
                {
                    startingRandomDelay = UnityEngine.Random.Range(0.01f, 0.2f);
                    delayedBlinking = true;
                }

                startingRandomDelayTimer += Time.deltaTime;

                if (startingRandomDelayTimer < startingRandomDelay)
                {
                    return;
                }

                if (config.type == PatronConfigData.Type.SLEEPER || config.type == PatronConfigData.Type.WIZARD)
                {
                    return;                
                }

                startedBlinking = true;

                patronStartedBlinking.Dispatch(this);
            }

            if (startedBlinking)
            {
                if (leaveTimer <= leavingAnnouncementDuration)
                {
                    // Blink phase from elapsed time, with announcement 4, oneBlink 0.25 and hidden
                    // ratio 0.3: at leaveTimer 2.6, elapsed ratio 0.35 gives 1.4 blinks and a
                    // fraction of 0.4, so the visual is shown; at 2.9, elapsed ratio 0.275 gives
                    // 1.1 blinks and a fraction of 0.1, so it is hidden.
                    float passedTimeRatio = (leavingAnnouncementDuration - leaveTimer) / leavingAnnouncementDuration;
                    float passedBlinks = passedTimeRatio / oneBlinkDurationParam;
                    float currentBlinkProgressRatio = (passedBlinks - Mathf.Floor(passedBlinks));
                    DevDebug.Log("<color=yellow>   shown: " + (currentBlinkProgressRatio > blinkHiddenToShownTimeRatio) + "</color>");

                    if (currentBlinkProgressRatio > blinkHiddenToShownTimeRatio)
                    {
                        visual.localScale = new Vector3(1, 1, 1);
                    }
                    else
                    {
                        // Hiding flattens the Y scale instead of deactivating the visual, so the
                        // animator keeps running; PreventFromLeaving and the level end handlers
                        // set the scale back to 1.
                        visual.localScale = new Vector3(1, 0, 1);
                    }

                    redGlowWhenLeaving.gameObject.SetActive((currentBlinkProgressRatio > blinkHiddenToShownTimeRatio) && Game.game.level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH);
                }
            }
        }
        else if (startedBlinking && gameObject.activeSelf)
        {
            PatronLeave();
        }
    }

    /// <summary>
    /// Unlinks seat and patron on both sides, then deactivates this object, which stops its Update.
    /// The HUD object stays alive but its emoticon is hidden.
    /// </summary>
    void PatronLeave()
    {
        seat.patron = null;
        seat = null;

        RemoveEffects();

        gameObject.SetActive(false);
        SetPatronEmoticonVisibility(false);

        patronLeft.Dispatch(this);
    }

    /// <summary>
    /// With a turnDelay of 0.5, the "stand" trigger fires on the first frame the timer reaches zero
    /// or below, and the timer then returns to -1 so it fires only once.
    /// </summary>
    void TurningUpdate()
    {
        if (turnTimer >= 0)
        {
            turnTimer -= Time.deltaTime;

            if (turnTimer <= 0)
            {
                animator.SetTrigger("stand");
                turnTimer = -1;
            }
        }
    }
		
	/// <summary>
	/// Advances feed time scaled by the hero's speedup factor and reports the ratio, capped at 1.
	/// With mealDuration 2, a factor of 1.5 and a frame of 0.02 seconds, feed time gains 0.03 per
	/// frame. This method does not complete the meal; CompleteFeedingCycle resets feedTime.
	/// </summary>
	void ProcessFeeding()
	{	
        data.feedTime += Time.deltaTime * Game.game.hero.feedingSpeedupFactor();

        float feedTimeRatio = data.feedTime / config.mealDuration;

        if (feedTimeRatio > 1)
        {
            feedTimeRatio = 1;
        }

		if (specific != null)
		{
            specific.FeedingUpdate();
        }

        Game.game.hero.Feeding(feedTimeRatio);
        feedingUpdate.Dispatch(feedTimeRatio, this);
	}

    /// <summary>
    /// Mood is advanced before the score is dispatched. With scorePerMeal 10 and doublePoints,
    /// score becomes 20; a factor of 1 then gives 40, and a factor of -0.5 adds (int)(-10), giving
    /// 10.
    /// </summary>
    public void CompleteFeedingCycle()
    {
        data.feedTime = 0;	
        data.succesiveFeedsCount++;

        ManageMoodsAfterCompletingFeedCycle();

        // Score
        int score = config.scorePerMeal;

        if (config.doublePoints)
        {
            score *= 2;
        }
        
        if (specific == null || (specific != null && specific.allowedChangingFullPoints()))
        {
            score += (int)(score * fullScoreChangeFactor);
        }

		increaseScore.Dispatch(score);
    }

    /// <summary>
    /// Successive feeds move CALM to ANNOYED and ANNOYED to ANGRY, resetting the count and loading
    /// the anger cooldown. While POOKIE is active the mood holds, but the count still rises, and
    /// ANGRY never changes here.
    /// </summary>
    void ManageMoodsAfterCompletingFeedCycle()
    {
        switch (data.mood)
        {
            case PatronConfigData.Mood.CALM:
		        if (Game.game.powerupManager.isPookieActive())
		        {
		        }
		        else
		        {
                    // This uses an at-least comparison. If succesiveFeedsCount ever passes the
                    // threshold, for example while Pookie is active and no reset happens, the mood
                    // change still fires. A threshold of 0 is logged as an error in Initialize.
                    if (data.succesiveFeedsCount >= config.numMealsCalmToAnnoyed)
                    {
                        data.succesiveFeedsCount = 0;

                        data.angerCooldown = config.angerCooldown;
                        SwitchMood(PatronConfigData.Mood.ANNOYED);
                    }
		        }
                break;
            case PatronConfigData.Mood.ANNOYED:
		        if (Game.game.powerupManager.isPookieActive())
		        {
		        }
		        else
		        {
                    if (data.succesiveFeedsCount >= config.numMealsAnnoyedToAngry)
                    {
                        data.succesiveFeedsCount = 0;

                        data.angerCooldown = config.angerCooldown;
                        SwitchMood(PatronConfigData.Mood.ANGRY);
                        // Arming the alert timer gives CheckAngryAlertTimer a positive starting
                        // value, so the first alert fires after angryAlertDelay seconds of feeding
                        // the now-angry patron.
                        angryAlertTimer = this.angryAlertDelay;
                    }
		        }
                break;
            case PatronConfigData.Mood.ANGRY:
                break;
        }
    }


    /// <summary>
    /// With numMealsTilBlock 3, blocking starts on the third call. At zero, further calls do
    /// nothing until the counter is reloaded, and a configured value of 0 or less never triggers
    /// blocking.
    /// </summary>
    public void DecreaseBlockingCounter()
    {
        if (numFeedsToBlock > 0)
        {
            numFeedsToBlock--;      

            if (numFeedsToBlock == 0)
            {
                blocking = true;

                data.blockingCooldown = config.blockingDuration;

                // Hides the visual and the emoticon and plays the disappear particles.
                SetVisibility(false);
                
                soundManager.PlaySound(CustomSoundMapping.Map.PatronBlockDeny);

                patronBlockingStarted.Dispatch(this);

                if (config.type == PatronConfigData.Type.WIZARD)
                {
                    achievementManager.IncreaseProgress("You_shall_not_pass", 1);
                }
            }
        }
    }

    /// <summary>
    /// Reloads the blocking cooldown. The blocking flag is set only when the animator's current
    /// state is not the Blocking state.
    /// </summary>
    public void RestartBlockingCooldown()
	{
        DevDebug.Log("PISS OFF");

        if (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != blockingState)
        {
            blocking = true;
        }

        data.blockingCooldown = config.blockingDuration;
    }

    public void PissOff()
    {
    }

    public void AngerPatron()
    {
    }

    /// <summary>
    /// Vehicle tables never calm down from annoyed, and POOKIE pauses the countdown. The cooldown
    /// was loaded from config.angerCooldown when the mood changed, so for example 5 seconds without
    /// feeding restores the initial mood.
    /// </summary>
    void CalmDownFromAnnoyed()
    {
        if (table.IsVehicle)
        {
            return;
        }

        if (Game.game.powerupManager.isPookieActive())
        {
            return;
        }

        data.angerCooldown -= Time.deltaTime;

        if (data.angerCooldown <= 0)
        {
            DevDebug.LogDralara("ANNOYED CALM DOWN, switching to initial " + config.initialMood);
            data.angerCooldown = 0;
            data.succesiveFeedsCount = 0;
            SwitchMood(config.initialMood);
        }
    }

    /// <summary>
    /// On vehicle tables in ANGER_X_CLIENTS mode, the countdown does not start until EnableAlarm
    /// has allowed it. Anywhere else, it runs while the patron is not being fed and POOKIE is
    /// inactive.
    /// </summary>
    void CalmDownFromAnger()
    {
        if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS && table.IsVehicle)
        {
            if (!angryCooldownAllowed)
            {
                return;
            }
        }

        if (Game.game.powerupManager.isPookieActive())
        {
            return;
        }

        data.angerCooldown -= Time.deltaTime;

        if (data.angerCooldown <= 0)
        {
            DevDebug.LogDralara("ANGER CALM DOWN, switching to initial " + config.initialMood);
            data.angerCooldown = 0f;
            data.succesiveFeedsCount = 0;

            if (angryFX != null)
            {
                angryFX.gameObject.SetActive(false);
            }

            angryCooldownAllowed = false;

            SwitchMood(config.initialMood);
        }
    }

    /// <summary>
    /// Once the blocking cooldown expires, it clears all counters, reloads the feeds-until-block
    /// count, restores the initial mood and visibility, and signals the end of blocking.
    /// </summary>
    void CalmDownFromBlocking()
    {
        data.blockingCooldown -= Time.deltaTime;

        if (data.blockingCooldown <= 0)
        {
            data.blockingCooldown = 0;
            data.angerCooldown = 0;
            data.succesiveFeedsCount = 0;
            numFeedsToBlock = config.numMealsTilBlock;
            blocking = false;

            SwitchMood(config.initialMood);

            if (!isFeeding())
            {
               	// Mood has already been switched to the initial mood here, so the emoticon stays
               	// visible only in ANGER_MANAGEMENT when initialMood is ANGRY.
               	if (!(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT && data.mood == PatronConfigData.Mood.ANGRY))
                {
                	SetPatronEmoticonVisibility(false);
                }               
            }

            SetVisibility(true);

            patronBlockingEnded.Dispatch(this);
        }
    }

    /// <summary>
    /// Dispatches the mood signal even when the new mood equals the old one. The alarm icon is
    /// hidden only when the mood leaves ANGRY.
    /// </summary>
    public void SwitchMood(PatronConfigData.Mood newMood)
    {
		PatronConfigData.Mood oldMood = data.mood;

 		data.mood = newMood;

 		if (oldMood == PatronConfigData.Mood.ANGRY && newMood != PatronConfigData.Mood.ANGRY)
            {
                AlarmIcon.gameObject.SetActive(false);
            }
        
        SetEmoticonBasedOnMoodAndModifiers();

		patronSwitchMood.Dispatch(newMood, this);
    }

    /// <summary>
    /// While POOKIE is active, the pink emoticon overrides every mood colour; OnPowerupFinished
    /// calls this again to restore the mood colour.
    /// </summary>
    public void SetEmoticonBasedOnMoodAndModifiers()
    {
        if (Game.game.powerupManager.isPookieActive())
        {
            EmoticonIcon.sprite = Game.game.feedBar.emoticonPink;
        }
        else
        {
            switch (data.mood)
            {
                case PatronConfigData.Mood.CALM:
                    EmoticonIcon.sprite = Game.game.feedBar.emoticonGreen;
                    break;
                case PatronConfigData.Mood.ANNOYED:
                    EmoticonIcon.sprite = Game.game.feedBar.emoticonOrange;
                    break;
                case PatronConfigData.Mood.ANGRY:
                    EmoticonIcon.sprite = Game.game.feedBar.emoticonRed;
                    break;
            }
        }
    }

    /// <summary>
    /// Passing ignoreDissapearEffect as true skips both the particles and the emoticon toggle.
    /// Otherwise the particles play whether the visual is being shown or hidden.
    /// </summary>
    public void SetVisibility(bool enable, bool ignoreDissapearEffect = false)
    {
        if (visual != null)
        {
            
            visual.gameObject.SetActive(enable);
            if (dissapearFX != null && ignoreDissapearEffect == false)
            {
                dissapearFX.gameObject.SetActive(true);
                dissapearFX.GetComponent<ParticleSystem>().Play();
            }
        }

        if (EmoticonIcon != null && ignoreDissapearEffect == false)
        {
            EmoticonIcon.gameObject.SetActive(enable);
        }
    }

    void SwitchState(State newState)
    {
        state = newState;
    }

    public bool isBlocking()
    {
        return blocking;
    }

    public bool isFeeding()
	{
		return state == State.FEEDING;
	}

	public bool isAnnoyed()
	{
		return data.mood == PatronConfigData.Mood.ANNOYED;
	}

	public bool isAngry()
	{		
		return data.mood == PatronConfigData.Mood.ANGRY;
	}

    /// <summary>
    /// Blend is 1 when the hero stands at or to the right of the patron's x and -1 when to the
    /// left. Nothing happens when the hand is already raised or the animator object is inactive.
    /// </summary>
    public void RaiseHand()
    {
        if (!isHandRaised())
        {
            //HERO IS TO THE RIGHT - 1
            //HERO IS TO THE LEFT - -1
            float blendValue;
            Vector3 heroPosition = Game.game.hero.transform.position;
            if (heroPosition.x >= this.transform.position.x)
            {
                blendValue = 1;
            }
            else
            {
                blendValue = -1;
            }

            if (animator.gameObject.activeSelf)
            {
                animator.SetFloat("Blend", blendValue);
                animator.SetTrigger("block");
            }
        }
    }

    public void LowerHand()
    {
        if (!isHandLowered())
        {
            animator.SetTrigger("unblock");
        }
    }

    /// <summary>
    /// An inactive animator object counts as not raised, so RaiseHand will try again once it is
    /// active.
    /// </summary>
    public bool isHandRaised()
    {
        if (animator.gameObject.activeSelf)
        {
            return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == blockingState;
        }

        return false;
    }

    public bool isHandLowered()
    {
        return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == sittingState;
    }

    public bool isLeaving()
    {
        return startedBlinking;
    }

    void RemoveEffects()
    {
        if (redGlowWhenLeaving != null)
        {
            redGlowWhenLeaving.gameObject.SetActive(false);
        }

        if (angryFX != null)
        {
            angryFX.gameObject.SetActive(false);
        }
    }

    void RemoveMarks()
    {
        xMark.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called at the start of every feeding, so feeding always resets the leave timer. A bonus, a
    /// sound and a decrement of the game's blinking count happen only when blinking had already
    /// started. The new timer is drawn from the config range, for example 8 to 12 seconds.
    /// </summary>
    public void PreventFromLeaving()
    {
        if (startedBlinking)
        {
           	increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByPreventedLeaving", 0));
            soundManager.PlaySound(CustomSoundMapping.Map.PatronLeaveStopped);
            Game.game.decreaseBlinkingPatrons();
            redGlowWhenLeaving.gameObject.SetActive(false);
        }

        leaveTimer = GetNextRandomLeaveTime();

        if (Game.game.patronForStopLeavingTutorialChosen != null)
        {
            // Clearing the shared choice lets the next Initialize choose a tutorial patron again.
            Game.game.patronForStopLeavingTutorialChosen = null;
        }

        this.startedBlinking = false;
        this.visual.localScale = new Vector3(1, 1, 1);
    }

    void OnLevelInitialized(LevelData levelData)
    {
        data.feedTime = 0;
        this.levelData = levelData;
        Initialize();
    }

    /// <summary>
    /// Removing before adding keeps repeated signals from attaching GameplayUpdater twice; removing
    /// a method that is not attached does nothing.
    /// </summary>
    void OnGameplayStarted()
    {
        updater -= GameplayUpdater;
        updater += GameplayUpdater;

        if (specific != null)
        {
            specific.OnGameplayStarted();
        }
    }

    void OnFeedingStarted(Patron patron)
    {
        if (patron == this)
        {
            PreventFromLeaving();
            data.feedTime = 0;
            SwitchState(State.FEEDING);

            // The exact comparisons match only percentChangePoints of 100 or -50.
            if (specific == null || (specific != null && specific.allowedChangingFullPoints()))
            {
                if (fullScoreChangeFactor == 1f)
                {
                    doublePointsRandomlyFactor = true;
                }
                else if (fullScoreChangeFactor == -0.5f)
                {
                    halfPointsRandomlyFactor = true;
                }
            }

            if (Game.game.hero != null)
            {
                if (Game.game.hero.LongTimeInIdle)
                {
                    StopWithTargetsBreathing.Dispatch();
                }
            }

            // The alarm icon shifts left while feeding and returns to centre in OnFeedingEnded.
            AlarmControllers alarmController = AlarmIcon.GetComponent<AlarmControllers>();
            if (alarmController != null)
            {
                alarmController.MoveLeft();

            }
        }
    }

    public void ManageFaceExpression()
    {
        if (faceController == null)
        {
            return;
        }

        if (data.mood != PatronConfigData.Mood.ANGRY)
        {
            faceController.Happy();
        }
        else
        {
            faceController.Angry();
        }
    }

    /// <summary>
    /// A completed cycle pulses the emoticon and updates the face. An interrupted one re-arms the
    /// anger timers, so stopping early does not speed up calming.
    /// </summary>
    void OnFeedingEnded(Patron patron, bool feedCycleFinished)
    {
        if (patron != this)
            return;

        if (feedCycleFinished)
        {
            if (emoticonPulseAnimator != null)
        {
            emoticonPulseAnimator.SetTrigger("pulse");
        }

            ManageFaceExpression();
        }
        else
        {
            ResetAngerAndBlockingTimers();
        }

        SwitchState(State.IDLE);

        if (specific != null)
        {
            specific.EndFeeding(feedCycleFinished);
        }

        AlarmControllers alarmController = AlarmIcon.GetComponent<AlarmControllers>();
        if (alarmController != null)
        {
            alarmController.Center();
        }
    }

    /// <summary>
    /// Only annoyed or angry patrons are affected; with angerCooldown 5, an interrupted feed
    /// restarts the full 5-second calm-down.
    /// </summary>
    void ResetAngerAndBlockingTimers()
    {
        if (data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED)
        {
            data.angerCooldown = config.angerCooldown;
            angryAlertTimer = this.angryAlertDelay;
        }
    }

    /// <summary>
    /// POOKIE start removes the red glow and the angry effect; POOKIE end restores the mood
    /// emoticon and the feed bar colour.
    /// </summary>
    void OnPowerupStarted(Powerup powerup)
    {
        if (powerup.powerType == PowerupConfigData.Type.POOKIE)
        {
            RemoveEffects();
        }
    }

    void OnPowerupFinished(Powerup powerup)
    {
        if (powerup.powerType == PowerupConfigData.Type.POOKIE)
        {
            SetEmoticonBasedOnMoodAndModifiers();
            Game.game.feedBar.SetColorBasedOnMoodAndModifiers(data.mood);
        }
    }

    /// <summary>
    /// Restores the full scale and removes the red glow in case the level ends mid-blink, then
    /// swaps the gameplay updater for the end-animation updater, removing first so it is attached
    /// once.
    /// </summary>
    void OnLevelWon(bool massive)
    {
        turnTimer = turnDelay;
        SetPatronEmoticonVisibility(false);
        visual.localScale = new Vector3(1, 1, 1);
        redGlowWhenLeaving.gameObject.SetActive(false);

        updater -= GameplayUpdater;
        updater -= EndAnimationsUpdater;
        updater += EndAnimationsUpdater;

        if (specific != null)
        {
            specific.OnLevelEnded();
        }

        RemoveEffects();
    }

    /// <summary>
    /// Unlike a win, this does not load turnTimer, so TurningUpdate idles unless a turn was already
    /// pending.
    /// </summary>
    void OnLevelFailed(Game.LevelEndCause reasonForLevelEnd)
    {
        updater -= GameplayUpdater;
        updater -= EndAnimationsUpdater;
        updater += EndAnimationsUpdater;

        visual.localScale = new Vector3(1, 1, 1);
        redGlowWhenLeaving.gameObject.SetActive(false);

        if (specific != null)
        {
            specific.OnLevelEnded();
        }
    }

    void OnLevelEndAnimationsStarted()
    {
        // In ANGER_MANAGEMENT an angry patron's emoticon stays visible through the end animations;
        // OnEndScreenAnimationInFinished hides it afterwards.
        if (!(Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT && data.mood == PatronConfigData.Mood.ANGRY))
        {
            SetPatronEmoticonVisibility(false);
        }
    }

    void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
    }

    void OnEndScreenAnimationInFinished()
    {
        if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            SetPatronEmoticonVisibility(false);
        }
    }


    void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
    {
    }

    /// <summary>
    /// Cancels any feeding, re-arms the alert timer, and in ANGER_MANAGEMENT resets mood and
    /// counters directly without SwitchMood. It then draws a new leave time, resets the animator
    /// except for sleepers and babies, and reattaches GameplayUpdater.
    /// </summary>
    void OnReviveSuccess(int additionalTimeRevive)
    {
        if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
 	     {
                SetPatronEmoticonVisibility(false);
 	     }

		if (isFeeding())
        {
            SwitchState(State.IDLE);
            data.feedTime = 0;
        }

        if (data.mood == PatronConfigData.Mood.ANGRY || data.mood == PatronConfigData.Mood.ANNOYED)
        {
            this.angryAlertTimer = this.angryAlertDelay;
        }

        if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            if (data.mood == PatronConfigData.Mood.ANGRY)
            {
                SwitchState(State.IDLE);
            }

            // Assigning mood directly sends no mood signal and leaves the emoticon sprite
            // unchanged.
            this.data.mood = this.config.initialMood;
            this.data.angerCooldown = 0;
            this.data.succesiveFeedsCount = 0;
            data.blockingCooldown = 0;

            if (!this.blocking)
            {
            this.SetPatronEmoticonVisibility(false);
        }

            this.RemoveMarks();

			if (angryFX != null)
            {
				this.angryFX.gameObject.SetActive(false);
            }
	 	}

        if (blocking)
        {
            SetVisibility(false, true);
            SetPatronEmoticonVisibility(true);
        }

        leaveTimer = GetNextRandomLeaveTime();
        startedBlinking = false;

        if (config.type != PatronConfigData.Type.SLEEPER && config.type != PatronConfigData.Type.BABY)
        {
            // Sleeper and baby patrons are excluded from the "reset" trigger.
            animator.SetTrigger("reset");
        }

    	updater -= EndAnimationsUpdater;
    	updater -= GameplayUpdater;
    	updater += GameplayUpdater;

        if (specific != null)
        {
            specific.OnReviveSuccess();
        }

        // Replaces every earlier blocking decision in this method: only patrons whose transform is
        // in the game's completed-graffiti list stay blocking.
        blocking = Game.game.allPatronsWithCompletedGraffiti.Contains(gameObject.transform);

        this._currentElement = null;

        SetPatronEmoticonVisibility(false);
        target.enabled = true;
    }

    void OnTutorialStepStarted(TutorialLevel.TutorialStep step)
    {
        switch (step)
        {
		    case TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1:
		        // Freezes the leave timer while this tutorial step is shown;
		        // OnTutorialStepFinished clears the flag.
		        _stopBlinkingDuringTutorial = true;
		        break;
        }
    }

    void OnTutorialStepFinished(TutorialLevel.TutorialStep step)
    {
        switch (step)
        {
        case TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1:
            this._stopBlinkingDuringTutorial = false;
            break;
        }
    }

    /// <summary>
    /// Clears the red glow, the angry effect and the X mark, and in ANGER_MANAGEMENT also hides the
    /// emoticon.
    /// </summary>
    void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
    {
        if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
        {
            SetPatronEmoticonVisibility(false);
       	}

		RemoveEffects();
		RemoveMarks();
    }

    /// <summary>
    /// Plays the given sound list on the main layer, looping when isLoop is true.
    /// </summary>
    public void PlaySpecificPatronSound(List<string> soundList, bool isLoop)
    {
        soundManager.PlaySound(soundList, TabTale.SoundLayer.Main, isLoop);
    }

    public void StopSpecificPatronSound(List<string> soundList)
    {
        soundManager.PlaySound(soundList, TabTale.SoundLayer.Main);
        soundManager.StopSound(soundList, TabTale.SoundLayer.Main);
    }

    public void ReportAchievementsData()
    {
        achievementManager.IncreaseProgress("Hacker", 1);
    }
}
