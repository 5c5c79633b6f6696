/*
 * Drives the in-level HUD of a Unity scene: score and star bar, level timer, hunger (cheat) bar,
 * power-up drain bar, summon button, objective banner and fail text. It also opens level modals
 * (pause, revive, end screen, quit, mystery box) through the modality manager. Start swaps map
 * popups out of the object pool for level ones, sets up mode-specific visuals and subscribes
 * handlers to injected signals, which OnDestroy unsubscribes. Per-frame effects such as the
 * objective banner countdown, the timer and hunger blinking and the coin fade run through the
 * updater delegate, which Update invokes every frame. Handlers add and remove these effects as
 * game state changes, and most of them read shared state from Game.game, such as the level, its
 * mode and the current state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;
using Sirenix.OdinInspector;
using System.Linq;
using Map = CustomSoundMapping.Map;

/// <summary>
/// Besides the signals wired in Start, the AddListeners and RemoveListeners overrides extend the
/// base GameView hooks with the dance-started, dance-ended and player-caught signals.
/// </summary>
public class LevelUI : GameView
{
	/// <summary>
	/// Injected signals and services follow. Start, Awake and AddListeners subscribe to some of the
	/// signals, and this class dispatches others itself, such as endScreenModalStarted,
	/// levelTogglePause and reviveModalStarted.
	/// </summary>
	[Inject]
	public TomDanceStarted TomDanceStarted { get; set; }

	[Inject]
	public TomDanceEnded TomDanceEnded { get; set; }

	[Inject]
	public Caught PlayerCaught { get; set; }

	[Inject]
	public BriefingStarted briefingStarted { get; set; }

	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }

	[Inject]
	public LevelTimerUpdated levelTimerUpdated { get; set; }

	[Inject]
	public ShowEndScreen showEndScreen { get; set; }

	[Inject]
	public ScoreChanged scoreChanged { get; set; }

	[Inject]
	public LevelInitialized levelInitialized { get; set; }

	[Inject]
	public GameplayStarted gameplayStarted { get; set; }

	[Inject]
	public StarEarned starEarned { get; set; }

	[Inject]
	public LevelTogglePause levelTogglePause { get; set; }

	[Inject]
	public ReviveModalStarted reviveModalStarted { get; set; }

	[Inject]
	public ReviveStart reviveStart { get; set; }

	[Inject]
	public ReviveSuccess reviveSuccess { get; set; }

	[Inject]
	public PowerUpStarted powerUpStarted { get; set; }

	[Inject]
	public PowerUpFinished powerUpFinished { get; set; }

	[Inject]
	public PowerUpBlink powerupBlink { get; set; }

	[Inject]
	public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }

	[Inject]
	public TomPowerupPicked tomPowerupPicked { get; set; }

	[Inject]
	public TomRunStarted tomRunStarted { get; set; }

	[Inject]
	public TomDanceEnded tomDanceEnded { get; set; }

	[Inject]
	public EndScreenModalStarted endScreenModalStarted { get; set; }

	[Inject]
	public AngryPatronsNewCount angryPatronsNewCount { get; set; }

	[Inject]
	public PausePanelModalOpen pausePanelModalOpen { get; set; }

	[Inject]
	public PausePanelModalStarted pausePanelModalStarted { get; set; }

	[Inject]
	public LevelEndAnimationsStarted levelEndAnimationsStarted { get; set; }

	[Inject]
	public LevelRestart levelRestart { get; set; }

	[Inject]
	public LevelRetry levelRetry { get; set; }

	[Inject]
	public LevelWon levelWon { get; set; }

	[Inject]
	public LevelFailed levelFailed { get; set; }

	[Inject]
	public FeedingStarted feedingStarted { get; set; }

	[Inject]
	public FeedingEnded feedingEnded { get; set; }

	[Inject]
	public HungerChanged hungerChange { get; set; }

	[Inject]
	public LevelDropSoftCurrency levelDropSoftCurrency { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public SetupTutorialInLevel setupTutorialInLevel { get; set; }

	[Inject]
	public TutorialStepStarted tutorialStepStarted { get; set; }

	[Inject]
	public TutorialStepFinished tutorialStepFinished { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public MapConfigModel mapConfigModel { get; set; }

	[Inject]
	public LevelConfigModel levelConfigModel { get; set; }

	[Inject]
	public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

	[Inject]
	public TomDanceUpdate tomDanceUpdate { get; set; }

	[Inject]
	public PreLevelPopupBoosterOpened PreLevelPopupBoosterOpened { get; set; }

	[Inject]
	public ModalPrelevelBoosterStarted ModalPrelevelBoosterStarted { get; set; }

	[Inject]
	public PhaseCompleted PhaseCompleted { get; set; }

	[Inject]
	public IModalityManager modalityManager { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }

	[Inject]
	public ObjectPool objectPool { get; set; }

	[Inject]
	public OutroIn outroIn { get; set; }

	[Inject]
	public QuitAppModalOpen quitAppModalOpen { get; set; }

	[Inject]
	public QuitAppModalStarted quitAppModalStarted { get; set; }

	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public GeneralServices generalServices { get; set; }

	//UI Elements

	private delegate void Updater();

	public Animator objectiveMsgAnimator;
	public Text objectiveMsgText1;
	public Image objectiveMsgIcon1;
	public Text objectiveMsgText2;
	public Image objectiveMsgIcon2;

	public Text levelTimer;
	public Text scoreText;
	public Image clockFrozen;
	public GameObject scoreCounter;
	public Image scoreCounterIco;
	public GameObject angryCounter;
	public GameObject timerCounter;
	public GameObject cheatBar;
	public GameObject cheatBarSliderPointer;
	public Image cheatBarFrozen;
	public Image cheatBarFace;
	/// <summary>
	/// Indexed by OnHungerChange with values 0 to 2 while the hunger fraction stays between 0 and
	/// 1, so it needs at least three sprites.
	/// </summary>
	public Sprite[] CheatBarFaces;
	public GameObject angermanagmentBar;
	public Image angermanagementX;

	public Text failCauseText;
	public Image scoreBarFill;
	public Image scoreBarBg;
	public GameObject scoreBarStars;
	public Sprite starOnSprite;
	public Sprite starOffSprite;
	public Text powerUpCounter;

	public GameObject distractButton;
	public GameObject tomButton;
	public GameObject tammyButton;
	public GameObject tomDark;
	public GameObject tammyDark;
	public Image powerupBar;
	public Button powerUpButton;
	public Image powerUpBarFill;
	public Image powerUpBarIcon;

	public RectTransform distractBar;

	public Sprite powerupIcoInvisibiltySprite;
	public Sprite powerupIcoOdieSprite;
	public Sprite powerupIcoPookieSprite;
	public Sprite powerupIcoTimeFreezeSprite;
	public Sprite powerupIcoLasagnaSprite;
	public Sprite powerupIcoTomSprite;

	public Sprite objectiveIconBasic;
	public Sprite objectiveIconBasicTut;
	public Sprite objectiveIconAngerManagement;
	public Sprite objectiveIconHaircuts;
	public Sprite objectiveIconBellyRumbleTom;
	public Sprite objectiveIconBellyRumbleTammy;
	public Sprite objectiveIconFirstToFinish;
	public Sprite objectiveIconModeNowhereToRun;
	public Sprite objectiveIconRiot;

	public Button winDebugButton;
	public Button loseDebugButton;

	/// <summary>
	/// OnClickHandlerPowerUp makes these non-interactable and OnTomDanceEnded makes them
	/// interactable again.
	/// </summary>
	public List<Button> DistractButtons = new List<Button>();

	public Text dropSoftCurrencyText;
	public Image dropSoftCurrencyIcon;

	public GameObject dropSoftCurrency;
	public LevelProgressController LevelProgress;
	public LevelObjectiveController ObjectiveProgress;
	public Text angryCounterText;
	public GameObject feedBar;

	public Button pauseButton;

	/// <summary>
	/// Last patron shown in the feed bubble. OnFeedingStarted compares against it to decide whether
	/// the bubble must restart, and OnLevelInitialized clears it.
	/// </summary>
	public Patron oldPatron;

	/// <summary>
	/// Filled once in OnLevelInitialized with the star children of scoreBarStars. RestartProgresBar
	/// rescales their first child.
	/// </summary>
	private List<GameObject> stars = new List<GameObject>();
	/// <summary>
	/// Multicast per-frame callback. Each effect is added with -= then += so it is never subscribed
	/// twice, and it removes itself when finished.
	/// </summary>
	private Updater updater;
	/// <summary>
	/// Minimum drop in seconds before DrainPowerUpBar redraws the fill width.
	/// </summary>
	private float powerUpStepOfRefresh = 0.15f;
	private float powerUpTime;
	private float currnetPowerUpTime;
	private float previusPowerUpTime;
	private float powerUpFillFullWidth;
	private float scoreBarWidth;
	private float delayBeforeAnimOutObjectiveMsg;
	private bool starsOnProgressBarInitialized;
	private bool summonTomAlreadyIntroduced;
	/// <summary>
	/// Image of the visible summon button, whose fillAmount OnDanceTimeUpdate drives.
	/// </summary>
	private Image sammonImageForFill;
	private bool lastSec = false;
	private Image blinkingBackGround;
	/// <summary>
	/// Holds the original color of whichever bar is blinking, captured when blinking begins, so the
	/// blink can restore it.
	/// </summary>
	private Color blue;
	private float fadeTime = 0;
	/// <summary>
	/// Divisor for fadeTime. It grows by one each time s reaches it, which shortens each later
	/// blink. Reset to 2 when a blink effect stops.
	/// </summary>
	private float numberOfBlinks = 2f;
	private Vector3 zeroV;
	private Vector3 oneV;
	private float timePass;
	private float fadeInSpeed = 1f;
	private bool timeIsZERO;
	/// <summary>
	/// Count of completed blink cycles, shared by the timer and hunger blink effects.
	/// </summary>
	private int s = 0;
	private int pcounter = 0;
	private bool enableHalfscoreSign;
	private bool tomIsSelected;
	/// <summary>
	/// Chosen in Start by game mode; BlinkFrozenClock toggles it.
	/// </summary>
	private Image frozenMeterVisual;

	public Animator scoreBarAnimator;
	/// <summary>
	/// Caps how many gears HungerBlinkingRed counts; s stops increasing once it exceeds this value.
	/// </summary>
	private int maxGear = 5;

	public GameObject outroImage;
	private Vector3 sliderPointerPos = new Vector3(0, 0, 0);
	public Button PauseButton;
	private float cheatBarSliderMinValue = 17.5f; //17.5
	private float cheatBarSliderRange = 164; // 181.5 - 17.5
	private int cheatBarImageIndex = 0;
	private float cheatBarPercent;
	private int currentCheatBarImageIndex = 0;
	private float timeBetweenGear = 0;
	private float blinkCurrentTime = 0;
	private float blinkTime = 0.1f;
	private bool isFrozenClockBlinking = false;

	/// <summary>
	/// Virtual function used by derived classes for initialization functionality. Called once before the start function.
	/// </summary>
	protected override void Awake()
	{
		// Base GameView setup runs before this class's own initialization.
		base.Awake();

		// Item services are initialized here, ahead of the SummonTom quantity queries made in
		// Start and in the handlers.
		itemServices.Init();

		// Subscribed in Awake rather than Start, so this handler is already listening before Start
		// runs.
		setupTutorialInLevel.AddListener(OnSetupTutorialInLevel);
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// Cached vectors reused by RefreshSummonButtonElements.
		zeroV = Vector3.zero;
		oneV = Vector3.one;

		ObjectiveProgress.Initialize();

		// Delete all modals from the pool
		foreach (string mapPopup in GameDefinitions.modalityPopupsForPoolMap)
		{
			// Map popups are dropped by key. Level popups are then added with one instance each,
			// and only if they are absent, so reloading the level adds no duplicate pool entries.
			objectPool.RemoveFromPool(mapPopup);
		}

		// Add the level modals to the pool
		foreach (string levelPopup in GameDefinitions.modalityPopupsForPoolLevel)
		{
			// Verify if popup is already in pool and add it if not
			if (!objectPool.IsInPool(levelPopup))
			{
				objectPool.AddToPool(levelPopup, 1);
			}
		}

		scoreText.text = "0";

		// Event mode hides the whole score bar, meaning the parent of the fill image.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			scoreBarFill.transform.parent.gameObject.SetActive(false);
		}

		// Modes that show the hunger bar freeze-blink the cheat bar overlay; all other modes blink
		// the clock overlay.
		if (Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			frozenMeterVisual = cheatBarFrozen;
		}
		else
		{
			frozenMeterVisual = clockFrozen;
		}
		// Empty keeps updater non-null, so Update can invoke it even after every effect has
		// removed itself.
		updater += Empty;

		// The level with id "1" hides the pause button altogether.
		if (Game.game.level.id == "1")
		{
			pauseButton.gameObject.SetActive(false);
		}

		// Choosing Tom shows the Tammy summon button and hides Tom's, and the reverse.
		// sammonImageForFill then points at whichever button is visible.
		tomIsSelected = GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM;
		tomButton.SetActive(!tomIsSelected);
		tomDark.SetActive(!tomIsSelected);
		tammyButton.SetActive(tomIsSelected);
		tammyDark.SetActive(tomIsSelected);
		sammonImageForFill = !tomIsSelected ? tomButton.GetComponent<Image>() : tammyButton.GetComponent<Image>();
		objectiveSlideInFinished.AddListener(OnObjectiveSlideInFinished);
		// Full width is captured once. All power-up fill widths are fractions of it.
		powerUpFillFullWidth = powerUpBarFill.rectTransform.GetWidth();

		// Each subscription here has a matching removal in OnDestroy. A handler added here but not
		// removed there would stay attached to the signal after this view is destroyed.
		briefingStarted.AddListener(OnBriefingStarted);
		levelTimerUpdated.AddListener(OnTimerUpdated);
		levelInitialized.AddListener(OnLevelInitialized);
		gameplayStarted.AddListener(OnGameplayStarted);
		showEndScreen.AddListener(OnShowEndScreen);
		scoreChanged.AddListener(OnScoreChanged);
		starEarned.AddListener(OnStarEarned);
		powerUpStarted.AddListener(OnPowerUpStarted);
		powerUpFinished.AddListener(OnPowerUpFinished);
		tomRunStarted.AddListener(OnTomRunStarted);
		tomDanceEnded.AddListener(OnTomDaceEnd);
		reviveStart.AddListener(OnReviveStart);
		reviveSuccess.AddListener(OnReviveSuccess);
		angryPatronsNewCount.AddListener(OnAngryCounterUpdated);
		powerUpTimerUpdated.AddListener(OnPowerUpTimerUpdated);
		levelEndAnimationsStarted.AddListener(OnLevelEndAnimationsStarted);
		levelRestart.AddListener(OnLevelRestart);
		levelRetry.AddListener(OnLevelRetry);
		levelWon.AddListener(OnLevelWon);
		levelFailed.AddListener(OnLevelFailed);
		feedingStarted.AddListener(OnFeedingStarted);
		feedingEnded.AddListener(OnFeedingEnded);
		hungerChange.AddListener(OnHungerChange);
		levelDropSoftCurrency.AddListener(OnLevelDropSoftCurrency);
		tutorialStepStarted.AddListener(OnTutorialStepStarted);
		tutorialStepFinished.AddListener(OnTutorialStepFinished);
		powerupBlink.AddListener(OnPowerBlink);
		modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
		pausePanelModalOpen.AddListener(OnPausePanelModalOpen);
		outroIn.AddListener(OnOutroIn);
		tomDanceUpdate.AddListener(OnDanceTimeUpdate);
		quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
		PhaseCompleted.AddListener(OnPhaseCompleted);
		PreLevelPopupBoosterOpened.AddListener(OnPreLevelPopupBoosterOpened);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		briefingStarted.RemoveListener(OnBriefingStarted);
		objectiveSlideInFinished.RemoveListener(OnObjectiveSlideInFinished);
		levelTimerUpdated.RemoveListener(OnTimerUpdated);
		levelInitialized.RemoveListener(OnLevelInitialized);
		gameplayStarted.RemoveListener(OnGameplayStarted);
		showEndScreen.RemoveListener(OnShowEndScreen);
		scoreChanged.RemoveListener(OnScoreChanged);
		starEarned.RemoveListener(OnStarEarned);
		powerUpStarted.RemoveListener(OnPowerUpStarted);
		powerUpFinished.RemoveListener(OnPowerUpFinished);
		tomRunStarted.RemoveListener(OnTomRunStarted);
		tomDanceEnded.RemoveListener(OnTomDaceEnd);
		reviveStart.RemoveListener(OnReviveStart);
		reviveSuccess.RemoveListener(OnReviveSuccess);
		angryPatronsNewCount.RemoveListener(OnAngryCounterUpdated);
		powerUpTimerUpdated.RemoveListener(OnPowerUpTimerUpdated);
		levelEndAnimationsStarted.RemoveListener(OnLevelEndAnimationsStarted);
		levelWon.RemoveListener(OnLevelWon);
		levelRestart.RemoveListener(OnLevelRestart);
		levelRetry.RemoveListener(OnLevelRetry);
		levelFailed.RemoveListener(OnLevelFailed);
		feedingStarted.RemoveListener(OnFeedingStarted);
		feedingEnded.RemoveListener(OnFeedingEnded);
		hungerChange.RemoveListener(OnHungerChange);
		levelDropSoftCurrency.RemoveListener(OnLevelDropSoftCurrency);
		// This removal pairs with the subscription made in Awake.
		setupTutorialInLevel.RemoveListener(OnSetupTutorialInLevel);
		tutorialStepStarted.RemoveListener(OnTutorialStepStarted);
		tutorialStepFinished.RemoveListener(OnTutorialStepFinished);
		powerupBlink.RemoveListener(OnPowerBlink);
		modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
		pausePanelModalOpen.RemoveListener(OnPausePanelModalOpen);
		outroIn.RemoveListener(OnOutroIn);
		tomDanceUpdate.RemoveListener(OnDanceTimeUpdate);
		quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
		PhaseCompleted.RemoveListener(OnPhaseCompleted);
		PreLevelPopupBoosterOpened.RemoveListener(OnPreLevelPopupBoosterOpened);
	}

	/// <summary>
	/// Adds the listeners.
	/// </summary>
	protected override void AddListeners()
	{
		base.AddListeners();
		TomDanceStarted.AddListener(OnTomDanceStarted);
		TomDanceEnded.AddListener(OnTomDanceEnded);
		PlayerCaught.AddListener(OnPlayerCaught);
	}

	/// <summary>
	/// Removes the listeners.
	/// </summary>
	protected override void RemoveListeners()
	{

		base.RemoveListeners();
		TomDanceStarted.RemoveListener(OnTomDanceStarted);
		TomDanceEnded.RemoveListener(OnTomDanceEnded);
		PlayerCaught.RemoveListener(OnPlayerCaught);
	}

	private void OnTomDanceEnded()
	{
		// Distract buttons become usable again once the dance started by OnClickHandlerPowerUp has
		// ended.
		DistractButtons.ForEach(button => button.interactable = true);
	}

	private void OnTomDanceStarted()
	{

	}

	private void OnPlayerCaught()
	{
		// PauseButton is a separate serialized field from pauseButton and is null-checked before
		// use, here and in OnReviveSuccess.
		if (PauseButton != null)
		{
			PauseButton.interactable = false;
		}

	}

	private void Empty() { }

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Runs every effect currently subscribed, plus Empty.
		updater();
	}

	private void RefreshSummonButtonElements()
	{
		powerUpCounter.gameObject.transform.localScale = zeroV;
		powerUpCounter.gameObject.transform.localScale = oneV;

		tomDark.gameObject.transform.localScale = zeroV;
		tomDark.gameObject.transform.localScale = oneV;

		tammyDark.gameObject.transform.localScale = zeroV;
		tammyDark.gameObject.transform.localScale = oneV;

		tomButton.gameObject.transform.localScale = zeroV;
		tomButton.gameObject.transform.localScale = oneV;

		tammyButton.gameObject.transform.localScale = zeroV;
		tammyButton.gameObject.transform.localScale = oneV;
	}

	private void RefreshSummonButton()
	{
		// The counter label shows the current SummonTom inventory quantity.
		pcounter = itemServices.GetQuantityForItem("SummonTom");
		powerUpCounter.text = pcounter.ToString();
		RefreshSummonButtonElements();
	}

	private void WaitToStartAnimOutObjectiveMsg()
	{
		// While this flag is set the countdown is frozen; the remaining delay is kept and resumes
		// when the flag clears.
		if (Game.game.blockAnimOutObjectiveMsgTimer)
		{
			return;
		}

		// Example: a 3 second delay at 60 fps takes about 180 frames to reach zero.
		delayBeforeAnimOutObjectiveMsg -= Time.deltaTime;
		if (delayBeforeAnimOutObjectiveMsg <= 0)
		{
			// Unsubscribing before triggering makes the out animation and the close sound fire
			// only once.
			updater -= WaitToStartAnimOutObjectiveMsg;
			objectiveMsgAnimator.SetTrigger("AnimationOut");
			Game.game.objectiveMsgAnimInFinished = false;
			soundManager.PlaySound(Map.ObjectiveClose);
		}
	}

	private void StartEndScreenAnimationIn(Game.LevelEndCause levelEndCause)
	{
		// The end screen modal is added first, then endScreenModalStarted is dispatched with the
		// cause that ended the level.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/EndScreen", IModalMaskType.Masked), true, false);
		endScreenModalStarted.Dispatch(levelEndCause);
	}

	private void OnOutroIn()
	{
		outroImage.gameObject.SetActive(true);
	}

	public void OnClickOutro()
	{
		// Load the map
		LevelLoader.LoadMap();
	}

	private void EnableDisablePowerupButton(bool status)
	{
		RefreshSummonButton();

		// Level ids below 2 always hide the distract button, whatever the inventory. The id must
		// parse as an integer, otherwise int.Parse throws FormatException.
		if (int.Parse(Game.game.level.id) < 2)
		{
			status = false;
		}

		distractButton.SetActive(status);


	}

	private void OnTomRunStarted()
	{

	}

	private void OnTomDaceEnd()
	{
		RefreshSummonButton();

		// After a dance the distract button stays only while at least one SummonTom remains.
		EnableDisablePowerupButton(itemServices.GetQuantityForItem("SummonTom") > 0);
	}

	private void DisableAndResetPowerUpTimer()
	{
		// Hides the bar and refills it to full width. Current and previous times restart from
		// powerUpTime, so it must already hold the intended duration.
		powerUpBarFill.transform.parent.gameObject.SetActive(false);
		powerUpBarFill.rectTransform.SetWidth(powerUpFillFullWidth);
		currnetPowerUpTime = powerUpTime;
		previusPowerUpTime = currnetPowerUpTime;
	}

	private void DrainPowerUpBar()
	{
		// Frame-time countdown. Example: with powerUpTime 10 and 7 seconds left, the fill is drawn
		// at 70% of the full width.
		currnetPowerUpTime -= Time.deltaTime;

		if (currnetPowerUpTime <= 0)
		{
			DisableAndResetPowerUpTimer();
		}

		// Width is redrawn only after time has fallen more than 0.15 s since the last redraw, so
		// the bar moves in small steps rather than every frame.
		if (previusPowerUpTime - currnetPowerUpTime > powerUpStepOfRefresh)
		{
			float coef = currnetPowerUpTime / powerUpTime;
			float newWidth = powerUpFillFullWidth * coef;
			powerUpBarFill.rectTransform.SetWidth(newWidth);
			previusPowerUpTime = currnetPowerUpTime;
		}
	}

	private void RestartProgresBar()
	{
		// Empties the score fill and restores every placed star to unit scale for a fresh
		// briefing.
		scoreBarFill.rectTransform.SetWidth(0);

		for (int i = 0; i < stars.Count; i++)
		{
			Image starImage = stars[i].transform.GetChild(0).gameObject.GetComponent<Image>();
			starImage.transform.localScale = Vector3.one;
		}
	}

	private void DisappearingDropSoftCurrency()
	{
		// Per-frame, not time-based. Each frame moves the popup up 5 units and lowers alpha by
		// 0.009, so from alpha 1 it takes about 112 frames to go below zero, after which the next
		// call removes this effect.
		if (dropSoftCurrencyIcon.color.a >= 0)
		{
			Vector3 dspos = dropSoftCurrency.transform.localPosition;
			dspos.y += 5;
			dropSoftCurrency.transform.localPosition = dspos;

			Color color = dropSoftCurrencyIcon.color;
			color.a = color.a - 0.009f;

			Color textcolor = dropSoftCurrencyText.color;
			textcolor.a = textcolor.a - 0.009f;

			dropSoftCurrencyIcon.color = color;
			dropSoftCurrencyText.color = textcolor;

		}
		else
		{
			updater -= DisappearingDropSoftCurrency;
		}
		return;

	}
	//BRIEFING
	public void OnBriefingStarted()
	{
		// The progress bar resets before the objective banner slides in.
		// OnObjectiveSlideInFinished later starts the countdown to slide it out.
		RestartProgresBar();
		objectiveMsgAnimator.SetTrigger("AnimationIn");
		soundManager.PlaySound(Map.ObjectiveAppear);
	}

	//END LEVEL SUCCEEDED
	public void OnClickHandlerWin()
	{
		// Debug win: forces three stars and max score, switches the match to Won, dispatches
		// levelWon and then opens the end screen with cause WIN.
		Game.game.levelData.currentStarIndex = 3;

		Game.game.mealsEaten = Game.game.levelData.maxScore;
		Game.game.score = Game.game.levelData.maxScore;
		Game.game.SwitchMatchStatus(MatchStatus.Won);

		Game.game.StartEndEffectForDebugWin();
		levelWon.Dispatch(true);
		StartEndScreenAnimationIn(Game.LevelEndCause.WIN);

		soundManager.PlaySound(Map.MenuTap);
	}

	//END LEVEL FAILED
	public void OnClickHandlerLose()
	{
		// Debug lose: opens the end screen first, then dispatches levelFailed with cause QUIT.
		StartEndScreenAnimationIn(Game.LevelEndCause.QUIT);
		levelFailed.Dispatch(Game.LevelEndCause.QUIT);

		soundManager.PlaySound(Map.MenuTap);
	}

	public void OnClickHandlerPause()
	{
		soundManager.PlaySound(Map.MenuTap);
		// Logs the pause entry to analytics before the pause modal opens.
		analytics.OptionsEnteredEvent("Enter", "Pause");
		OpenPauseDialog();
	}

	public void OnClickHandlerPowerUp()
	{
		// Spends a SummonTom only when the inventory has one, and locks the distract buttons until
		// OnTomDanceEnded.
		pcounter = itemServices.GetQuantityForItem("SummonTom");
		if (pcounter > 0)
		{
			DistractButtons.ForEach(button => button.interactable = false);

			itemServices.SpendSummonTom();
			tomPowerupPicked.Dispatch();
		}
	}

	private void OpenPauseDialog()
	{
		// Adds the masked pause modal, signals that it started, then dispatches levelTogglePause
		// with true.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/PausePanel", IModalMaskType.Masked), true, false);
		pausePanelModalStarted.Dispatch();
		levelTogglePause.Dispatch(true);
	}

	private void TryOpenPauseDialog()
	{
		// The pause modal opens on focus or pause changes only outside the editor, and only when
		// the game is not already paused. It is also skipped after the pre-level booster video
		// button is clicked and in the end-animation, end-screen, revive or pre-booster states.
		if(!Application.isEditor && //We are disable paused pop up on editor
			!Game.game.preLevelBoosterRVClicked &&
			Game.game.isPaused == false &&
			Game.game.state != Game.State.PLAYING_END_ANIMATIONS &&
			Game.game.state != Game.State.SHOWING_ENDSCREEN &&
			Game.game.state != Game.State.WAITING_FOR_REVIVE &&
			Game.game.state != Game.State.SHOWING_PRE_BOOSTER)
		{
			OpenPauseDialog();
		}
	}

	/// <summary>
	/// Called for both gaining and losing focus. The isPaused guard in TryOpenPauseDialog stops the
	/// modal from being opened twice.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		TryOpenPauseDialog();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		TryOpenPauseDialog();
	}

	private void OnLevelInitialized(LevelData levelData)
	{
		// Clears the remembered patron so the first feeding of the level restarts the feed bubble.
		oldPatron = null;
		scoreText.text = Game.game.mealsEaten.ToString();
		scoreBarFill.rectTransform.SetWidth(0);

		powerUpTime = levelData.powerUpTime;
		// powerUpTime must be set before the reset, because the reset copies it into the current
		// and previous times.
		DisableAndResetPowerUpTimer();

		// Level id "1" starts hiding the objective banner almost at once; other levels use the
		// delay configured for the level.
		if (levelData.config.id == "1")
		{
			delayBeforeAnimOutObjectiveMsg = 0.1f;
		}
		else
		{
			delayBeforeAnimOutObjectiveMsg = levelData.delayBeforeAnimOutObjectiveMsg;
		}

		failCauseText.gameObject.SetActive(false);

		GameDefinitions.GameModes gameMode = Game.game.levelData.config.gameMode;

		// Basic mode shows a single objective line, 210 high; other modes add a second line and
		// icon, 335 high.
		objectiveMsgAnimator.gameObject.GetComponent<RectTransform>().SetHeight((gameMode == GameDefinitions.GameModes.BASIC) ? 210 : 335);
		objectiveMsgText2.gameObject.SetActive(gameMode != GameDefinitions.GameModes.BASIC);

		string tempString = string.Empty;
		// Line one always uses the BASIC template, filled with the one-star score; the
		// mode-specific template goes on line two.
		GameDefinitions.objectives.TryGetValue(GameDefinitions.GameModes.BASIC, out tempString);
		objectiveMsgText1.text = string.Format(tempString, Game.game.level.oneStarScore);

		if (gameMode == GameDefinitions.GameModes.COMPLETE_X_GRAFFITI)
		{
			objectiveMsgText2.text = string.Format(GameDefinitions.objectives[gameMode], Game.game.level.minFinishedPhases);
		}
		else if (gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS)
		{
			objectiveMsgText2.text = string.Format(GameDefinitions.objectives[gameMode], Game.game.level.minAngeredClients);
		}

		// The main tutorial replaces line one with fixed text.
		if (Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.MAIN)
		{
			objectiveMsgText1.text = "Complete your first graffiti!";
		}

		switch (gameMode)
		{
			case GameDefinitions.GameModes.BASIC:
				Debug.Log("Basic Mode");
				// In basic mode the timer controller follows whether the timer counter is active
				// in the hierarchy; OnSetupTutorialInLevel may already have hidden it.
				if (timerCounter.gameObject.activeInHierarchy)
				{
					ObjectiveProgress.EnableController(ObjectiveType.Timer);
					ObjectiveProgress.EnableFrozenTimer(false);
				}
				else
				{

					ObjectiveProgress.DisableController(ObjectiveType.Timer);
				}
				objectiveMsgIcon1.sprite = (Game.game.level.tutorialType == TutorialLevel.TutorialLevelType.MAIN) ? objectiveIconBasicTut : objectiveIconBasic;
				break;

			case GameDefinitions.GameModes.ANGER_MANAGEMENT:
				ObjectiveProgress.EnableController(ObjectiveType.Timer);
				ObjectiveProgress.EnableFrozenTimer(false);
				ObjectiveProgress.EnableController(ObjectiveType.NoAnger);
				objectiveMsgIcon2.sprite = objectiveIconAngerManagement;
				angermanagmentBar.SetActive(false);
				break;

			case GameDefinitions.GameModes.COMPLETE_X_GRAFFITI:
				Debug.Log("Enable HaircutCount");
				ObjectiveProgress.EnableController(ObjectiveType.Timer);
				ObjectiveProgress.EnableFrozenTimer(false);
				ObjectiveProgress.EnableController(ObjectiveType.FullHair);
				// Counters start at "0/target" and are then updated by OnPhaseCompleted or
				// OnAngryCounterUpdated.
				ObjectiveProgress.SetHaircutCount("0" + "/" + Game.game.level.minFinishedPhases);
				objectiveMsgIcon2.sprite = objectiveIconHaircuts;
				break;

			case GameDefinitions.GameModes.BELLY_RUMBLE:
				ObjectiveProgress.EnableController(ObjectiveType.KeepCutting);
				ObjectiveProgress.DisableController(ObjectiveType.Timer);
				// Belly rumble replaces the timer with the hunger meter, starting full at 1.
				ObjectiveProgress.SetKeepCuttingProgress(1);
				objectiveMsgIcon2.sprite = (GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM) ? objectiveIconBellyRumbleTammy : objectiveIconBellyRumbleTom;
				timerCounter.SetActive(false);
				break;

			case GameDefinitions.GameModes.FIRST_TO_FINISH:
				ObjectiveProgress.EnableController(ObjectiveType.Timer);
				ObjectiveProgress.EnableFrozenTimer(false);
				ObjectiveProgress.EnableController(ObjectiveType.StopThem);
				objectiveMsgIcon2.sprite = objectiveIconFirstToFinish;
				scoreCounterIco.sprite = objectiveIconFirstToFinish;
				break;

			case GameDefinitions.GameModes.NOWHERE_TO_RUN:
				objectiveMsgIcon2.sprite = objectiveIconModeNowhereToRun;
				break;

			case GameDefinitions.GameModes.ANGER_X_CLIENTS:
				ObjectiveProgress.EnableController(ObjectiveType.Timer);
				ObjectiveProgress.EnableFrozenTimer(false);
				ObjectiveProgress.EnableController(ObjectiveType.Anger);
				ObjectiveProgress.SetAngerCount("0" + "/" + Game.game.level.minAngeredClients);
				objectiveMsgIcon2.sprite = objectiveIconRiot;
				angryCounter.SetActive(false);
				// The hidden angry counter text tracks the total patron count, while the objective
				// controller tracks the minAngeredClients target.
				angryCounterText.text = "0" + "/" + Game.game.level.patrons.Count;
				break;
			case GameDefinitions.GameModes.EVENT_MODE:
				objectiveMsgIcon2.sprite = objectiveIconModeNowhereToRun;
				timerCounter.SetActive(false);
				cheatBar.SetActive(true);
				break;

		}

		// Needs at least three entries in pointsUntilNextStar.
		LevelProgress.Initialize(levelData.pointsUntilNextStar[0], levelData.pointsUntilNextStar[1], levelData.pointsUntilNextStar[2]);
		objectiveMsgIcon2.gameObject.SetActive(gameMode != GameDefinitions.GameModes.BASIC);


		// Star offsets are added to the stars' existing positions, so the flag keeps a repeat
		// initialization from shifting them again. Example: a 500 wide background gives 464 after
		// the 7.2% trim; with maxScore 40 each point is 11.6 units, so a star at 10 points moves
		// 116.
		if (!starsOnProgressBarInitialized)
		{
			scoreBarWidth = scoreBarBg.rectTransform.GetWidth();
			scoreBarWidth -= (scoreBarWidth * 0.072f);
			var scoreCoef = scoreBarWidth / levelData.maxScore;
			for (int i = 0; i < scoreBarStars.transform.childCount; i++)
			{
				Transform star = scoreBarStars.transform.GetChild(i);
				float starPosOffset = 0;
				// A final star with a threshold of 0 is placed one point past the previous star
				// instead of at the bar's start.
				if (i == scoreBarStars.transform.childCount - 1 && levelData.pointsUntilNextStar[i] == 0)
					starPosOffset = (levelData.pointsUntilNextStar[i - 1] + 1) * scoreCoef;
				else
					starPosOffset = levelData.pointsUntilNextStar[i] * scoreCoef;

				var spos = star.transform.localPosition;
				var ssmallpos = new Vector3(spos.x + starPosOffset, star.transform.localPosition.y, star.transform.localPosition.z);
				star.localPosition = ssmallpos;
				stars.Add(star.gameObject);
			}
			// This trim applies only to fill widths computed later; star positions were already
			// set from the untrimmed width.
			scoreBarWidth -= 15; // end at .9 stars
			starsOnProgressBarInitialized = true;
		}

		// Level id "2" turns the timer controller off after the mode switch, overriding any mode
		// that enabled it.
		if (levelData.config.id == "2")
		{
			ObjectiveProgress.DisableController(ObjectiveType.Timer);
		}
	}

	private void OnGameplayStarted()
	{
		// Check summon tom quantity
		EnableDisablePowerupButton(itemServices.GetQuantityForItem("SummonTom") > 0);

		EnableDisablePowerupButton(summonTomAlreadyIntroduced);
		pauseButton.interactable = true;
	}

	private void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
	{
		// The feed bubble is hidden before the end screen modal opens with the given cause.
		feedBar.SetActive(false);
		StartEndScreenAnimationIn(reasonForLevelEnd);
	}

	private void OnObjectiveSlideInFinished()
	{
		// Removing and re-adding keeps a single countdown even if the slide-in finishes more than
		// once.
		Game.game.objectiveMsgAnimInFinished = true;
		updater -= WaitToStartAnimOutObjectiveMsg;
		updater += WaitToStartAnimOutObjectiveMsg;
	}

	private void OnScoreChanged(int score, int maxScore)
	{
		// Fill and text use Game.game.mealsEaten rather than the score argument. Example: 20 of 40
		// gives coef 0.5, so the fill is half of scoreBarWidth.
		scoreText.text = Game.game.mealsEaten.ToString();
		float coef = Game.game.mealsEaten / (float)maxScore;
		float newWidth = coef * scoreBarWidth;
		scoreBarFill.rectTransform.SetWidth(newWidth);

		LevelProgress.SetLevelProgress(Game.game.mealsEaten);
	}

	private void OnStarEarned()
	{
		int starIndex = 0;
		if (starIndex == 0)
		{
			soundManager.PlaySound(Map.StarFeedBar1);
		}
		else if (starIndex == 1)
		{
			soundManager.PlaySound(Map.StarFeedBar2);
		}
		else if (starIndex == 2)
		{
			soundManager.PlaySound(Map.StarFeedBar3);
		}
	}

	private void OnTimerUpdated(int currentTime)
	{
		// Example: 125 seconds gives minutes 2 and seconds 5, displayed as "02:05".
		int minutes = currentTime / 60;
		int seconds = currentTime - minutes * 60;

		// The final five seconds count as the warning window, and zero ends the blink.
		timeIsZERO = currentTime == 0 ? true : false;
		lastSec = currentTime > 5 ? false : true;

		// With the initial numberOfBlinks of 2, fadeTime is 0.5.
		fadeTime = fadeInSpeed / numberOfBlinks;

		// Belly rumble and event modes have no visible clock, so their ticks leave the timer,
		// blinking and remaining time untouched.
		if (Game.game.level.gameMode != GameDefinitions.GameModes.BELLY_RUMBLE && Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE)
		{
			if (lastSec)
			{
				// Every tick inside the warning window plays the warning sound and keeps a single
				// blink effect subscribed.
				updater -= TimerCounterBlinkingRed;
				updater += TimerCounterBlinkingRed;
				soundManager.PlaySound(Map.LevelTimerWarning);
			}
			else
			{
				updater -= TimerCounterBlinkingRed;
			}

			Game.game.remainingTimeUntilEndLevel = currentTime;
			ObjectiveProgress.SetTimer(minutes, seconds);
			levelTimer.text = (minutes.ToString().PadLeft(2, '0')) + ":" + (seconds.ToString().PadLeft(2, '0'));
		}
	}

	private void TimerCounterBlinkingRed()
	{
		// The bar image and its original color are captured on the first frame of a blink.
		if (blinkingBackGround == null)
		{
			blinkingBackGround = timerCounter.GetComponent<Image>();
			blue = blinkingBackGround.color;
		}

		// Leaving the PLAYING state stops the blink, restores colors and resets the counters for
		// the next warning.
		if (Game.game.state != Game.State.PLAYING)
		{
			updater -= TimerCounterBlinkingRed;
			FadeToColor(blue);
			ObjectiveProgress.SetOriginalTimerColor();
			numberOfBlinks = 2f;
			s = 0;
			blinkingBackGround = null;
			return;
		}

		// Time advances 1.45 times faster than real time. With fadeTime 0.5, red lasts about 0.34
		// s and the original color about 0.34 s more before a cycle is counted.
		timePass += Time.deltaTime * 1.45f;

		if (fadeTime > timePass)
		{
			ObjectiveProgress.ChangeTimerColor(Color.black);
			FadeToColor(new Color(1, 0, 0, 1));
		}
		else if (fadeTime * 2 > timePass)
		{
			FadeToColor(blue);
			ObjectiveProgress.SetOriginalTimerColor();
		}
		else
		{
			timePass = 0f;
			s = s + 1;
		}
		// Once s reaches the divisor, the divisor grows, so the next OnTimerUpdated gives a
		// shorter fadeTime and faster blinks.
		if (s == numberOfBlinks)
			numberOfBlinks = numberOfBlinks + 1;

		if (timeIsZERO)
		{
			updater -= TimerCounterBlinkingRed;
			ObjectiveProgress.SetOriginalTimerColor();
			FadeToColor(blue);
			numberOfBlinks = 2f;
			s = 0;
			blinkingBackGround = null;
		}
	}

	public void FadeToColor(Color col)
	{
		// blinkingBackGround is cleared when a blink stops, so the call does nothing until the
		// next blink captures it again.
		if (blinkingBackGround)
			blinkingBackGround.color = col;
	}

	private void OnReviveStart(ModalPopupRevive.ReasonForRevive reasonForRevive, float reviveTime, bool showCacheButtonRevive)
	{
		// The masked revive modal is opened and receives the reason, the countdown and whether to
		// show the cache revive button.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/ReviveScreen", IModalMaskType.Masked), true, false);
		reviveModalStarted.Dispatch(reasonForRevive, reviveTime, showCacheButtonRevive);

		feedBar.SetActive(false);

		failCauseText.gameObject.SetActive(false);
		powerUpButton.interactable = false;
	}

	private void OnReviveSuccess(int lvl)
	{
		if(PauseButton != null)
		{
			PauseButton.interactable = true;
		}

		// A successful revive re-enables the power-up button; the distract button ends up shown or
		// hidden by summonTomAlreadyIntroduced.
		powerUpButton.interactable = true;
		EnableDisablePowerupButton(itemServices.GetQuantityForItem("SummonTom") > 0);
		EnableDisablePowerupButton(summonTomAlreadyIntroduced);
	}

	private void OnHungerChange(float cheatValue)
	{
		// Hunger as a fraction of the total level time. Example: 30 of 60 gives 0.5, placing the
		// pointer at 17.5 + 0.5 × 164 = 99.5.
		cheatBarPercent = (float)cheatValue / Game.game.levelTotalTime;

		sliderPointerPos = cheatBarSliderPointer.transform.localPosition;
		sliderPointerPos.x = cheatBarSliderMinValue + (cheatBarPercent * cheatBarSliderRange);
		// Only the lower end is clamped; fractions above 1 move the pointer past the range.
		if (sliderPointerPos.x < cheatBarSliderMinValue) { sliderPointerPos.x = cheatBarSliderMinValue; }
		cheatBarSliderPointer.transform.localPosition = sliderPointerPos;

		//Image Step in the counter
		cheatBarImageIndex = (int)((cheatBarPercent * 100) / 33.4);
		// Example: 0.5 gives 50 / 33.4 ≈ 1.5, so index 1, and 1.0 gives 2.99, so index 2. The
		// sprite changes only when the index changes; since the tracked index starts at 0, the
		// face is not set until the first change.
		if (cheatBarImageIndex != currentCheatBarImageIndex)
		{
			currentCheatBarImageIndex = cheatBarImageIndex;
			cheatBarFace.sprite = CheatBarFaces[currentCheatBarImageIndex];
		}

		timeIsZERO = cheatValue <= 0 ? true : false;
		// Below about a third (index 0) the bar blinks red. Otherwise the blink stops and the
		// captured color is restored.
		lastSec = cheatBarImageIndex == 0 ? true : false;
		fadeTime = fadeInSpeed / numberOfBlinks;

		if (lastSec)
		{
			updater -= HungerBlinkingRed;
			updater += HungerBlinkingRed;
		}
		else
		{
			updater -= HungerBlinkingRed;
			FadeToColor(blue);
		}

		// The objective controller's hunger meter receives the same fraction.
		ObjectiveProgress.SetKeepCuttingProgress(cheatBarPercent);

	}

	private void HungerBlinkingRed()
	{
		Debug.Log("HungerBlinkingRed");
		if (blinkingBackGround == null)
		{
			blinkingBackGround = cheatBar.GetComponent<Image>();
			blue = blinkingBackGround.color;
		}

		if (Game.game.state != Game.State.PLAYING)
		{
			updater -= HungerBlinkingRed;
			FadeToColor(blue);
			ObjectiveProgress.SetOriginalHungerTimerColor();
			numberOfBlinks = 2f;
			s = 0;
			blinkingBackGround = null;
			return;
		}

		// timeBetweenGear counts real seconds, not the 1.45× blink time.
		timeBetweenGear += Time.deltaTime;
		timePass += Time.deltaTime * 1.45f;

		if (fadeTime > timePass)
		{
			FadeToColor(new Color(1, 0, 0, 1));
			ObjectiveProgress.ChangeHungerTimerColor(Color.red);
		}
		else if (fadeTime * 2 > timePass)
		{
			FadeToColor(blue);
			ObjectiveProgress.SetOriginalHungerTimerColor();
		}
		else
		{
			timePass = 0f;
			// A gear is counted at most once per second, and only while s is at most maxGear, so s
			// stops at 6.
			if (timeBetweenGear > 1 && maxGear >= s)
			{
				timeBetweenGear = 0;
				s = s + 1;
			}
		}
		if (s == numberOfBlinks)
			numberOfBlinks = numberOfBlinks + 1;

		if (timeIsZERO)
		{
			updater -= HungerBlinkingRed;
			FadeToColor(blue);
			ObjectiveProgress.SetOriginalHungerTimerColor();
			numberOfBlinks = 2f;
			s = 0;
			blinkingBackGround = null;
		}
	}

	private void OnPowerUpStarted(Powerup pow)
	{
		// The new duration is set before the reset, so the bar starts full for this power-up.
		powerUpTime = pow.duration;
		currnetPowerUpTime = 0;
		DisableAndResetPowerUpTimer();
		powerUpBarFill.transform.parent.gameObject.SetActive(true);

		// Moves the power-up bar container to world position 5000, 5000.
		powerupBar.transform.position = new Vector3(5000, 5000, 0);

		switch (pow.powerType)
		{

			case PowerupConfigData.Type.INVISIBILITY:
				powerUpBarIcon.sprite = powerupIcoInvisibiltySprite;
				break;

			case PowerupConfigData.Type.ODIE:
				powerUpBarIcon.sprite = powerupIcoOdieSprite;
				break;

			case PowerupConfigData.Type.POOKIE:
				powerUpBarIcon.sprite = powerupIcoPookieSprite;
				break;

			case PowerupConfigData.Type.TIMEFREEZE:
				// Time freeze adds its duration, truncated to whole seconds, to the level time and
				// blinks the timer instead of setting a bar icon.
				Game.game.IncreaseTime((int)pow.duration);
				ObjectiveProgress.BlinkTimer();
				soundManager.PlaySound(Map.FreezeTime);
				break;

			case PowerupConfigData.Type.LASAGNA:
				powerUpBarIcon.sprite = powerupIcoLasagnaSprite;
				break;
			case PowerupConfigData.Type.TOM:
				powerUpBarIcon.sprite = powerupIcoTomSprite;
				break;
			default:
				// Unknown types keep the previous icon and log an error.
				Debug.LogError("Powerup icon for powerup drain bar (timer) not found, for powerup type: " + pow.ToString());
				break;
		}
	}

	public void ShowMysteryScreen()
	{
		// Opens the mystery box reward view as a masked modal and signals that it started.
		modalityManager.Add(new AppModalHandle("Prefabs/MysteryBox/MysteryBoxRewardView", IModalMaskType.Masked), true, false);
		modalMysteryBoxRewardStarted.Dispatch();
	}

	private void OnPowerUpFinished(Powerup pow)
	{
		DisableAndResetPowerUpTimer();

		if (pow.powerType == PowerupConfigData.Type.TIMEFREEZE)
		{

		}
	}

	private void OnAngryCounterUpdated(int counter, Patron patron)
	{
		// Counts past the target are ignored, so the display stops at the target, for example
		// "3/3".
		if (counter > Game.game.level.minAngeredClients) return;

		ObjectiveProgress.SetAngerCount(counter + "/" + Game.game.level.minAngeredClients, counter, Game.game.level.minAngeredClients);
		angryCounterText.text = counter + "/" + Game.game.level.patrons.Count;
	}

	private void OnPhaseCompleted(int value, Patron patron)
	{
		// Shows "done/target" together with the raw numbers for the haircut objective.
		ObjectiveProgress.SetHaircutCount(value + "/" + Game.game.level.minFinishedPhases, value, Game.game.level.minFinishedPhases);
	}

	private void OnPowerUpTimerUpdated(float duration, float currentTime)
	{
		// Example: 4 of 8 seconds left draws the fill at half width.
		float coef = currentTime / duration;
		float newWidth = powerUpFillFullWidth * coef;
		powerUpBarFill.rectTransform.SetWidth(newWidth);
	}

	private void OnLevelEndAnimationsStarted()
	{
		feedBar.SetActive(false);
	}

	private void OnLevelRestart()
	{

	}

	private void OnLevelRetry()
	{

	}

	private void OnLevelWon(bool megaWin)
	{
		// Winning hides the feed bubble and locks the power-up button.
		feedBar.SetActive(false);
		powerUpButton.interactable = false;
	}

	private void OnLevelFailed(Game.LevelEndCause cause)
	{
		feedBar.SetActive(false);
		powerUpButton.interactable = false;

		// Fail text appears only for patrons leaving, time out, or an unfulfilled objective in
		// anger management; other causes leave it hidden.
		if (cause == Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT)
		{
			failCauseText.text = "ALL CLIENTS LEFT!";
			failCauseText.gameObject.SetActive(true);
		}
		else if (cause == Game.LevelEndCause.FAIL_TIME_OUT)
		{
			failCauseText.text = "TIME OUT!";
			failCauseText.gameObject.SetActive(true);
		}
		else if (cause == Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)
		{
			switch (Game.game.level.gameMode)
			{
				case GameDefinitions.GameModes.ANGER_MANAGEMENT:
					failCauseText.text = "Don't activate car alarms";
					failCauseText.gameObject.SetActive(true);
					break;

				case GameDefinitions.GameModes.FIRST_TO_FINISH:
					break;

				default:
					DevDebug.Log("no end anim in this mode");
					break;
			}

		}
	}

	private void OnFeedingStarted(Patron patron)
	{
		// Set bounce bubble
		FeedBar feedbarScript = feedBar.transform.GetComponent<FeedBar>();
		// The bubble color follows the patron's mood and modifiers, and it sits on the patron's
		// emoticon position.
		feedbarScript.SetColorBasedOnMoodAndModifiers(patron.data.mood);
		patron.SetEmoticonBasedOnMoodAndModifiers();
		patron.SetPatronEmoticonVisibility(true);

		// Set bouce bubble position over patron
		feedBar.gameObject.transform.position = patron.EmoticonIcon.transform.position;

		// Set X2 icon and half score icon 
		feedbarScript.x2Image.gameObject.SetActive(patron.config.doublePoints || patron.doublePointsRandomlyFactor || patron.config.scorePerMeal == 2);
		// The half-score marker appears only for patrons with the random half-points factor.
		feedbarScript.halfScore.SetActive(patron.halfPointsRandomlyFactor);

		if (oldPatron != patron)
		{
			// A patron change turns the bubble off before it is turned back on below.
			oldPatron = patron;
			feedBar.SetActive(false); // to run anim and Set childs positions
		}


		// The bubble stays hidden while the patron is blocking.
		feedBar.SetActive(!patron.isBlocking());

	}

	private void OnFeedingEnded(Patron patron, bool cycleFinished)
	{
		// Only non-blocking patrons update the bubble color and their emoticon.
		if (patron != null && patron.isBlocking() == false)
		{
			FeedBar feedbarScript = feedBar.transform.GetComponent<FeedBar>();
			// Set bounce bubble
			feedbarScript.SetColorBasedOnMood(patron.data.mood);
			// In anger management, angry patrons keep their emoticon visible after feeding.
			if (Game.game.level.gameMode != GameDefinitions.GameModes.ANGER_MANAGEMENT || patron.data.mood != PatronConfigData.Mood.ANGRY)
			{
				patron.SetPatronEmoticonVisibility(false);
			}

		}


		if (cycleFinished)
		{
			// The score bar pulses only when the feeding cycle finished.
			scoreBarAnimator.SetTrigger("Pulse");
		}
	}

	private void OnLevelDropSoftCurrency(Patron patron, int drop)
	{
		// Shows "+drop" at the patron, resets both alphas to 1 and restarts the fade, even if an
		// earlier fade is still running.
		dropSoftCurrencyText.text = "+" + drop.ToString();
		dropSoftCurrency.transform.position = patron.transform.position;

		Color color = dropSoftCurrencyIcon.color;
		color.a = 1f;

		Color textcolor = dropSoftCurrencyText.color;
		textcolor.a = 1f;

		dropSoftCurrencyIcon.color = color;
		dropSoftCurrencyText.color = textcolor;
		soundManager.PlaySound(Map.CoinPops);
		updater -= DisappearingDropSoftCurrency;
		updater += DisappearingDropSoftCurrency;

	}

	private void OnSetupTutorialInLevel(LevelConfigData levelData)
	{
		Debug.Log("OnSetupTutorialInLevel");
		// The main tutorial hides the timer and score counters and locks pause; the anger tutorial
		// only locks pause.
		switch (levelData.tutorialType)
		{
			case TutorialLevel.TutorialLevelType.MAIN:
				ObjectiveProgress.DisableController(ObjectiveType.Timer);
				timerCounter.gameObject.SetActive(false);
				scoreCounter.gameObject.SetActive(false);
				pauseButton.interactable = false;
				break;

			case TutorialLevel.TutorialLevelType.ANGER:
				pauseButton.interactable = false;
				break;

		}
		// The distract button is hidden at setup. summonTomAlreadyIntroduced later decides its
		// visibility in OnGameplayStarted and OnReviveSuccess.
		EnableDisablePowerupButton(false);
		summonTomAlreadyIntroduced = generalServices.IsDistractionTokenAllowed(levelData.id);
	}

	private void OnTutorialStepStarted(TutorialLevel.TutorialStep step)
	{
		// Pause is locked for the length of each tutorial step and unlocked again in
		// OnTutorialStepFinished.
		if (pauseButton != null && pauseButton.interactable)
		{
			pauseButton.interactable = false;
		}
		// The HEARTS_1 step hides the distract button until that step finishes.
		if (step == TutorialLevel.TutorialStep.HEARTS_1)
		{
			distractButton.SetActive(false);
		}
	}

	private void OnTutorialStepFinished(TutorialLevel.TutorialStep step)
	{
		if (pauseButton.interactable == false)
		{
			pauseButton.interactable = true;
		}

		if (step == TutorialLevel.TutorialStep.HEARTS_1)
		{
			distractButton.SetActive(true);
		}
	}

	private void OnPowerBlink(Powerup powerup)
	{
		if (powerup.powerType == PowerupConfigData.Type.TIMEFREEZE)
		{
			if (!isFrozenClockBlinking)
			{
			}
		}
	}

	private void BlinkFrozenClock()
	{
		// Toggles the frozen overlay every 0.1 s of frame time.
		blinkCurrentTime -= Time.deltaTime;
		if (blinkCurrentTime < 0)
		{
			blinkCurrentTime = blinkTime;
			frozenMeterVisual.gameObject.SetActive(!frozenMeterVisual.gameObject.activeSelf);
		}
	}

	private void OnPreLevelPopupBoosterOpened(float seconds)
	{
		// Replaces the banner delay set in OnLevelInitialized with the booster popup's duration.
		delayBeforeAnimOutObjectiveMsg = seconds;
	}

	private void OnModelSyncCompletedSignal()
	{
		// After a model sync the loader's level name is cleared to an empty string.
		LevelLoader.levelName = string.Empty;
	}

	private void OnPausePanelModalOpen()
	{
		OpenPauseDialog();
	}

	private void OnDanceTimeUpdate(float percentLeft)
	{
		// percentLeft goes straight to fillAmount, which Unity clamps to 0..1.
		sammonImageForFill.fillAmount = percentLeft;
	}

	private void OnOpenQuitAppPopup()
	{
		OpenQuitAppDialog();
	}

	private void OpenQuitAppDialog()
	{
		// The quit popup opens only when no other modal is present.
		if (!modalityManager.IsModalPresent)
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked), true, false);
			quitAppModalStarted.Dispatch();
		}
	}
}
