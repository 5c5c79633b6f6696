/*
 * Runs the tutorial inside a level. It takes the ordered step list and the tutorial type from the
 * level config. Each sequenced step starts when the matching gameplay signal arrives (feeding,
 * watcher beams, powerups, patrons blinking, blocking or leaving). A step ends on a player action,
 * an overlay click or a timed auto-dismiss. StartNextStep and StartUnsequencedStep set per-step
 * flags and build a coroutine that waits, shows the balloon, places the hand or arrow pointer and
 * dispatches tutorialStepStarted. The handlers for tutorialStepStarted and tutorialStepFinished
 * then fade the dark overlay in or out and pause or unpause the game. Per-frame work runs through
 * the updater delegate chain that Update invokes, and progress is kept in currentStep,
 * currentStepIndex and the finished lists, which CurrentStepFinished advances.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake, Start and OnDestroy each call their GameView base version before doing their own signal
/// wiring.
/// </summary>
public class TutorialLevel : TabTale.GameView {
    /// <summary>
    /// Per-frame callback chain run by Update. It holds Empty from Awake on, plus whichever of
    /// FadeInOverlay, FadeOutOverlay and WaitToPatronReallyStartBlinking are active; each of these
    /// removes itself when its work is done.
    /// </summary>
    private TutorialLevel.Updater updater;
    /// <summary>
    /// During ANGER_STEP_1 its sibling index is raised by 4, and it is put back to
    /// _initialPatronEmotHolderIndex when that step finishes.
    /// </summary>
    public GameObject PatronEmoticonStateHolder;
    /// <summary>
    /// Filled from TutorialLevelStorage before each step's coroutine starts. A step whose stored
    /// text is empty is not shown.
    /// </summary>
    public Text baloonText;
    /// <summary>
    /// CurrentStepFinished hides this balloon and thirdBaloon together, but only when this one is
    /// active.
    /// </summary>
    public Transform secondBaloon;
    public Transform thirdBaloon;
    /// <summary>
    /// Pointer used for world targets such as patrons and powerups. It starts pulsing one second
    /// after the step appears, and CurrentStepFinished stops the pulse.
    /// </summary>
    public Transform tutorialHand;
    /// <summary>
    /// Pointer used mostly with locators from tutorialPointersPosHolders. Each step that uses it
    /// sets its z rotation first, because the last rotation stays in place otherwise.
    /// </summary>
    public Transform tutorialArrow;
    public RectTransform timerRectTransform;
    public RectTransform hungerBarRectTransform;
    public RectTransform summonTomButtonRectTransform;
    public RectTransform levelObjectives;
    public Transform headAndBaloon;
    /// <summary>
    /// Receives the popup in and out triggers. ResetAllAnimationTriggers clears any pending ones.
    /// </summary>
    public Animator TutorialGameAnimator;
    public Animator TutorialTomAnimator;
    /// <summary>
    /// Its alpha is driven only by FadeInOverlay and FadeOutOverlay. The Button on the same object
    /// becomes interactable only after the fade-in reaches its cap, and FadeOutOverlay disables it
    /// again.
    /// </summary>
    public Image overlayMask;
    public TutorialBaloon tutorialBaloon;
    public GameObject tomHead;
    /// <summary>
    /// Start hides tailStreight. SUMMON_TOM_STEP_2 then hides tomHead and tailCurved and shows
    /// tailStreight, and this class does not swap them back.
    /// </summary>
    public GameObject tailCurved;
    public GameObject tailStreight;

    /// <summary>
    /// Alpha changes by fadeStepOvelayAlpha per unscaled second and stops at fadeLimitOverlayAlpha.
    /// From 0, it takes 0.4 / 0.5 = 0.8 s to reach the cap, and the same to fade out, even while
    /// the game is paused.
    /// </summary>
    private float currentOverlayAlpha;
    private float fadeStepOvelayAlpha = 0.5f;
    private float fadeLimitOverlayAlpha = 0.4f;
    /// <summary>
    /// Seconds to wait after the fade-in reaches its cap before the overlay button becomes
    /// interactable. Zero or less, including the -1 default, means at once. CurrentStepFinished
    /// resets it to -1, so TIMER_STEP_1 (1 s), BEAM_2 and BEAM_3 (0.5 s) each set their own.
    /// </summary>
    private float delayForEnablingClickOnOverlay = -1;

    /// <summary>
    /// Set from the level config. Most signal handlers check it first, so only the handlers for
    /// this type move the tutorial on.
    /// </summary>
    private TutorialLevelType currentLevelType = TutorialLevelType.NONE;

    /// <summary>
    /// NONE means no step is on screen. StartNextStep and StartUnsequencedStep both refuse to start
    /// anything while it holds any other value.
    /// </summary>
    private TutorialStep currentStep = TutorialStep.NONE;
    /// <summary>
    /// Index in steps of the next sequenced step. OnGameplayStarted resets it to 0, and
    /// CurrentStepFinished raises it by one for each step not started as unsequenced.
    /// </summary>
    private int currentStepIndex = 0;
    /// <summary>
    /// Steps listed here finish without the popup-out animator trigger.
    /// </summary>
    private List<TutorialStep> softSteps = new List<TutorialStep>();
    /// <summary>
    /// Ordered sequenced steps for this level, copied from the level config.
    /// </summary>
    private List<TutorialStep> steps = new List<TutorialStep>();
    /// <summary>
    /// Every step started through StartUnsequencedStep. CurrentStepFinished uses membership here to
    /// decide whether to advance currentStepIndex.
    /// </summary>
    private List<TutorialStep> unsequencedSteps = new List<TutorialStep>();
    /// <summary>
    /// Reminder steps. They are kept out of finishedUnsequencedSteps, so they can be shown again.
    /// </summary>
    private List<TutorialStep> reminders = new List<TutorialStep>();
    /// <summary>
    /// Sequenced steps already finished. Most handlers check this so they start or finish a step
    /// only once.
    /// </summary>
    private List<TutorialStep> finishedSteps = new List<TutorialStep>();
    /// <summary>
    /// Unsequenced non-reminder steps already shown. OnPatronStartedBlinking and
    /// OnPatronBlockingStarted use it to show their extra hint only once.
    /// </summary>
    private List<TutorialStep> finishedUnsequencedSteps = new List<TutorialStep>();
    /// <summary>
    /// Steps that moved featuredElement on z. When one of them finishes, CurrentStepFinished
    /// restores the element to memorizedZ.
    /// </summary>
    private List<TutorialStep> stepsForReturnFeaturedElemntInNormal = new List<TutorialStep>();

    /// <summary>
    /// Read by the step-started and step-finished handlers to decide whether to fade the overlay.
    /// Only FadeOutOverlay clears it, once alpha reaches zero.
    /// </summary>
    private bool enableOverlayMask = false;
    /// <summary>
    /// When true, the game is paused once the fade-in reaches its cap. FadeOutOverlay unpauses the
    /// game and clears this flag.
    /// </summary>
    private bool pauseGameInThisStep = false;
    /// <summary>
    /// When true, the overlay button is made interactable once the fade-in completes.
    /// FadeOutOverlay clears it.
    /// </summary>
    private bool enableClickOnOverlay = false;
    /// <summary>
    /// Lets OnClickHandlerOverlay finish the current step. It is cleared after the first click that
    /// does so.
    /// </summary>
    private bool finishStepOnClickOnOverlay = false;
    /// <summary>
    /// When true, CurrentStepFinished queues the next sequenced step after 0.5 s, and
    /// OnTutorialStepFinished skips the overlay fade-out so the overlay stays up between the two
    /// steps.
    /// </summary>
    private bool relatedWithNextStep = false;
    /// <summary>
    /// Set once currentStepIndex passes the end of steps. It blocks StartNextStep until
    /// OnGameplayStarted clears it.
    /// </summary>
    private bool allStepsInLevelFinished = false;

    /// <summary>
    /// The coroutine built for the step being shown. CurrentStepFinished stops it, which cancels a
    /// pending delay or pointer pulse.
    /// </summary>
    private IEnumerator currentStepCoroutine;

    /// <summary>
    /// Pointer offsets computed from UI element sizes in TIMER_STEP_1 and HUNGER_STEP_1.
    /// </summary>
    private float offsetX;
    private float offsetY;

    /// <summary>
    /// Target for MAIN_STEP_1, ANGER_STEP_1 and NO_FOOD_STEP_1. It is set by the step itself or by
    /// the signal handler that starts the step.
    /// </summary>
    private Transform patronPos;

    /// <summary>
    /// Holders for the head-and-balloon position, matched by GameObject name in
    /// SetHeadAndBaloonPosOnHolder.
    /// </summary>
    public List<Transform> tutorialPostionLocators = new List<Transform>();
    /// <summary>
    /// Pointer target holders, matched by GameObject name in FindTutorialPointerLocator.
    /// </summary>
    public List<RectTransform> tutorialPointersPosHolders = new List<RectTransform>();

    private TutorialMessageController _tutorialController;
    private int _initialPatronEmotHolderIndex;
    /// <summary>
    /// Only one moved element and its original z are held at a time, so each step that moves an
    /// element overwrites the previous pair.
    /// </summary>
    private float memorizedZ;
    private Transform featuredElement;
    /// <summary>
    /// Found by name in OnGameplayStarted, only for BEAM and ANGER levels. BEAM_1, BEAM_2 and
    /// ANGER_STEP_3 move them on z.
    /// </summary>
    private Transform warningMarkTransform;
    private Transform beamTransform;
    /// <summary>
    /// Powerup transform saved by the spawn handlers. The powerup steps point at it, and
    /// POWERUP_ODIE_STEP_1 also moves it on z.
    /// </summary>
    private Transform spawnedTutorialPowerup;
    /// <summary>
    /// Patron saved by the blinking and leaving handlers. STOP_LEAVING_STEP_1 points the hand at
    /// it, and OnFeedingStarted compares against it.
    /// </summary>
    private Patron leavingPatron;
    private bool powerupBlinkStarted;
    /// <summary>
    /// Created in Start and reused by SecondBaloonGoingToAnimOut, which clears its properties
    /// before each tween.
    /// </summary>
    private GoTweenConfig _tweenConfig;
    /// <summary>
    /// Makes the level 3 "clicked on target" analytics event fire once per instance.
    /// </summary>
    private bool isReportedLevel3ClickedOnTarget;
    private Seat _safeZone;
    /// <summary>
    /// Start time shared by every unscaled wait loop in this class. Each loop compares
    /// Time.unscaledTime with this field on every frame.
    /// </summary>
    private float start;
    /// <summary>
    /// Scratch vectors reused when moving elements and pointers.
    /// </summary>
    private Vector3 tmpPos;
    private Vector3 newPos;

    /// <summary>
    /// Injected signals and services. Start attaches the handlers below (setupTutorialInLevel is
    /// attached in Awake), and OnDestroy removes them.
    /// </summary>
    [Inject]public MapStateModel MapStateModel { get; set; }
    [Inject]public FeedingStarted feedingStarted { get; set; }
    [Inject]public FeedingEnded feedingEnded { get; set; }
    [Inject]public SetupTutorialInLevel setupTutorialInLevel { get; set; }
    [Inject]public AlertWatcher alertWatcher { get; set; }
    [Inject]public GameplayStarted gameplayStarted { get; set; }
    [Inject]public TutorialStepStarted tutorialStepStarted { get; set; }
    [Inject]public TutorialStepFinished tutorialStepFinished { get; set; }
    [Inject]public SuppressedWatcherAlert suppressedWatcherAlert { get; set; }
    [Inject]public TomRunStarted tomRunStarted { get; set; }
    [Inject]public TomDanceEnded tomDanceEnded { get; set; }
    [Inject]public TutorialIntroducingPowerupSpawned tutorialIntroducingPowerupSpawned { get; set; }
    [Inject]public PowerUpStarted powerUpStarted { get; set; }
    [Inject]public LevelTogglePause levelTogglePause { get; set; }
    [Inject]public PatronStartedBlinking patronStartedBlinking { get; set; }
    [Inject]public PatronLeft patronLeft { get; set; }
    [Inject]public ShowEndScreen showEndScreen { get; set; }
    [Inject]public DeltaDNAEventsService analytics { get; set; }
    [Inject]public LevelWon levelWon { get; set; }
    [Inject]public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam { get; set; }
    [Inject]public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam { get; set; }
    [Inject]public WatcherWarningShown watcherWarningShown { get; set; }
    [Inject]public Caught caught { get; set; }
    [Inject]public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned { get; set; }
    [Inject]public PowerUpBlink powerUpBlink { get; set; }
    [Inject]public HeroSavedFromBeam heroSavedFromBeam { get; set; }
    [Inject]public LevelTimeDroppedBelowTutorialLimit levelTimeDroppedBelowTutorialLimit { get; set; }
    [Inject]public LevelFailed levelFailed { get; set; }
    [Inject]public PatronBlockingStarted patronBlockingStarted { get; set; }
    [Inject]public TutorialLevelAnimInFinised tutorialLevelAnimInFinised { get; set; }
    [Inject]public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }
    [Inject]public TutorialLevelStorage TutorialLevelStorage { get; set; }
    [Inject]public ForceHeroToSafeZone ForceHeroToSafeZone { get; set; }

    /// <summary>
    /// Empty is added first, so updater is never null when Update invokes it. The setup listener is
    /// attached in Awake rather than Start, so it is already listening before any object's Start
    /// runs.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        updater += new TutorialLevel.Updater(this.Empty);
        this.setupTutorialInLevel.AddListener(new System.Action<LevelConfigData>(this.OnSetupTutorialInLevel));
    }

    /// <summary>
    /// Attaches every gameplay signal handler, then resets the per-instance flags.
    /// </summary>
    protected override void Start() {
        base.Start();
        this._tweenConfig = new GoTweenConfig();
        this.feedingStarted.AddListener(new System.Action<Patron>(this.OnFeedingStarted));
        this.feedingEnded.AddListener(new System.Action<Patron, bool>(this.OnFeedingEnded));
        this.alertWatcher.AddListener(new System.Action<Patron>(this.OnAlertWatcher));
        this.gameplayStarted.AddListener(new System.Action(this.OnGameplayStarted));
        this.tomRunStarted.AddListener(new System.Action(this.OnTomRunStarted));
        this.tomDanceEnded.AddListener(new System.Action(this.OnTomDanceEnded));
        this.tutorialIntroducingPowerupSpawned.AddListener(new System.Action<Powerup>(this.OnTutorialIntroducingPowerupSpawned));
        this.powerUpStarted.AddListener(new System.Action<Powerup>(this.OnPowerUpStarted));
        this.tutorialStepStarted.AddListener(new System.Action<TutorialLevel.TutorialStep>(this.OnTutorialStepStarted));
        this.tutorialStepFinished.AddListener(new System.Action<TutorialLevel.TutorialStep>(this.OnTutorialStepFinished));
        this.patronStartedBlinking.AddListener(new System.Action<Patron>(this.OnPatronStartedBlinking));
        this.patronLeft.AddListener(new System.Action<Patron>(this.OnPatronLeft));
        this.showEndScreen.AddListener(new System.Action<Game.LevelEndCause>(this.OnShowEndScreen));
        this.levelWon.AddListener(new System.Action<bool>(this.OnLevelWon));
        this.watcherSpreadingNormalBeam.AddListener(new System.Action(this.OnWatcherSpreadingNormalBeam));
        this.watcherSpreadingAlertBeam.AddListener(new System.Action(this.OnWatcherSpreadingAlertBeam));
        this.watcherWarningShown.AddListener(new System.Action(this.OnWatcherWarningShown));
        this.caught.AddListener(new System.Action(this.OnCaught));
        this.powerUpBlink.AddListener(new System.Action<Powerup>(this.OnPowerUpBlink));
        this.heroSavedFromBeam.AddListener(new System.Action(this.OnHeroSavedFromBeam));
        this.levelTimeDroppedBelowTutorialLimit.AddListener(new System.Action(this.OnLevelTimeDroppedBelowTutorialLimit));
        this.levelFailed.AddListener(new System.Action<Game.LevelEndCause>(this.OnLevelFailed));
        this.patronBlockingStarted.AddListener(new System.Action<Patron>(this.OnPatronBlockingStarted));
        this.tutorialOdiePowerupSpawned.AddListener(new System.Action<Powerup>(this.OnTutorialOdiePowerupSpawned));
        this.tutorialLevelAnimInFinised.AddListener(new System.Action(this.OnTutorialLevelAnimInFinised));
        this.tutorialLevelAnimOutFinised.AddListener(new System.Action(this.OnTutorialLevelAnimOutFinised));

        this.isReportedLevel3ClickedOnTarget = false;
        this.powerupBlinkStarted = false;
        this.tailStreight.SetActive(false);
    }

    /// <summary>
    /// Each removal builds a new delegate for the same method and target. C# delegates with the
    /// same target and method compare equal, so this matches the delegate added in Start or Awake.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        this.feedingStarted.RemoveListener(new System.Action<Patron>(this.OnFeedingStarted));
        this.feedingEnded.RemoveListener(new System.Action<Patron, bool>(this.OnFeedingEnded));
        this.setupTutorialInLevel.RemoveListener(new System.Action<LevelConfigData>(this.OnSetupTutorialInLevel));
        this.alertWatcher.RemoveListener(new System.Action<Patron>(this.OnAlertWatcher));
        this.gameplayStarted.RemoveListener(new System.Action(this.OnGameplayStarted));
        this.tomRunStarted.RemoveListener(new System.Action(this.OnTomRunStarted));
        this.tomDanceEnded.RemoveListener(new System.Action(this.OnTomDanceEnded));
        this.tutorialIntroducingPowerupSpawned.RemoveListener(new System.Action<Powerup>(this.OnTutorialIntroducingPowerupSpawned));
        this.powerUpStarted.RemoveListener(new System.Action<Powerup>(this.OnPowerUpStarted));
        this.tutorialStepStarted.RemoveListener(new System.Action<TutorialLevel.TutorialStep>(this.OnTutorialStepStarted));
        this.tutorialStepFinished.RemoveListener(new System.Action<TutorialLevel.TutorialStep>(this.OnTutorialStepFinished));
        this.patronStartedBlinking.RemoveListener(new System.Action<Patron>(this.OnPatronStartedBlinking));
        this.patronLeft.RemoveListener(new System.Action<Patron>(this.OnPatronLeft));
        this.showEndScreen.RemoveListener(new System.Action<Game.LevelEndCause>(this.OnShowEndScreen));
        this.levelWon.RemoveListener(new System.Action<bool>(this.OnLevelWon));
        this.watcherSpreadingNormalBeam.RemoveListener(new System.Action(this.OnWatcherSpreadingNormalBeam));
        this.watcherSpreadingAlertBeam.RemoveListener(new System.Action(this.OnWatcherSpreadingAlertBeam));
        this.watcherWarningShown.RemoveListener(new System.Action(this.OnWatcherWarningShown));
        this.caught.RemoveListener(new System.Action(this.OnCaught));
        this.powerUpBlink.RemoveListener(new System.Action<Powerup>(this.OnPowerUpBlink));
        this.heroSavedFromBeam.RemoveListener(new System.Action(this.OnHeroSavedFromBeam));
        this.levelTimeDroppedBelowTutorialLimit.RemoveListener(new System.Action(this.OnLevelTimeDroppedBelowTutorialLimit));
        this.levelFailed.RemoveListener(new System.Action<Game.LevelEndCause>(this.OnLevelFailed));
        this.patronBlockingStarted.RemoveListener(new System.Action<Patron>(this.OnPatronBlockingStarted));
        this.tutorialOdiePowerupSpawned.RemoveListener(new System.Action<Powerup>(this.OnTutorialOdiePowerupSpawned));
        this.tutorialLevelAnimInFinised.RemoveListener(new System.Action(this.OnTutorialLevelAnimInFinised));
        this.tutorialLevelAnimOutFinised.RemoveListener(new System.Action(this.OnTutorialLevelAnimOutFinised));
    }

    private void Empty(){}

    /// <summary>
    /// Runs every method currently in the updater chain once per frame.
    /// </summary>
    private void Update() {
        this.updater.Invoke();
    }

    /// <summary>
    /// Returns the first holder whose GameObject name equals holderName, or null when none matches.
    /// </summary>
    private Transform FindTutorialPointerLocator(string holderName)
    {
      for (int index = 0; index < this.tutorialPointersPosHolders.Count; ++index)
      {
        if (this.tutorialPointersPosHolders[index].gameObject.name == holderName)
          return this.tutorialPointersPosHolders[index].transform;
      }
      return null;
    }

    /// <summary>
    /// Copies the matching locator's world position onto headAndBaloon, then sets local z to -130.
    /// If no locator matches, the position stays where the previous step left it.
    /// </summary>
    private void SetHeadAndBaloonPosOnHolder(string holderName)
    {
        for (int index = 0; index < this.tutorialPostionLocators.Count; ++index) {
            if (this.tutorialPostionLocators[index].gameObject.name == holderName) {
                this.headAndBaloon.position = this.tutorialPostionLocators[index].position;
                Vector3 localPosition = this.headAndBaloon.localPosition;
                localPosition.z = -130f;
                this.headAndBaloon.localPosition = localPosition;
                break;
            }
        }

        // The controller is looked up on every call. EnableArrow receives the holder name even
        // when no locator matched.
        this._tutorialController = this.headAndBaloon.GetComponent<TutorialMessageController>();
        if (this._tutorialController != null)
            this._tutorialController.EnableArrow(holderName);
    }

    /// <summary>
    /// Polled each frame after a blinking signal. While the patron's visual y scale is 0.001 or
    /// more it does nothing; below that, it restores scale to one, starts the next step and removes
    /// itself from updater.
    /// </summary>
    private void WaitToPatronReallyStartBlinking()
    {
      if (this.leavingPatron.visual.localScale.y >= 0.001f)
        return;
      this.leavingPatron.visual.localScale = Vector3.one;
      this.StartNextStep();
      this.updater -= new TutorialLevel.Updater(this.WaitToPatronReallyStartBlinking);
    }

    /// <summary>
    /// Uses unscaled time so the delay still runs while the game is paused. After delay seconds it
    /// makes the overlay button interactable.
    /// </summary>
    private IEnumerator DelayToEnableClockOnBlackOverlay(float delay)
    {
        start = Time.unscaledTime;
        while (Time.unscaledTime < start + delay) {
            yield return null;
        }
        this.overlayMask.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
    }

    /// <summary>
    /// Added to updater by OnTutorialStepStarted. It activates the overlay if needed and raises
    /// alpha each frame, up to the cap.
    /// </summary>
    private void FadeInOverlay()
    {
        if(!this.overlayMask.gameObject.activeSelf)
            this.overlayMask.gameObject.SetActive(true);
        this.currentOverlayAlpha += this.fadeStepOvelayAlpha * Time.unscaledDeltaTime;
        // The cap is reached only once per fade, so pausing, enabling clicks and removing this
        // method from updater all happen exactly once.
        if (this.currentOverlayAlpha >= this.fadeLimitOverlayAlpha)
        {
            this.currentOverlayAlpha = this.fadeLimitOverlayAlpha;
            // Pause is dispatched only when the game is not already paused, so the toggle cannot
            // unpause it.
            if (this.pauseGameInThisStep && !Game.game.isPaused) {
                this.levelTogglePause.Dispatch(true);
            }
            if (this.enableClickOnOverlay)
            {
                if (this.delayForEnablingClickOnOverlay > 0.0f)
                    this.StartCoroutine(this.DelayToEnableClockOnBlackOverlay(this.delayForEnablingClickOnOverlay));
                else
                    this.overlayMask.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            this.updater -= new TutorialLevel.Updater(this.FadeInOverlay);
        }
        // The color is written on every call, including the one that reaches the cap.
        this.overlayMask.color = new Color(this.overlayMask.color.r, this.overlayMask.color.g, this.overlayMask.color.b, this.currentOverlayAlpha);
    }

    /// <summary>
    /// Added to updater by OnTutorialStepFinished. From alpha 0.4 it reaches zero after 0.8
    /// unscaled seconds. Unpausing and disabling the button happen on its first frame.
    /// </summary>
    private void FadeOutOverlay() {
        if (this.pauseGameInThisStep && Game.game.isPaused) {
            this.levelTogglePause.Dispatch(false);
            this.pauseGameInThisStep = false;
        }
        if (this.enableClickOnOverlay)
        {
            this.overlayMask.gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
            this.enableClickOnOverlay = false;
        }

        this.currentOverlayAlpha -= this.fadeStepOvelayAlpha * Time.unscaledDeltaTime;
        // At zero it removes itself, clears enableOverlayMask and deactivates the overlay object,
        // ready for the next fade-in.
        if (this.currentOverlayAlpha <= 0.0f)
        {
            this.currentOverlayAlpha = 0.0f;
            this.updater -= new TutorialLevel.Updater(this.FadeOutOverlay);
            this.enableOverlayMask = false;
        }
        this.overlayMask.color = new Color(this.overlayMask.color.r, this.overlayMask.color.g, this.overlayMask.color.b, this.currentOverlayAlpha);
        if (this.overlayMask.gameObject.activeSelf && this.currentOverlayAlpha == 0f)
            this.overlayMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// UI-layer targets are placed through localPosition, and other targets through world position,
    /// with z set to 0. For example, a world target at (2, 3, 5) with offsets (0.1, 1) puts the
    /// pointer at (2.1, 4, 0). It returns false without moving anything when pointer is null.
    /// </summary>
    private bool SetPointerWithOffset(Transform targetTransform = null, GameObject pointer = null, float offsetX = 0.0f, float offsetY = 0.0f)
    {
        if (pointer != null) {
            bool flag = targetTransform.gameObject.layer == LayerMask.NameToLayer("UI");
            this.newPos = !flag ? targetTransform.position : targetTransform.localPosition;
            this.newPos.x += offsetX;
            this.newPos.y += offsetY;
            this.newPos.z = 0.0f;
            if (flag)
                pointer.transform.localPosition = this.newPos;
            else
                pointer.transform.position = this.newPos;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Waits in scaled time, then finishes whatever step is current at that moment.
    /// </summary>
    private IEnumerator AutoDismiss(float autoDismissTime)
    { 
        yield return new WaitForSeconds(autoDismissTime);
        this.CurrentStepFinished();
    }

    /// <summary>
    /// Scaled-time delay before StartNextStep. Used after SUMMON_TOM_STEP_1 ends.
    /// </summary>
    private IEnumerator WaitToStartNextStepScaledTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        this.StartNextStep();  
    }

    /// <summary>
    /// Unscaled-time delay before StartNextStep, so it still counts down while the game is paused.
    /// Used after BEAM_2 and for relatedWithNextStep.
    /// </summary>
    private IEnumerator WaitToStartNextStepUnscaledTime(float delay)
    {
        start = Time.unscaledTime;
        while (Time.unscaledTime < start + delay)
        {
            yield return null;
        }
        this.StartNextStep();
    }

    /// <summary>
    /// With time 0 the wait loop never yields, so everything up to the tutorialStepStarted dispatch
    /// runs inside the StartCoroutine call. That is why each caller sets its overlay flags before
    /// starting this coroutine.
    /// </summary>
    private IEnumerator StartTutorialStepWithUnscaledTime(float time, float autoDismissTime = 0.0f, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0.0f, float offsetY = 0.0f)
    {
        start = Time.unscaledTime;
        while (Time.unscaledTime < start + time)
        {
            yield return null;
        }
        this.tutorialBaloon.CalculateAndSetHeight();
        this.TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        this.TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        // Auto-dismiss runs as its own coroutine, so stopping this coroutine does not cancel it.
        if (autoDismissTime > 0.0f)
            this.StartCoroutine(this.AutoDismiss(autoDismissTime));
        this.SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);
        this.tutorialStepStarted.Dispatch(this.currentStep);
        // The pointer starts pulsing one unscaled second after the step appears.
        if (pointer != null)
        {
            start = Time.unscaledTime;
            while (Time.unscaledTime < start + 1)
            {
                yield return null;
            }
            pointer.GetComponent<Pulsar>().StartPulse(true);
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so the initial delay and the pulse delay both stall while
    /// Time.timeScale is 0.
    /// </summary>
    private IEnumerator StartTutorialStepWithScaledTime(float time, float autoDismissTime = 0.0f, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0.0f, float offsetY = 0.0f, bool forceHeroToSafeZone = false)
    {
        yield return new WaitForSeconds(time);
        // TIMER_STEP_1 and HUNGER_STEP_1 pass true, so the hero is sent to the safe zone before
        // the balloon appears.
        if (forceHeroToSafeZone) {
            this.ForceHeroToSafeZone.Dispatch();
        }
        this.tutorialBaloon.CalculateAndSetHeight();
        this.TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        this.TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        if (autoDismissTime > 0.0f)
            this.StartCoroutine(this.AutoDismiss(autoDismissTime));
        this.SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);
        this.tutorialStepStarted.Dispatch(this.currentStep);
        if (pointer != null)
        {
            yield return new WaitForSeconds(1);
            pointer.GetComponent<Pulsar>().StartPulse(false);
        }
    }

    /// <summary>
    /// Starts steps[currentStepIndex]. Each case chooses the balloon locator, the pointer and the
    /// overlay, pause and click flags, and builds the step coroutine; the coroutine is started at
    /// the end.
    /// </summary>
    private void StartNextStep()
    {
        // Runs only when no step is active, the level is not done, and the step at the index is
        // not already finished. Any other call logs an error, unless the level is done.
        if ((this.currentStep == TutorialStep.NONE && !this.allStepsInLevelFinished && (this.currentStepIndex >= this.steps.Count || !isFinishedStep(this.steps[this.currentStepIndex]))))
        {
            // For example, with steps [MAIN_STEP_1, MAIN_STEP_2] and index 2, the guard passes but
            // this check returns before indexing.
            if (this.currentStepIndex >= this.steps.Count) {
                Debug.LogError("Trying to StartNextStep in TutorialLevel with currentStepIndex which is higher of length of list steps ! Preventing OutOfRange exception.");
                return;
            }

            this.currentStep = this.steps[this.currentStepIndex];
            // Sets the default locator first, so cases that do not choose one
            // (INTRODUCING_POWERUP_STEP_2, HEARTS_1, BEAM_4) use it.
            this.SetHeadAndBaloonPosOnHolder("default_tut_locator");
            // If the text is missing, it returns after currentStep is already set, so no coroutine
            // starts for this step.
            if(TutorialLevelStorage.Get(this.currentStep) != string.Empty)
                this.baloonText.text = TutorialLevelStorage.Get(this.currentStep);
            else
            {
                Debug.LogError("Tutorial text for for step: " + this.currentStep + " is doesn't found in tutorial storage list!");
                return;
            }

            switch (this.currentStep)
            {
                case TutorialStep.MAIN_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("MAIN_STEP_1_tut_locator");
                    ForceHeroToSafeZone.Dispatch();
                    // Random.Range with int arguments excludes its maximum, so with three patrons
                    // the index is 0, 1 or 2. With one patron the index stays 0.
                    int patronIndex = 0;
                    if (Game.game.allPatrons.Count > 1) {
                        patronIndex = UnityEngine.Random.Range(0, Game.game.allPatrons.Count);
                    }
                    this.patronPos = Game.game.allPatrons[patronIndex];
                    if (currentStep == TutorialStep.MAIN_STEP_1) {
                        var patronComponent = this.patronPos.GetComponent<Patron>();
                        if (patronComponent != null) {
                            var patronAnimator = patronComponent.target.GetComponent<Animator>();
                            if (patronAnimator != null) {
                                patronAnimator.SetTrigger("breathing");
                            }
                        }
                    }
                    this.suppressedWatcherAlert.Dispatch();
                    // The hand is placed 0.1 right of and 1 above the chosen patron.
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.0f, 0.0f, this.patronPos, this.tutorialHand.gameObject, 0.1f, 1f);
                    break;

                case TutorialStep.MAIN_STEP_2:
                    this.SetHeadAndBaloonPosOnHolder("MAIN_STEP_2_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);

                    // Forces the watcher's warning mark fully shown for the return-to-place step.
                    Game.game.watcherBeam.ForceCompletelyShownWarningMark();
                    LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_return_to_place_tutorial");

                    _safeZone = Game.game.safeZoneTransform.GetComponent<Seat>();
                    if (_safeZone != null)
                    {
                        // The safe zone visual is shifted by -100 on z and given sorting order 100
                        // while the overlay is up. Its original z is kept so CurrentStepFinished
                        // can restore it.
                        memorizedZ = _safeZone.visual.position.z;
                        featuredElement = _safeZone.visual;
                        stepsForReturnFeaturedElemntInNormal.Add(currentStep);

                        tmpPos = _safeZone.visual.position;
                        tmpPos.z -= 100.0f;
                        _safeZone.visual.position = tmpPos;
                        if (_safeZone.visual.GetComponent<SpriteRenderer>() != null)
                            _safeZone.visual.GetComponent<SpriteRenderer>().sortingOrder = 100;
                    }
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.MAIN_STEP_3:
                    this.SetHeadAndBaloonPosOnHolder("MAIN_STEP_1_tut_locator");
                    // If the pause flag is still set, this restarts the fade-out, which also
                    // unpauses the game. Seats disabled when MAIN_STEP_1 ended on level 1 are
                    // enabled again below.
                    if (this.pauseGameInThisStep)
                    {
                        this.updater -= new TutorialLevel.Updater(this.FadeOutOverlay);
                        this.updater += new TutorialLevel.Updater(this.FadeOutOverlay);
                    }
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    EnableOrDisableAllSeats(true);
                    break;

                case TutorialStep.MAIN_STEP_4:
                    this.SetHeadAndBaloonPosOnHolder("MAIN_STEP_1_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.0f, 0.0f);
                    break;

                case TutorialStep.ANGER_STEP_1:
                    this.ForceHeroToSafeZone.Dispatch();
                    this.SetHeadAndBaloonPosOnHolder("ANGER_STEP_1_tut_locator");
                    this.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_car_alarm_activated");
                    // The sibling index is saved before being raised, so OnTutorialStepFinished
                    // can put it back.
                    this._initialPatronEmotHolderIndex = this.PatronEmoticonStateHolder.transform.GetSiblingIndex();
                    this.PatronEmoticonStateHolder.transform.SetSiblingIndex(this._initialPatronEmotHolderIndex + 4);
                    // A target is passed but no pointer, so SetPointerWithOffset leaves everything
                    // in place.
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.11f, 0.0f, this.patronPos);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.ANGER_STEP_2:
                    this.SetHeadAndBaloonPosOnHolder("ANGER_STEP_2_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.ANGER_STEP_3:
                    this.SetHeadAndBaloonPosOnHolder("ANGER_STEP_3_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 140f));
                    // The beam is shifted by only 1.4 on z here, against 100 in BEAM_2. Its
                    // original z is restored on finish.
                    this.memorizedZ = this.beamTransform.position.z;
                    this.featuredElement = this.beamTransform;
                    this.stepsForReturnFeaturedElemntInNormal.Add(this.currentStep);

                    this.tmpPos = this.beamTransform.position;
                    this.tmpPos.z -= 1.4f;
                    this.beamTransform.position = this.tmpPos;
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.1f, 0.0f, this.FindTutorialPointerLocator("ANGER_STEP_3_pointer_locator"), this.tutorialArrow.gameObject);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.TIMER_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("TIMER_STEP_1_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -120f));
                    // The objectives panel becomes the last sibling. The arrow offsets come from
                    // its size: for a 400 by 100 panel, offsetX = -400 + 330 = -70 and offsetY =
                    // -100 - 20 = -120.
                    this.levelObjectives.gameObject.transform.SetAsLastSibling();
                    this.offsetX = -this.levelObjectives.GetWidth() + 330f;
                    this.offsetY = -this.levelObjectives.GetHeight() - 20f;
                    // Shown after one scaled second. The game is not paused for this step, and
                    // clicks are allowed one second after the fade completes.
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(1f, 0.0f, this.levelObjectives, this.tutorialArrow.gameObject, this.offsetX, this.offsetY, true);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.delayForEnablingClickOnOverlay = 1f;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.SUMMON_TOM_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_1_tut_locator");
                    // The summon button becomes the last sibling. Clicking the overlay does not
                    // finish this step; OnTomRunStarted does.
                    this.summonTomButtonRectTransform.gameObject.transform.SetAsLastSibling();
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.enableOverlayMask = true;
                    this.pauseGameInThisStep = true;
                    break;

                case TutorialStep.SUMMON_TOM_STEP_2:
                    this.SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_2_tut_locator");
                    // Swaps to the straight tail and hides the head for this step's balloon.
                    tomHead.SetActive(false);
                    tailCurved.SetActive(false);
                    tailStreight.SetActive(true);
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.0f, 0.0f);
                    break;

                case TutorialStep.INTRODUCING_POWERUP_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("POWERUP_STEP_1_tut_locator");
                    LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_powerup_tutorial_shown");
                    // The hand is placed 0.15 right of and 0.5 below the spawned powerup.
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.0f, 0.0f, this.spawnedTutorialPowerup, this.tutorialHand.gameObject, 0.15f, -0.5f);
                    break;

                case TutorialStep.INTRODUCING_POWERUP_STEP_2:
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.POWERUP_ODIE_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("POWERUP_ODIE_STEP_1_tut_locator");
                    // The spawned powerup is shifted by -100 on z for the step, and its original z
                    // is restored on finish.
                    this.memorizedZ = this.spawnedTutorialPowerup.position.z;
                    this.featuredElement = this.spawnedTutorialPowerup;
                    this.stepsForReturnFeaturedElemntInNormal.Add(this.currentStep);

                    this.tmpPos = this.spawnedTutorialPowerup.position;
                    this.tmpPos.z -= 100;
                    this.spawnedTutorialPowerup.position = this.tmpPos;

                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f, this.spawnedTutorialPowerup, this.tutorialHand.gameObject, 0.15f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.STOP_LEAVING_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f, this.leavingPatron.gameObject.transform, this.tutorialHand.gameObject, 0.15f, 1f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.STOP_LEAVING_STEP_2:
                    this.SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.HUNGER_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("HUNGER_STEP_1_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -135f));
                    // The arrow is offset by the bar's full width to the right and its full height
                    // downward.
                    this.offsetX = this.hungerBarRectTransform.GetWidth();
                    this.offsetY = -this.hungerBarRectTransform.GetHeight();
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f, 0.0f, hungerBarRectTransform, this.tutorialArrow.gameObject, this.offsetX, this.offsetY, true);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.HEARTS_1:
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.BEAM_1:
                    // BeamTutorialStep1 builds the coroutine and moves the warning mark; the
                    // overlay flags are set here.
                    this.BeamTutorialStep1();
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.BEAM_2:
                    this.SetHeadAndBaloonPosOnHolder("BEAM_2_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -113f));
                    // The beam is shifted by -100 on z. OnTutorialStepFinished then clears the
                    // overlay at once and queues BEAM_3 after 0.1 s.
                    this.memorizedZ = this.beamTransform.position.z;
                    this.featuredElement = this.beamTransform;
                    this.stepsForReturnFeaturedElemntInNormal.Add(this.currentStep);
                    this.tmpPos = this.beamTransform.position;
                    this.tmpPos.z -= 100f;
                    this.beamTransform.position = this.tmpPos;
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.1f, 0.0f, this.FindTutorialPointerLocator("BEAM_2_pointer_locator"), this.tutorialArrow.gameObject);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.delayForEnablingClickOnOverlay = 0.5f;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.BEAM_3:
                    this.SetHeadAndBaloonPosOnHolder("BEAM_3_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90f));
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.01f, 0.0f, this.FindTutorialPointerLocator("BEAM_3_pointer_locator"), this.tutorialArrow.gameObject);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.delayForEnablingClickOnOverlay = 0.5f;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.BEAM_4:
                    this.currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;

                case TutorialStep.NO_FOOD_STEP_1:
                    this.SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -90f));
                    // The arrow is placed 0.08 right of and 3.2 above the blocking patron.
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f, this.patronPos, this.tutorialArrow.gameObject, 0.08f, 3.2f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;
            }
            // The start event is logged before the coroutine starts, so it fires even if the
            // coroutine's own delay is still pending.
            this.analytics.TutorialStepStartEvent(this.currentStep.ToString());
            if (this.currentStepCoroutine != null)
                this.StartCoroutine(this.currentStepCoroutine);
        }
        else
        {
            if (!(this.allStepsInLevelFinished))
                Debug.LogError("Trying to StartNextStep in TutorialLevel with currentState who is NOT NONE ! currentState: " + this.currentStep);
        }
    }

    /// <summary>
    /// Shows an out-of-order hint or reminder, but only when no step is active. Otherwise the call
    /// returns without effect. It does not touch currentStepIndex.
    /// </summary>
    private void StartUnsequencedStep(TutorialStep step)
    {
        if ((this.currentStep == TutorialStep.NONE))
        {
            if (TutorialLevelStorage.Get(step) != string.Empty)
                this.baloonText.text = this.TutorialLevelStorage.Get(step);
            else
            {
                Debug.LogError("Tutorial text for for step: " + step + " is doesn't found in tutorial storage list!");
                return;
            }

            switch (step)
            {
                case TutorialStep.UNSEQUENCED_STEP_WARNING:
                    // Reuses the BEAM_1 layout with reminder set to true, so nothing moves on z
                    // and the hint dismisses itself after 2.5 s.
                    this.BeamTutorialStep1(true);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_RED_BEAM:
                    this.SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    // A nonzero second argument makes the step finish itself through AutoDismiss,
                    // here after 3 s.
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 3f);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY:
                    this.SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 3f);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY:
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.REMINDER_TIME_BELOW_TUT_LIMIT:
                    this.SetHeadAndBaloonPosOnHolder("REMINDER_TIME_BELOW_TUT_LIMIT_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 3f);
                    // Listed as a reminder, so CurrentStepFinished does not mark it finished and
                    // it can be shown again.
                    this.reminders.Add(step);
                    break;
                case TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT:
                    this.SetHeadAndBaloonPosOnHolder("TIMEOUT_STEP_1_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 3f);
                    this.reminders.Add(step);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_NO_FOOD:
                    SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 2f);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_LEAVING:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 4f);
                    break;
                case TutorialStep.SAFE_SPOT_1:
                    SetHeadAndBaloonPosOnHolder("SAFE_SPOT_1_tut_locator");
                    _safeZone = Game.game.safeZoneTransform.GetComponent<Seat>();
                    if (_safeZone != null)
                    {
                        if (_safeZone.visual.GetComponent<SpriteRenderer>() != null)
                            _safeZone.visual.GetComponent<SpriteRenderer>().sortingOrder = 100;

                        // Pulses the safe zone up to 1.1 scale in four 0.4 s iterations,
                        // independent of time scale so it runs while paused. It then shrinks it to
                        // 0.85 over 0.2 s.
                        Go.to(_safeZone.visual, 0.4f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.0f)).setIterations(4).setEaseType(GoEaseType.QuadInOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate))
                            .setOnCompleteHandler((tween) => { Go.to(_safeZone.visual, 0.2f, new GoTweenConfig().scale(new Vector3(0.85f, 0.85f, 1.0f)).setEaseType(GoEaseType.QuadInOut)); });
                    }

                    this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, 0.0f);
                    this.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_watcher_tutorial_impression");
                    this.enableOverlayMask = true;
                    this.enableClickOnOverlay = true;
                    this.pauseGameInThisStep = true;
                    this.finishStepOnClickOnOverlay = true;
                    break;
            }
            // currentStep and unsequencedSteps are set before the coroutine starts. The coroutine
            // dispatches currentStep, and CurrentStepFinished needs the membership to skip
            // advancing currentStepIndex.
            this.currentStep = step;
            this.unsequencedSteps.Add(this.currentStep);
            this.StartCoroutine(this.currentStepCoroutine);
        }
    }

    /// <summary>
    /// Ends the current step. It runs whichever path finished it: overlay click, signal handler,
    /// auto-dismiss or end screen.
    /// </summary>
    private void CurrentStepFinished()
    {
        if (this.secondBaloon.gameObject.activeSelf)
        {
            this.secondBaloon.gameObject.SetActive(false);
            this.thirdBaloon.gameObject.SetActive(false);
        }
        if (this.currentStepCoroutine != null)
            StopCoroutine(this.currentStepCoroutine);
        // Restores the element moved by this step to its saved z, so it returns behind the overlay
        // layer.
        if (stepsForReturnFeaturedElemntInNormal.Contains(this.currentStep))
        {
            this.tmpPos = this.featuredElement.position;
            this.tmpPos.z = this.memorizedZ;
            this.featuredElement.position = this.tmpPos;
        }

        // Dispatched while currentStep still holds the step, so OnTutorialStepFinished can fade
        // the overlay and run per-step cleanup before the state is reset.
        this.tutorialStepFinished.Dispatch(this.currentStep);
        // Only sequenced steps advance currentStepIndex. Unsequenced steps that are not reminders
        // are recorded once.
        if(!this.isUnsequencedStep(currentStep))
        {
            this.currentStepIndex++;
            this.finishedSteps.Add(this.currentStep);
        }
        else if(!this.finishedUnsequencedSteps.Contains(currentStep) && !this.reminders.Contains(currentStep))
                this.finishedUnsequencedSteps.Add(currentStep);
        if(this.currentStepIndex >= this.steps.Count)
            this.allStepsInLevelFinished = true;
        if (!this.softSteps.Contains(this.currentStep))
            this.TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupOut");
        this.currentStep = TutorialStep.NONE;
        // When set, the next sequenced step follows after 0.5 unscaled seconds, and the flag is
        // cleared for that step.
        if (this.relatedWithNextStep)
        {
            this.StartCoroutine(this.WaitToStartNextStepUnscaledTime(0.5f));
            this.relatedWithNextStep = false;
        }
        if(this.tutorialHand.gameObject.activeSelf)
            this.tutorialHand.GetComponent<Pulsar>().StopPulse();
        if(this.tutorialArrow.gameObject.activeSelf)
            this.tutorialArrow.GetComponent<Pulsar>().StopPulse();
        // Every step starts with the immediate-click default. Steps that need a delay set it
        // again.
        this.delayForEnablingClickOnOverlay = -1f;
    }

    /// <summary>
    /// Clears pending popup and talking triggers, so none fire after the end screen.
    /// </summary>
    private void ResetAllAnimationTriggers()
    {
        this.TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupOut");
        this.TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupIn");
        this.TutorialTomAnimator.ResetTrigger("TriggerTutorialTomTalking");
    }

    /// <summary>
    /// Layout shared by BEAM_1 and the warning hint. Only the non-reminder call shifts the warning
    /// mark by -150 on z and records it for restoring.
    /// </summary>
    private void BeamTutorialStep1(bool reminder = false)
    {
        this.SetHeadAndBaloonPosOnHolder("BEAM_1_tut_locator");
        this.tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -54f));
        if (!reminder)
        {
            this.featuredElement = this.warningMarkTransform;
            this.stepsForReturnFeaturedElemntInNormal.Add(this.currentStep);
            this.memorizedZ = this.warningMarkTransform.position.z;
            this.tmpPos = this.warningMarkTransform.position;
            this.tmpPos.z -= 150f;
            this.warningMarkTransform.position = this.tmpPos;
        }
        float autoDismissTime = !reminder ? 0.0f : 2.5f;
        this.currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.0f, autoDismissTime, this.FindTutorialPointerLocator("BEAM_1_pointer_locator"), this.tutorialArrow.gameObject);
    }

    private bool isUnsequencedStep(TutorialStep step)
    {
        return this.unsequencedSteps.Contains(step);
    }

    private bool isFinishedStep(TutorialStep step)
    {
        return this.finishedSteps.Contains(step);
    }

    private bool isFinishedUnsequencedStep(TutorialStep step)
    {
        return this.finishedUnsequencedSteps.Contains(step);
    }

    /// <summary>
    /// Counts finished steps that come before step in steps and compares the count with its index.
    /// For [A, B, C] with A and B finished, checking C gives 2 == 2, which is true. A step not in
    /// the list gives IndexOf -1, which is false.
    /// </summary>
    private bool allPreviousStepsFinished(TutorialStep step)
    {
        int num = 0;
        foreach (TutorialStep step1 in this.steps)
        {
            if (step1 == step)
                break;
            if (this.isFinishedStep(step1))
                ++num;
        }
        return num == this.steps.IndexOf(step);
    }

    /// <summary>
    /// Shrinks secondBaloon to scale 0 over 0.3 s when its x scale is exactly 1. It then does the
    /// same for baloon when its x scale is within 0.01 of 1.
    /// </summary>
    private void SecondBaloonGoingToAnimOut(Transform baloon = null)
    {
        Vector3 localScale = this.secondBaloon.transform.localScale;
        if (localScale.x == 1f)
        {
            this._tweenConfig.clearProperties();
            this._tweenConfig.scale(0.0f, false).setEaseType(GoEaseType.QuartInOut);
            Go.to(this.secondBaloon, 0.3f, this._tweenConfig);
        }
        if (baloon == null)
            return;
        localScale = baloon.localScale;
        if (Mathf.Abs(localScale.x - 1f) >= 0.01f)
            return;
        this._tweenConfig.clearProperties();
        this._tweenConfig.scale(0.0f, false).setEaseType(GoEaseType.QuartInOut);
        Go.to(baloon, 0.3f, this._tweenConfig);
    }

    /// <summary>
    /// Finishes the step only for steps that allow finishing by click. The flag is cleared
    /// afterwards, so a second click does nothing until another step sets it.
    /// </summary>
    public void OnClickHandlerOverlay()
    {
        if(!this.finishStepOnClickOnOverlay)
            return;
        this.CurrentStepFinished();
        this.finishStepOnClickOnOverlay = false;
    }

    /// <summary>
    /// Resets the step state for a new run. MAIN, TIMER, SUMMON_TOM and HUNGER start their first
    /// step at once; other types wait for their gameplay signals.
    /// </summary>
    private void OnGameplayStarted()
    {
      this.allStepsInLevelFinished = false;
      this.currentStep = TutorialLevel.TutorialStep.NONE;
      this.currentStepIndex = 0;
      if (this.currentLevelType == TutorialLevel.TutorialLevelType.MAIN || this.currentLevelType == TutorialLevel.TutorialLevelType.TIMER || this.currentLevelType == TutorialLevel.TutorialLevelType.SUMMON_TOM || this.currentLevelType == TutorialLevel.TutorialLevelType.HUNGER)
      {
        this.StartNextStep();
      }
      else
      {
        if (this.currentLevelType != TutorialLevel.TutorialLevelType.BEAM && this.currentLevelType != TutorialLevel.TutorialLevelType.ANGER)
          return;
        // GameObject.Find only returns active objects, so these two must be active when gameplay
        // starts on BEAM and ANGER levels.
        this.warningMarkTransform = GameObject.Find("Watcher_warning").transform;
        this.beamTransform = GameObject.Find("WatcherBeam").transform;
      }
    }

    private void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        this.steps.Clear();
        // A copy of the config's list is used, so Clear only ever empties this class's own list
        // and never the level config's steps.
        this.steps = new List<TutorialStep>(levelConfData.tutorialSteps);
        // The type chosen here decides which signal handlers react for the rest of the level.
        this.currentLevelType = levelConfData.tutorialType;
    }

    private void OnLevelWon(bool massiveWin)
    {
    }

    /// <summary>
    /// On level 1, tapping the target during MAIN_STEP_1 disables all seats, so MAIN_STEP_2 and
    /// MAIN_STEP_3 run before the player can tap another seat.
    /// </summary>
    private void OnFeedingStarted(Patron patron)
    {
        if (Game.game.level.id == "1" && this.currentStep == TutorialStep.MAIN_STEP_1)
        {
            EnableOrDisableAllSeats(false);
            this.analytics.TutorialStepCompleteEvent("level_1_clicked_on_target");
        }

        if (Game.game.level.id == "3" && !this.isReportedLevel3ClickedOnTarget)
        {
            this.analytics.TutorialStepCompleteEvent("level_3_clicked_on_target");
            this.isReportedLevel3ClickedOnTarget = true;
        }

        // Ends the step when feeding starts during MAIN_STEP_1 or MAIN_STEP_3, when the leaving
        // patron is fed during STOP_LEAVING_STEP_1, or on a SUMMON_TOM level until
        // SUMMON_TOM_STEP_2 is finished.
        if ((this.currentStep == TutorialStep.MAIN_STEP_1 && !isFinishedStep(TutorialStep.MAIN_STEP_1)) || (currentStep == TutorialStep.MAIN_STEP_3 && !isFinishedStep(TutorialStep.MAIN_STEP_3)) ||
            (this.currentLevelType == TutorialLevel.TutorialLevelType.STOP_LEAVING && this.currentStep == TutorialStep.STOP_LEAVING_STEP_1 && patron == this.leavingPatron) ||
            (this.currentLevelType == TutorialLevel.TutorialLevelType.SUMMON_TOM && !isFinishedStep(TutorialStep.SUMMON_TOM_STEP_2)))
            this.CurrentStepFinished();
    }

    /// <summary>
    /// Toggles the BoxCollider2D on every seat and on the safe zone. Objects without a collider are
    /// skipped.
    /// </summary>
    private void EnableOrDisableAllSeats(bool enable)
    {
        BoxCollider2D boxCollider2D = null;

        for (int i = 0; i < Game.game.allSeats.Count; i++)
        {
            boxCollider2D = Game.game.allSeats[i].gameObject.GetComponent<BoxCollider2D>();
            if (boxCollider2D != null)
                boxCollider2D.enabled = enable;
        }

        boxCollider2D = Game.game.safeZoneTransform.GetComponent<BoxCollider2D>();
        if (boxCollider2D != null)
            boxCollider2D.enabled = enable;
    }

    /// <summary>
    /// After MAIN_STEP_1 and before MAIN_STEP_2 are finished, a completed feeding cycle clears the
    /// hero's patron and forces the normal beam. MAIN_STEP_2 then starts after 0.8 scaled seconds,
    /// through a Job.
    /// </summary>
    private void OnFeedingEnded(Patron patron, bool cycleFinished)
    {

        if(cycleFinished && this.isFinishedStep(TutorialStep.MAIN_STEP_1) && !this.isFinishedStep(TutorialStep.MAIN_STEP_2))
        {
            Game.game.hero.data.patron = null;
            Game.game.watcherBeam.ForceNormalBeam(0.3f);
            var job = Job.Make(Wait(0.8f), false);
            job.OnJobComplete += delegate { this.StartNextStep(); };
            job.Start();
        }
    }

    /// <summary>
    /// Delay source for Job. It waits in scaled time, so it stalls while the time scale is 0.
    /// </summary>
    IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    /// <summary>
    /// On ANGER levels, the first alert before ANGER_STEP_1 is finished records the alerting patron
    /// as the target and starts the next step.
    /// </summary>
    private void OnAlertWatcher(Patron patron)
    {
        if (this.currentLevelType == TutorialLevelType.ANGER && !this.isFinishedStep(TutorialStep.ANGER_STEP_1))
        {
            this.patronPos = patron.transform;
            this.StartNextStep();
        }
    }
        
    private void OnWatcherSpreadingNormalBeam()
    {
        // On BEAM levels, each normal beam starts the next step until BEAM_2 is finished. A call
        // while a step is still active only logs an error.
        if(this.currentLevelType == TutorialLevel.TutorialLevelType.BEAM && !this.isFinishedStep(TutorialLevel.TutorialStep.BEAM_2))
            this.StartNextStep();
    }

    private void OnWatcherSpreadingAlertBeam()
    {
        // ANGER_STEP_3 is shown on an alert beam only after ANGER_STEP_2 is finished.
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.ANGER && this.isFinishedStep(TutorialLevel.TutorialStep.ANGER_STEP_2) && !this.isFinishedStep(TutorialLevel.TutorialStep.ANGER_STEP_3))
            this.StartNextStep();
    }

    private void OnTomRunStarted()
    {
        // Tom running ends SUMMON_TOM_STEP_1, and the next step follows one scaled second later.
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.SUMMON_TOM && !this.isFinishedStep(TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1))
        {
            this.CurrentStepFinished();
            this.StartCoroutine(this.WaitToStartNextStepScaledTime(1f));
        }
    }

    private void OnTomDanceEnded()
    {
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.SUMMON_TOM && !this.isFinishedStep(TutorialLevel.TutorialStep.SUMMON_TOM_STEP_2))
            this.CurrentStepFinished();
    }

    private void OnTutorialIntroducingPowerupSpawned(Powerup powerup)
    {
        // Only an invisibility powerup triggers the step. Its transform becomes the hand target.
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.INTRODUCING_POWERUP && powerup.powerType == PowerupConfigData.Type.INVISIBILITY && !this.isFinishedStep(TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_1))
        {
            this.spawnedTutorialPowerup = powerup.gameObject.transform;
            this.StartNextStep();
        }
    }

    private void OnTutorialOdiePowerupSpawned(Powerup powerup)
    {
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.POWERUP_ODIE && powerup.powerType == PowerupConfigData.Type.ODIE && !this.isFinishedStep(TutorialLevel.TutorialStep.POWERUP_ODIE_STEP_1))
        {
            this.spawnedTutorialPowerup = powerup.gameObject.transform;
            this.StartNextStep();
        }
    }

    private void OnPowerUpStarted(Powerup powerup)
    {
        // Using the powerup ends INTRODUCING_POWERUP_STEP_1 while it is unfinished.
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.INTRODUCING_POWERUP && !this.isFinishedStep(TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_1))
            this.CurrentStepFinished();
    }

    private void OnTutorialStepStarted(TutorialLevel.TutorialStep step)
    {
      if (step == TutorialLevel.TutorialStep.TIMER_STEP_1)
        this.analytics.TutorialStepCompleteEvent("level_3_timer_tutorial_shown");
      // The fade starts from the overlay's current alpha. The -= before += keeps a single copy of
      // FadeInOverlay in updater, even if a fade is already running.
      if (this.enableOverlayMask)
      {
        this.currentOverlayAlpha = this.overlayMask.color.a;
        this.updater -= new TutorialLevel.Updater(this.FadeInOverlay);
        this.updater += new TutorialLevel.Updater(this.FadeInOverlay);
      }
    }

    private void OnTutorialStepFinished(TutorialLevel.TutorialStep step)
    {
      // Skipped when the next step is chained, so the overlay stays up between the two steps.
      if (this.enableOverlayMask && !this.relatedWithNextStep)
      {
        this.currentOverlayAlpha = this.overlayMask.color.a;
        this.updater -= new TutorialLevel.Updater(this.FadeOutOverlay);
        this.updater += new TutorialLevel.Updater(this.FadeOutOverlay);
      }
      // After MAIN_STEP_2, the safe zone goes back to sorting order 0, the hero is sent there, the
      // warning mark opens with a normal beam, and the next step starts 3.5 s later.
      if (step == TutorialLevel.TutorialStep.MAIN_STEP_2)
      {
          if (_safeZone != null && _safeZone.visual.GetComponent<SpriteRenderer>() != null)
              _safeZone.visual.GetComponent<SpriteRenderer>().sortingOrder = 0;

          this.ForceHeroToSafeZone.Dispatch();

          Game.game.watcherBeam.ForceWarningMarkOpen();
          Game.game.watcherBeam.ForceNormalBeam(0.0f, true);
          LevelLoader.Loader.analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_returned_to_place");
          var job = Job.Make(Wait(3.5f), false);
          job.OnJobComplete += delegate { StartNextStep(); };
          job.Start();
      }
      if (step == TutorialLevel.TutorialStep.SAFE_SPOT_1 && _safeZone != null)
      {
          if (_safeZone.visual.GetComponent<SpriteRenderer>() != null)
              _safeZone.visual.GetComponent<SpriteRenderer>().sortingOrder = 0;
      }

      if (step == TutorialLevel.TutorialStep.ANGER_STEP_1)
        this.PatronEmoticonStateHolder.transform.SetSiblingIndex(this._initialPatronEmotHolderIndex);
      if (step == TutorialLevel.TutorialStep.BEAM_2)
      {
        // Alpha is set to 0 at once, so the next FadeOutOverlay frame finishes the fade, unpauses
        // the game and hides the overlay. BEAM_3 follows after 0.1 s.
        this.overlayMask.color = new Color(this.overlayMask.color.r, this.overlayMask.color.g, this.overlayMask.color.b, 0.0f);
        this.currentOverlayAlpha = this.overlayMask.color.a;
        this.updater -= new TutorialLevel.Updater(this.FadeOutOverlay);
        this.updater += new TutorialLevel.Updater(this.FadeOutOverlay);
        this.StartCoroutine(this.WaitToStartNextStepUnscaledTime(0.1f));
      }
    }

    private void OnPatronStartedBlinking(Patron patron)
    {
      if (this.currentLevelType != TutorialLevel.TutorialLevelType.STOP_LEAVING)
        return;
      // Before STOP_LEAVING_STEP_1 is finished, the step waits for the blink to visibly start.
      // After that, another patron's blinking shows the leaving hint once, when no step is active.
      if (!this.isFinishedStep(TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1))
      {
        this.leavingPatron = patron;
        this.updater -= new TutorialLevel.Updater(this.WaitToPatronReallyStartBlinking);
        this.updater += new TutorialLevel.Updater(this.WaitToPatronReallyStartBlinking);
      }
      else
      {
        if (this.currentStep != TutorialLevel.TutorialStep.NONE || this.isFinishedUnsequencedStep(TutorialLevel.TutorialStep.UNSEQUENCED_STEP_LEAVING) || patron == this.leavingPatron)
          return;
        this.StartUnsequencedStep(TutorialLevel.TutorialStep.UNSEQUENCED_STEP_LEAVING);
      }
    }

    private void OnPatronLeft(Patron patron)
    {
        // STOP_LEAVING_STEP_2 starts on a patron leaving, but only when every earlier step in the
        // list is finished.
        if (this.currentLevelType == TutorialLevel.TutorialLevelType.STOP_LEAVING && this.allPreviousStepsFinished(TutorialLevel.TutorialStep.STOP_LEAVING_STEP_2) && !this.isFinishedStep(TutorialLevel.TutorialStep.STOP_LEAVING_STEP_2))
        {
            this.leavingPatron = patron;
            this.StartNextStep();
        }
    }

    private void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
        // Ends the current step and clears animator triggers whenever the end screen shows.
        this.CurrentStepFinished();
        this.ResetAllAnimationTriggers();
    }

    private void OnWatcherWarningShown()
    {
    }

    private void OnCaught()
    {
    }

    private void OnPowerUpBlink(Powerup powerup)
    {
    }

    private void OnHeroSavedFromBeam()
    {
    }

    private void OnLevelTimeDroppedBelowTutorialLimit()
    {
    }

    private void OnLevelFailed(Game.LevelEndCause endCause)
    {
        if(endCause == Game.LevelEndCause.FAIL_TIME_OUT)
            this.StartUnsequencedStep(TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT);
        // The safe-spot flag is stored before the step is attempted. If another step is active,
        // StartUnsequencedStep declines, and the flag stays set anyway.
        if(endCause == Game.LevelEndCause.FAIL_CAUGHT && !MapStateModel.IsTutorialSafeSpotShown())
        {
            MapStateModel.SetTutorialSafeSpotShown();
            StartUnsequencedStep(TutorialStep.SAFE_SPOT_1);
        }
            
    }
    private void OnPatronBlockingStarted(Patron patron)
    {
      if (this.currentLevelType != TutorialLevel.TutorialLevelType.NO_FOOD)
        return;
      // The first blocking patron becomes the arrow target for NO_FOOD_STEP_1. After that step,
      // the unsequenced no-food hint is shown once.
      if (!this.isFinishedStep(TutorialLevel.TutorialStep.NO_FOOD_STEP_1))
      {
        this.patronPos = patron.transform;
        this.StartNextStep();
      }
      else
      {
        if (this.isFinishedUnsequencedStep(TutorialLevel.TutorialStep.UNSEQUENCED_STEP_NO_FOOD))
          return;
        this.StartUnsequencedStep(TutorialLevel.TutorialStep.UNSEQUENCED_STEP_NO_FOOD);
      }
    }

    private void OnTutorialLevelAnimInFinised()
    {
    }

    private void OnTutorialLevelAnimOutFinised()
    {
    }

    /// <summary>
    /// The level's tutorial type, as set by the level config. It selects which signal handlers
    /// react.
    /// </summary>
    public enum TutorialLevelType {
        NONE,
        MAIN,
        ANGER,
        TIMER,
        SUMMON_TOM,
        INTRODUCING_POWERUP,
        STOP_LEAVING,
        HUNGER,
        HEARTS,
        POWERUP_ODIE,
        NO_FOOD,
        BEAM
    }


    /// <summary>
    /// Tutorial step identifiers. The order of sequenced steps comes from the level config list,
    /// not from the order of this enum. NONE marks that no step is active.
    /// </summary>
    public enum TutorialStep {
        NONE,
        MAIN_STEP_1,
        TIMER_STEP_1,
        BEAM_1,
        BEAM_2,
        BEAM_3,
        BEAM_4,
        ANGER_STEP_1,
        ANGER_STEP_2,
        ANGER_STEP_3,
        INTRODUCING_POWERUP_STEP_1,
        INTRODUCING_POWERUP_STEP_2,
        SUMMON_TOM_STEP_1,
        SUMMON_TOM_STEP_2,
        NO_FOOD_STEP_1,
        STOP_LEAVING_STEP_1,
        STOP_LEAVING_STEP_2,
        POWERUP_ODIE_STEP_1,
        HEARTS_1,
        HUNGER_STEP_1,
        UNSEQUENCED_STEP_WARNING,
        UNSEQUENCED_STEP_RED_BEAM,
        UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY,
        UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY,
        UNSEQUENCED_STEP_NO_FOOD,
        UNSEQUENCED_STEP_LEAVING,
        REMINDER_TIME_BELOW_TUT_LIMIT,
        REMINDER_LEVEL_FAILED_DUE_TIME_OUT,
        MAIN_STEP_2,
        MAIN_STEP_3,
        MAIN_STEP_4,
        SAFE_SPOT_1,
    }

    /// <summary>
    /// Signature for the per-frame callbacks chained in updater.
    /// </summary>
    private delegate void Updater();
}
