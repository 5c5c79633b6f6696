/*
 * Runs the level map screen for the door held in LevelLoader.doorConfigData. Awake builds the
 * hills for that door from two map prefabs and colours every level station, gate and unlock gift
 * box from the stored stars. Start then subscribes to many signals, works out the current level
 * and scrolls the map to it. It plays the star effect on the level just finished and tweens the
 * pin to the next one, then enables the map and HUD buttons. The pin tween can be held back by the
 * shared _waitWithPinAnim flag; the handlers for rate-us, prompt, daily reward, unlock, shop,
 * catalog and hero-select popups resume it through ContinueWithPinAnimation once those popups
 * finish closing. HUD buttons show or hide according to the unlocked-button names stored in the
 * map state model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UIMap;
using static Game;
using Random = UnityEngine.Random;

/// <summary>
/// Awake stores itself in Instance, so the most recently awakened map view is the one reachable
/// there. Two level indexes run side by side: _currentMapLevelIndex is a position in allLevels for
/// this door's map, while _currentGlobalLevelIndex is that station's levelindex, which indexes the
/// map config's levelNames and keys the model's per-level pin-animation, rate-us and prompt
/// records.
/// </summary>
public class MapUI : GameView
{
    /// <summary>
    /// Most methods fetch the "Default" map config again before reading it. PlayStarsEffectOnMap
    /// and UnlockAllLevelsBeforeThis read it as earlier calls left it.
    /// </summary>
    MapConfigData mapConfigData;

    [Header("UI")] [HideInInspector]
    public TutorialMapUI tutorialMap;

    public GameObject manager;
    public GameObject hud;
    public UnityEngine.UI.Image winDebugButtonImage;
    public GameObject backToCorridorDebugButton;
    public GameObject askForLifeDebugButton;
    public GameObject spendHeartDebugButton;
    public GameObject maxheartsDebugButton;
    public ScrollRect scrollRect;
    public RectTransform mapRect;
    public GameObject getMoneyButton;
    public GameObject mapPinPointer;
    public GameObject tomPinPointer;
    public GameObject tammyPinPointer;

    [Header("Neutral colors")]
    public Sprite starOn;
    public Sprite starOff;

    [Header("Button colors")]
    public Sprite vanquishedLevelSprite;    
    public Sprite graduationLevelSprite;
    public Sprite currentLevelSprite;
    public Sprite disabledLevelSprite;
    
    [Header("Gates")]
    public int[] gateIndexes = {1000};
    /// <summary>
    /// ResolveAllLevels copies these onto the gate stations by gate number. A gate whose number is
    /// past the end of the array keeps the value its LevelStation already has.
    /// </summary>
    public int[] gateRequirements = {100};    
    public Sprite gateSprite;
    public Sprite gateSpriteUnlocked;

    [Header("Current level variable colors")]
    public Sprite CompletedLevelInnerImage;
    public Sprite UncompletedLevelInnerImgae;
    public Sprite CurrentLevelInnerImage;
    
    [Header("Stars")] public GameObject starsEffectMapPrefab;

    [Header("Energy")] public Animator energyHudAnimator;

    [Header("Cameras")] public Camera mapCamera;
    public Camera hudCamera;

    [Header("OTHER")] public GameObject energy;
    public GameObject settingsAndMessageParent;
    public List<GameObject> mapPrefabs;
    public List<GameObject> instancedHills;
    public GameObject mapModelParent;

    [Header("HUD BUTTONS")] public List<UIMapButtonPair> hudButtons;
    public UnityEngine.UI.Image meButtonIcone;
    public Sprite tom;
    public Sprite tammy;
    public GameObject CatalogButton;
    public GameObject MeButton;

    public GameObject ShopButton;

    public GameObject unlockAllLevels;

    
    /// <summary>
    /// EnableAllMapAndUiButtons(false) replaces this with a new empty list, so it only ever holds
    /// states recorded after the most recent disable.
    /// </summary>
    private List<ButtonState> _buttonStates; //used for hiding ui elements for unlock animation

    /// <summary>
    /// Snapshot of each level button's interactable flag, keyed by levelindex. It is taken when
    /// win-debug mode turns on and replayed when it turns off.
    /// </summary>
    private Dictionary<int, bool> levelsButtonInteractableStatus = new Dictionary<int, bool>();

    /// <summary>
    /// levelindex of the first level with zero stars, or of the first level at index 99 or above,
    /// as found by ResolveAllLevels. It stays -1 when no level qualifies. In that case Start skips
    /// the tutorial UI, and the shop and character-selection clicks open their windows directly
    /// instead of showing the tutorial message.
    /// </summary>
    int lastFoundLevel = -1;
    /// <summary>
    /// Set by GoToCorridorTutorial. The corridor button checks it and marks the go-to-corridor
    /// tutorial as shown before leaving the map.
    /// </summary>
    bool _tutorialGoToCorridorStarted;

    private string levelName;
    private bool winDebugEnabled;
    /// <summary>
    /// World-space offset added to a level button's position so the pin sits just above it. It is
    /// used both for the tween target and for instant placement in UpdatePinPositionOnMap.
    /// </summary>
    private Vector3 _pinOffsetWithAnim = new Vector3(0.05f, 0.2f, 0f);

    List<GameObject> allLevels;
    List<GameObject> allGates = new List<GameObject>();

    bool soundWasON = false;

    /// <summary>
    /// Star total over this door's levels only, rebuilt from zero by each ResolveAllLevels call; it
    /// feeds the thresholds in SendAchievementData.
    /// </summary>
    private int totalInGameEarnedStars;
    private int _currentGlobalLevelIndex; // Current level and index starts from 0
    private int _currentMapLevelIndex;
    /// <summary>
    /// ResolveAllLevels sets this when the current level still has a locked gift box.
    /// OnPinAnimationFinished tweens that box and then clears the field.
    /// </summary>
    private Transform _currentUnlockGiftBox = null; // To show it on the top hierarchy.
    private Transform _lvlButtonTo;
    private Vector3 _tmpVector3 = Vector3.zero;
    private GoTweenConfig _tweenConfig;
    private ButtonState _tmpButtonState;
    /// <summary>
    /// While true, the pin tween is held back. ContinueWithPinAnimation starts the tween and clears
    /// the flag when one of the popup-closed or window-closed handlers calls it.
    /// </summary>
    private bool _waitWithPinAnim;
    /// <summary>
    /// When true, OnPinAnimationFinished opens the pre-level popup even if this level's pin
    /// animation is already recorded as finished.
    /// </summary>
    private bool _unlockPopupAnimOutFinished; // For cases when Favorite hero details screen should be open after Unlock screen message
    private string _unlockNextDoorkId = string.Empty;
    /// <summary>
    /// Five level indexes read in Awake from the keys RateUsSpawnPoint_1 to RateUsSpawnPoint_5. A
    /// missing key reads as 0, so a current level index of 0 then also counts as a spawn point.
    /// </summary>
    private List<int> _rateUsSpawnPoints = new List<int>();
    private List<int> _promptSpawnPoints = new List<int>();
    private DailyRewardManager _dailyRewardManager;
    /// <summary>
    /// Scratch reference reused by CheckHudButtons and OnCurrencyChanged for the "CallToActionMark"
    /// child under a HUD button's parent.
    /// </summary>
    private Transform _callToActionMark;
    private Vector3 pinOffset = Vector3.zero;
    /// <summary>
    /// Job running UnlockScreen. It is kept so OnDisable and the corridor button can kill it before
    /// its 2 second delay ends and it opens the locked-door popup.
    /// </summary>
    private Job _unlockScreenTimer;

    /// <summary>
    /// True when the model lists this door as unlocked or the door index is 1. ShowPreLevelPopup
    /// ignores level clicks while it is false, and UnlockScreen refreshes it after its delay.
    /// </summary>
    public bool _mapUnlocked = false;
    /// <summary>
    /// Cleared again by OnPinAnimationFinished.
    /// </summary>
    public bool _isPinInAnimation = false;    //Start pin animation/ scroll animation is in progress
    /// <summary>
    /// Assigned in Awake; no code shown here clears it when the view is destroyed.
    /// </summary>
    public static MapUI Instance;

    //========================== Injects ==============================//
    [Inject]
    public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }
    [Inject]
    public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }

    [Inject]
    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

    [Inject]
    public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }

    [Inject]
    public ShopModalStarted shopModalStarted { get; set; }

    [Inject]
    public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }

    [Inject]
    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

    [Inject]
    public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }

    [Inject]
    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

    [Inject]
    public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }

    [Inject]
    public OpenPreLevelPopup openPreLevelPopup { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public MatchStateModel matchStateModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public LevelConfigModel levelConfigModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public ShowPromptPanel showPromptPanel { get; set; }

    [Inject]
    public ShowRateUsPanel showRateUsPanel { get; set; }

    [Inject]
    public EnergySystemService energySystemService { get; set; }

    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }

    [Inject]
    public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { get; set; }

    [Inject]
    public ServerTime serverTime { get; set; }

    [Inject]
    public RewardNotificationPopupModalStarted rewardNotificationPopupModalStarted { get; set; }

    [Inject]
    public EnergyRestoredPopupModalStarted energyRestoredPopupModalStarted { get; set; }

    [Inject]
    public ISocialSync socialSync { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public EventModalRequested eventModalRequested { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public QuitAppModalOpen quitAppModalOpen { get; set; }

    [Inject]
    public QuitAppModalStarted quitAppModalStarted { get; set; }

    [Inject]
    public RequestsManager requestsManager { get; set; }

    [Inject]
    public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }

    [Inject]
    public ObjectPool objectPool { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }
    [Inject]
    public ShopOpenedSignal shopOpenedSignal { get; set; }
    [Inject]
    public ShopClosedSignal shopClosedSignal { get; set; }
    [Inject]
    public CatalogOpenedSignal catalogOpenedSignal { get; set; }
    [Inject]
    public CatalogClosedSignal catalogClosedSignal { get; set; }
    [Inject]
    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    [Inject]
    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
    [Inject]
    public ISocialService socialService { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }
    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }

    [Inject]
    public FinishTutorialMapStep finishTutorialMapStep { get; set; }

    [Inject]
    public GatePanelModalStarted gatePanelModalStarted { get; set; }

    [Inject]
    public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }

    [Inject]
    public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }

    [Inject]
    public ModalYearBookStarted modalYearBookStarted { get; set; }

    [Inject]
    public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }

    [Inject]
    public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }

    [Inject]
    public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }

    [Inject]
    public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }

    [Inject]
    public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }

    [Inject]
    public LevelCompletedMapUI LevelCompleted { get; set; }

    [Inject]
    public UpdateCharacterIcon UpdateCharacterIcon { get; set; }

    [Inject]
    public RefreshHudButtons RefreshHudButtons { get; set; }

    [Inject]
    public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
    
    [Inject]
    public GeneralServices GeneralServices { get; set; }
    
    [Inject]
    public IGUIManager GuiManager { get; set; }

    [Inject]
    public FakeEmptyModalClosedSignal fakeEmptyModalClosedSignal { get; set; }

    [Inject]
    public FakeEmptyCatalogModalClosedSignal fakeEmptyCatalogModalClosedSignal { get; set; }

    /// <summary>
    /// Builds and resolves the map here so that allLevels, allGates, lastFoundLevel and the level
    /// indexes exist before Start reads them. Map and HUD buttons start disabled. They come back
    /// through PlayStarsEffectOnMap when the pin animation is already done, or through
    /// OnPinAnimationFinished.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _isPinInAnimation = false;
        _isButtonAllowed = false;

        Instance = this;
        _tweenConfig = new GoTweenConfig();
         
        itemServices.Init();
        lastFoundLevel = -1;
        // The door index 6 is written back into the shared LevelLoader.doorConfigData as 5 before
        // the map is built. GenerateMap then picks the prefab pair for door 5 (prefabs 8 and 9),
        // and every later reader of the door index sees 5.
        if (LevelLoader.doorConfigData.index == 6)
        {
            LevelLoader.doorConfigData.index = 5;
        }
        GenerateMap();
        ResolveAllLevels();
        // Must run before any call with true, because only the false path creates _buttonStates.
        EnableAllMapAndUiButtons(false);
        _unlockPopupAnimOutFinished = false;   //to show Select Hero panel after or before Unlock screen message
        // Reads five config values per list with default 0. Only the rate-us list is read
        // elsewhere in this class.
        for (int i = 1; i <= 5; i++)
        {
            _rateUsSpawnPoints.Add(generalParameterConfig.GetInt("RateUsSpawnPoint_"+ i, 0));
        }
        for (int i = 1; i <= 5; i++)
        {
            _promptSpawnPoints.Add(generalParameterConfig.GetInt("FBPanelSpawnPoint_" + i, 0));
        }
    }

    /// <summary>
    /// The Tom pin shows for TOM or NONE and the Tammy pin shows for TAMMY; any other selection
    /// hides both.
    /// </summary>
    private void SetPinPointerSprite()
    {
        tomPinPointer.SetActive(
            GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM ||
            GameDefinitions.selectedCheater == GameDefinitions.Cheaters.NONE);

        tammyPinPointer.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY);
    }

    /// <summary>
    /// OnDisable removes the same handler, so the subscribe and unsubscribe must stay paired across
    /// enable and disable cycles.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        SROptions.Current.PropertyChanged += OnCheatToggle;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SROptions.Current.PropertyChanged -= OnCheatToggle;
        
        // Stops a pending locked-door popup from opening after the view is disabled.
        if (_unlockScreenTimer != null)
        {
            _unlockScreenTimer.Kill();
        }
    }
    /// <summary>
    /// Matches by substring. A property name containing "Shop" sets the tutorial's shop button to
    /// IsShopCheatUsed; otherwise a name containing "Costumes" sets its Me button to
    /// IsCostumesCheatUsed. The tutorial UI is looked up with FindObjectOfType on each call rather
    /// than through tutorialMap.
    /// </summary>
    private void OnCheatToggle(object sender, string propertyName)
    {
        Debug.Log("Cheat: " + propertyName);
        if (propertyName.Contains("Shop"))
        {
            var shop = FindObjectOfType<TutorialMapUI>().ShopButton;
            if (shop != null)
            {
                shop.SetActive(SROptions.Current.IsShopCheatUsed);
            }
        }
        else if (propertyName.Contains("Costumes"))
        {
            var costumes = FindObjectOfType<TutorialMapUI>().MeButton;
            if (costumes != null)
            {
                costumes.SetActive(SROptions.Current.IsCostumesCheatUsed);
            }
        }
    }

    /// <summary>
    /// Waits 0.1 seconds after Start, then replays the toggles for cheats that are already on. It
    /// passes names containing the substrings that OnCheatToggle matches.
    /// </summary>
    private IEnumerator UnlockCheats()
    {
        yield return new WaitForSeconds(0.1f);
        Debug.Log("SROptions.Current.IsShopCheatUsed: " + SROptions.Current.IsShopCheatUsed);
        Debug.Log("SROptions.Current.IsCostumesCheatUsed: " + SROptions.Current.IsCostumesCheatUsed);

        if (SROptions.Current.IsShopCheatUsed)
        {
            OnCheatToggle(this, "Unlock Shop");
        }

        if (SROptions.Current.IsCostumesCheatUsed)
        {
            OnCheatToggle(this, "Unlock Costumes");
        }
    }
    
    /// <summary>
    /// Order matters here. Signals are subscribed first, and CalculateIndex sets
    /// _currentMapLevelIndex. ManageHudElementsAndPopups must set _waitWithPinAnim before
    /// UpdatePinPositionOnMap reads it. PlayStarsEffectOnMap runs after UpdatePinPositionOnMap has
    /// moved the index to the level after the last starred one, so it animates the level just
    /// finished.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        _isPinInAnimation = false;
        
        GeneralServices.RefreshCorridorDoors();
        Job.Make(UnlockCheats());
        
        // Just in case
        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music, true);

        // The guard keeps the corridor button from being added again on later map loads.
        if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.HOME_GO_TO_CORRIDOR.ToString()))
        {
            mapStateModel.AddToUnlockedHudButtons(UIMapButtons.HOME_GO_TO_CORRIDOR.ToString());
        }

        // Swaps the object pool from level popups to map popups. Level entries are removed, and
        // each map popup gets one pooled instance unless it is already pooled.
        foreach (string poupName in GameDefinitions.modalityPopupsForPoolLevel)
        {
            objectPool.RemoveFromPool(poupName);
        }

        foreach (string poupName in GameDefinitions.modalityPopupsForPoolMap)
        {
            if (!objectPool.IsInPool(poupName))
            {
                objectPool.AddToPool(poupName, 1);
            }
        }

        SetPinPointerSprite();

        RefreshScoreDataOnSceneLoad();

        // Same unlock rule as UnlockScreen: the door is unlocked in the model, or it is door index
        // 1.
        _mapUnlocked = mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id) || LevelLoader.doorConfigData.index == 1;
        _dailyRewardManager = manager.GetComponent<DailyRewardManager>();

        winDebugEnabled = false;
        mapConfigData = mapConfigModel.GetMapConfigById("Default");

        RefreshHudButtons.AddListener(CheckHUD);

        openPreLevelPopup.AddListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.AddListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
        shopOpenedSignal.AddListener(OnShopOpenedSignal);
        shopClosedSignal.AddListener(OnShopClosedSignal);
        catalogOpenedSignal.AddListener(OnCatalogOpenedSignal);
        catalogClosedSignal.AddListener(OnCatalogClosedSignal);
        characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        currencyStateChanged.AddListener(OnCurrencyChanged);
        quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
        restorePurchaseClicked.AddListener(RestorePurchase);
        gateUnlockWithCurrencySignal.AddListener(UnlockGateWithCurrency);
        preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);
        unlockPopupAnimationOutFinished.AddListener(OnUnlockPopupAnimationOutFinished);
        modalSelectHeroPopupAnimationOutFinished.AddListener(OnModalSelectHeroPopupAnimationOutFinished);
        rateUsAnimationOutFinished.AddListener(OnRateUsAnimationOutFinished);
        promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
        dailyRewardAnimationOutFinished.AddListener(OnDailyRewardAnimationOutFinished);
        UpdateCharacterIcon.AddListener(UpdateIcons);
        fakeEmptyModalClosedSignal.AddListener(OnFakeEmptyModalClosedSignal);
        fakeEmptyCatalogModalClosedSignal.AddListener(OnFakeCatalogModalClosedSignal);
        corridorDoorUnlocked.AddListener(OnCorridorDoorUnlocked);

        // Sets _currentMapLevelIndex to the last starred level's position. The scroll below and
        // PlayStarsEffectOnMap depend on that index.
        CalculateIndex();

        // When the starting pin animation will run, UpdatePinPositionOnMap scrolls on its own.
        // Otherwise the map is scrolled here using the index CalculateIndex just set.
        if (!showStartingPinAnim(_currentGlobalLevelIndex))
        {
            ScrollMapOnCurrentLevelButton();
        }

        CheckIfVideoIsAvailable();
        CheckRestorePurchases();
        ManageHudElementsAndPopups();

        // On an unlocked door the daily reward may show and the pin is placed or animated. On a
        // locked door the Me, shop and catalog buttons are hidden, and UnlockScreen later opens
        // the unlock popup.
        if (mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id) || LevelLoader.doorConfigData.index == 1)
        {
            _dailyRewardManager.ShowRewardIfAvailable();
            UpdatePinPositionOnMap();
        }
        else
        {
            SetButtonsVisivility(false);
        }

        PlayStarsEffectOnMap();

        // lastFoundLevel stays -1 when no level qualified in ResolveAllLevels, and the tutorial UI
        // is then left alone.
        if (lastFoundLevel >= 0)
        {
            tutorialMap.ManageTutorialUI(lastFoundLevel);
        }

        // The rate-us and prompt checks wait 1 second and run after the pin setup above has
        // already read _waitWithPinAnim.
        StartCoroutine(WaitToShowPromptScreens(1f));

        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
        {
            CheckRewardsAfterLogingToFbAndOpenPrompt();
        }

        // The global flag is cleared after dispatching, so the event modal is requested once per
        // set.
        if (EventModeGlobalVars.isLevelEventMode)
        {
            eventModalRequested.Dispatch();
            EventModeGlobalVars.isLevelEventMode = false;
        }

        // Any selection other than TOM, including NONE, shows the tammy sprite on the Me button.
        meButtonIcone.sprite = GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM ? tammy : tom;

        // The job is created stopped, stored, then started, so OnDisable and
        // OnClickHandlerBackOnCorridor can kill it.
        _unlockScreenTimer = Job.Make(UnlockScreen(), false);
        _unlockScreenTimer.Start();

        // Settings, yearbook, shop, character selection and corridor clicks are ignored until this
        // coroutine sets _isButtonAllowed 2 seconds later.
        StartCoroutine(AllowButtons());
        
        UnlockAllLevelsOnMap();
        
    }
    private void UnlockAllLevelsOnMap()
    {
 
    }

    /// <summary>
    /// After 2 seconds it re-reads the door state, so an unlock that happened during the delay
    /// skips the popup. If the door is still locked, it opens the masked UnlockDoor popup and
    /// passes the current door config as both signal arguments.
    /// </summary>
    private IEnumerator UnlockScreen()
    {
        yield return new WaitForSeconds(2);
        _mapUnlocked = mapStateModel.DoorIsUnlocked(LevelLoader.doorConfigData.id) ||
                       LevelLoader.doorConfigData.index == 1;

        if (!_mapUnlocked)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/UnlockDoor", IModalMaskType.Masked));
            unlockDoorModalPopupStarted.Dispatch(LevelLoader.doorConfigData, LevelLoader.doorConfigData);
        }
    }

    /// <summary>
    /// Must run before UpdatePinPositionOnMap. If the current level is a rate-us spawn point or a
    /// daily reward is available, the pin tween is held until one of those popups finishes closing.
    /// It then unlocks HUD buttons tied to the tutorial levels and re-applies HUD visibility.
    /// </summary>
    void ManageHudElementsAndPopups()
    {
        if (_rateUsSpawnPoints.Contains(_currentGlobalLevelIndex) || _dailyRewardManager.IsAvailable())
            _waitWithPinAnim = true;
        
        // Reaching the shop tutorial level unlocks the shop button once and shows the HUD.
        if (lastFoundLevel == GameDefinitions.MapShopTutorialLevelIndex)
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.SHOP.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMapButtons.SHOP.ToString());
            }

            CheckHudButtons(true);
        }
        // The yearbook unlocks when the first open level is index 4 or the player's max level is
        // at least 4.
        if (lastFoundLevel == 4 || progressStateModel.GetMaxLevel() >= 4)
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.YEARBOOK.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMapButtons.YEARBOOK.ToString());
            }
            CheckHudButtons(true);
        }

        if (lastFoundLevel == GameDefinitions.MapCharSelTutorialLevelIndex)
        {
            if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.CHARACTER_SELECTION.ToString()))
            {
                mapStateModel.AddToUnlockedHudButtons(UIMapButtons.CHARACTER_SELECTION.ToString());
            }

            CheckHudButtons(true);
        }

        // The corridor tutorial level only refreshes the HUD; that tutorial itself starts from
        // OnUnlockPopupAnimationOutFinished.
        if (lastFoundLevel == GameDefinitions.MapGoToCorridorTutorialLevelIndex)
        {
            CheckHudButtons(true);
        }
    }

    /// <summary>
    /// Culls hills by vertical distance from the scroll position, which is the negated map y. A
    /// hill stays active while the scroll position is below its top plus 300 and the scroll
    /// position plus 2600 is above its bottom. Example: at scroll 1000, a hill at y 3000 of height
    /// 2000 is active (1000 &lt; 5300 and 3600 &gt; 3000), while a hill at y 4000 is turned off
    /// (3600 is not above 4000).
    /// </summary>
    void Update()
    {
        scrollPos = -mapRect.localPosition.y;

        for (int i = 0; i < instancedHills.Count; i++)
        {
            prefabPos = instancedHills[i].transform.localPosition.y;
            instancedHillPrefab = instancedHills[i].transform.GetComponent<MapPrefabElement>();
            if ((scrollPos < prefabPos + instancedHillPrefab.height + 300) &&
                (scrollPos + 2600f > prefabPos))
            {
                if (!instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(true);
                }
            }
            else
            {
                if (instancedHills[i].activeInHierarchy)
                {
                    instancedHills[i].SetActive(false);
                }
            }
        }
    }

    private int GetNextLevelIndex()
    {
        // Clamps to the last level. With 10 levels, index 4 gives 5 and index 9 stays 9.
        return (_currentMapLevelIndex < (allLevels.Count - 1)) ? _currentMapLevelIndex + 1 : allLevels.Count - 1;
    }

    private bool NextLevelHasCraduationCap()
    {
        return mapConfigData.unlockDoorPoints.ContainsKey(allLevels[GetNextLevelIndex()].GetComponent<LevelStation>().buttonText.text);
    }

    /// <summary>
    /// Locks scrolling while the pin tweens to the level at _currentMapLevelIndex, and dispatches
    /// LevelCompleted 0.1 seconds in. OnPinAnimationFinished undoes the scroll lock when the tween
    /// ends.
    /// </summary>
    public void StartWithPinAnimation(float duration = 1f)
    {
        _isPinInAnimation = true;
        scrollRect.vertical = false;

        // An index one past the end is pulled back to the last level before it is used to index
        // allLevels.
        if (_currentMapLevelIndex == allLevels.Count)
        {
            _currentMapLevelIndex--;
        }

        StartCoroutine(ShowCharacterCoroutine());
        // Detaching the content keeps drag or inertia from moving the map under the tween.
        // OnPinAnimationFinished puts mapRect back.
        scrollRect.content = null;

        _lvlButtonTo = allLevels[_currentMapLevelIndex].transform;
        _tmpVector3 = _lvlButtonTo.position;
        _tmpVector3 += _pinOffsetWithAnim;

        // Reuses the class-wide _tweenConfig with quartic ease in and out. Its completion callback
        // drives the popup and gift-box steps.
        _tweenConfig.position(_tmpVector3)
            .setEaseType(GoEaseType.QuartInOut)
            .onComplete(OnPinAnimationFinished);

        Go.to(mapPinPointer.transform, duration, _tweenConfig);
    }

    private IEnumerator ShowCharacterCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        LevelCompleted.Dispatch();
    }

    /// <summary>
    /// There are two passes. If the current level holds a locked gift box, the box is moved and
    /// scaled, and the scale tween calls this method again. By then _currentUnlockGiftBox is null,
    /// so the second pass enables the buttons and may open the pre-level popup.
    /// </summary>
    private void OnPinAnimationFinished(AbstractGoTween tween)
    {
        _isPinInAnimation = false;
        scrollRect.content = mapRect;

        // if there is no unlock gift box (it can be in another level)
        if (_currentUnlockGiftBox == null)
        {
            EnableAllMapAndUiButtons(true);

            // Start Popup
            if (!mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) || _unlockPopupAnimOutFinished)
            {
                // Recording the level makes later map loads treat its pin animation as done.
                // showStartingPinAnim, PlayStarsEffectOnMap and UpdatePinPositionOnMap all read
                // this record.
                mapStateModel.AddLevelWithFinishedPinAnimation(_currentGlobalLevelIndex);

                // The pre-level popup is skipped while
                // LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen is set; the recording above
                // still happens.
                if (!LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen)
                {
                    ShowPreLevelPopup(allLevels[_currentMapLevelIndex].GetComponent<LevelStation>());
                }

                _unlockPopupAnimOutFinished = false;
                scrollRect.vertical = true;
                Debug.Log("PIN ANIMATION vertical to true ");
            }
        }
        else // pop up the gift box that was already unlocked in this level!
        {
            // The box is reparented under this view and moved to the end of the sibling list so it
            // draws over the other map children. It then moves to this view's x and y at z 0 over
            // 1 second.
            GoTweenConfig _tweenConfig1 = new GoTweenConfig();
            _currentUnlockGiftBox.parent = this.gameObject.transform;// to get the best chance to view it.
            _currentUnlockGiftBox.SetAsLastSibling();

            Vector3 position = this.gameObject.transform.position;
            Vector3 target = new Vector3(position.x, this.gameObject.transform.position.y, 0);

            _tweenConfig1.position(target)
                .setEaseType(GoEaseType.QuartInOut);
            _currentUnlockGiftBox.GetChild(0).gameObject.SetActive(false); // This make it invisible for animation only!
            Go.to(_currentUnlockGiftBox, 1, _tweenConfig1);

            GoTweenConfig _tweenConfig2 = new GoTweenConfig();
            // Scales to an absolute 3 over 1 second, running alongside the move. Its completion
            // re-enters this method.
            _tweenConfig2.scale(3, false)
                .setEaseType(GoEaseType.QuartInOut)
                .onComplete(OnPinAnimationFinished);
            Go.to(_currentUnlockGiftBox, 1, _tweenConfig2);
            _currentUnlockGiftBox = null;
            // Scrolling stays locked until the second pass or the gift-box click turns it back on.
            scrollRect.vertical = false;
            Debug.Log("PIN ANIMATION vertical to false ");
        }
    }

    /// <summary>
    /// Disabling throws away the stored states and starts a fresh list. Enabling restores each
    /// recorded button: level buttons stay active whatever the flag, other buttons and parents show
    /// only when enabled and marked visible, and interactable needs both enable and the stored
    /// flag. The HUD buttons follow the same flag.
    /// </summary>
    private void EnableAllMapAndUiButtons(bool enable)
    {
        int i = 0;
        int k;
        if (!enable)
        {
            _buttonStates = new List<ButtonState>();
        }

        for (i = 0; i < _buttonStates.Count; i++)
        {
            if (_buttonStates[i].parentGO != null)
            {
                _buttonStates[i].parentGO.SetActive(enable && _buttonStates[i].Visibility);
            }

            _buttonStates[i].Button.gameObject.SetActive(_buttonStates[i].IsLevelButton || (enable && _buttonStates[i].Visibility));
            _buttonStates[i].Button.interactable = enable && _buttonStates[i].Interactable;
        }
        CheckHudButtons(enable);
    }

    /// <summary>
    /// Handler for RefreshHudButtons. It sets the shop's call-to-action mark from whether an
    /// upgrade can be bought, then re-applies the shop and costume cheats on top.
    /// </summary>
    private void CheckHUD()
    {
        UIMapButtonPair shop = hudButtons.Where(b => b.enumValue == UIMapButtons.SHOP).First();
        if (shop!= null)
        {
            Debug.Log("Shop button found in hud buttons");
            Button shopButton = shop.button;
            if (shopButton != null)
            {
                Transform shopActionMarki = shopButton.transform.parent.Find("CallToActionMark");
                if(shopActionMarki != null)
                {
                    Debug.Log("Shop action mark found");
                    shopActionMarki.gameObject.SetActive(GuiManager.IsUpgradeAvailableForPurchase());
                }
                else
                {
                    Debug.Log("Couldn't find shop action mark");
                }
            }
        }
        else
        {
            Debug.Log("Couldn't find shop button in hud buttons");
        }

        if (SROptions.Current.IsShopCheatUsed)
        {
            OnCheatToggle(this, "Unlock Shop");
        }

        if (SROptions.Current.IsCostumesCheatUsed)
        {
            OnCheatToggle(this, "Unlock Costumes");
        }
    }

    /// <summary>
    /// Each HUD button, or its parent when hasParent is set, is shown only when enable is true and
    /// the model lists its enum name as unlocked. When enabling, the shop and character-selection
    /// marks show if an item in that section can be bought with soft currency.
    /// </summary>
    private void CheckHudButtons(bool enable)
    {
        UnityEngine.Debug.Log("Check HUD Buttons");
        for (int i = 0; i < hudButtons.Count; i++)
        {
            if (hudButtons[i].hasParent)
            {
                hudButtons[i].button.transform.parent.gameObject.SetActive(enable &&
                                                                           mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            else
            {
                hudButtons[i].button.transform.gameObject.SetActive(enable &&
                                                                    mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }

            if (hudButtons[i].enumValue == UIMapButtons.SHOP)
            {
                if (enable)
                {
                    _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                    if (_callToActionMark != null)
                    {
                        _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
                    }
                }
            }

            if (hudButtons[i].enumValue == UIMapButtons.CHARACTER_SELECTION)
            {
                if (enable)
                {
                    _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                    if (_callToActionMark != null)
                    {
                        _callToActionMark.gameObject.SetActive(
                            itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION,
                                Currency.SOFT));
                    }
                }
            }
        }
        
         // The corridor button is switched on for every door except index 1, whatever the enable
         // flag is.
         if (LevelLoader.doorConfigData.index != 1)
         {
             tutorialMap.GoToCorridorButton.SetActive(true);
         }
    }

    /// <summary>
    /// Plays the star sound 0.1 seconds after the star effect is spawned.
    /// </summary>
    private IEnumerator PlayStarPopSound()
    {
        yield return new WaitForSeconds(0.1f);
        soundManager.PlaySound(CustomSoundMapping.Map.MapStarsAnimation, SoundLayer.Main);
    }

    /// <summary>
    /// Instantiates the two map prefabs for the current door and stacks them vertically. The last
    /// prefab index is door index * 2 - 1 and the first is the one before it. Door 1 uses prefabs
    /// 0-1, and door 3 uses prefabs 4-5. Each prefab's SetLevelNumbers receives the shared
    /// allLevels and allGates lists, which the rest of this class reads as the map's level and gate
    /// stations.
    /// </summary>
    public void GenerateMap()
    {
        allLevels = new List<GameObject>();

        int currentLevelinWorld = 0;
        float previousHeight = 0f;
        instancedHills = new List<GameObject>();

        const int NumberOfMapsInDoor = 2;
        const int DoorOffsetFromFirstMap = 1;
        int finalMapIndex = (LevelLoader.doorConfigData.index * NumberOfMapsInDoor) - DoorOffsetFromFirstMap;
        int firstMapIndex = finalMapIndex + 1 - NumberOfMapsInDoor;

        Debug.Log(String.Format("<<<++ MapUI: {0} {1} {2} {3}", LevelLoader.doorConfigData.index, LevelLoader.doorConfigData.name, firstMapIndex, finalMapIndex));

        for (int i = 0; i < mapPrefabs.Count; i++)
        {
            // Prefabs outside this door's pair are skipped; the loop index still sets the z
            // spacing below.
            if (i < firstMapIndex || i > finalMapIndex)
            {
                continue;
            }

            GameObject prefab = Instantiate(mapPrefabs[i], Vector3.zero, Quaternion.identity) as GameObject;
            
            instancedHills.Add(prefab);
            MapPrefabElement prefabElement = prefab.transform.GetComponent<MapPrefabElement>();
            prefab.transform.SetParent(mapModelParent.transform);
            prefab.transform.localScale = Vector3.one;
            prefab.transform.localEulerAngles = Vector3.zero;

            // Each hill sits on top of the previous ones, plus its own heightOffset. Example: a
            // first hill of height 2000 goes to y 0, and a second one with heightOffset 10 goes to
            // y 2010. z grows by 2 per prefab index.
            prefab.transform.localPosition = new Vector3(0f, previousHeight + prefabElement.heightOffset,
                i * 2f);
            previousHeight += prefabElement.height;

            prefabElement.SetLevelNumbers(allLevels, allGates, gateIndexes);
        }
    }

    /// <summary>
    /// Converts the position of the level before _currentMapLevelIndex into the ScrollRect's
    /// normalized vertical position, where 1 is the top. The base is that level's offset divided by
    /// 4547 plus half of 2048/4547 (about 0.2252). Example: an offset of 1000 gives 0.2199 + 0.2252
    /// = 0.445. A ratio correction then grows with the distance from the middle level.
    /// </summary>
    void ScrollMapOnCurrentLevelButton()
    {
        const float mapHeaderHeight = 4547f;
        const float mapHeight = 2048f;
        float lvlOffset = 0f;
        int tmpIndex = _currentMapLevelIndex - 1;

        // The loop only looks up the station at tmpIndex. If tmpIndex is -1 or out of range,
        // lvlOffset stays 0.
        for (int i = 0; i < allLevels.Count; i++)
        {
            if (tmpIndex == i)
            {
                lvlOffset = allLevels[i].GetComponent<RectTransform>().offsetMin.y +
                            allLevels[i].transform.parent.localPosition.y;
                break;
            }
        }

        float pos = lvlOffset / mapHeaderHeight;
        float posOffset = (mapHeight / mapHeaderHeight) / 2f;
        // Integer division picks the middle level. With 21 levels the middle is 10, while the
        // ratio below divides by 10.5.
        int relativeLevelIndex = tmpIndex - allLevels.Count / 2;
        float posOffsetByLevelRatio = posOffset * relativeLevelIndex / (allLevels.Count / 2f);
        pos += posOffset;

        // The last five levels pin the view to the top, and the first four pin it to the bottom.
        // Example with 20 levels: tmpIndex 15 gives 1, and tmpIndex 3 gives 0.
        if (tmpIndex >= allLevels.Count - 5 && tmpIndex <= allLevels.Count - 1)
        {
            pos = 1f;
        }
        else if (tmpIndex < 4)
        {
            pos = 0f;
        }
        else
        {
            pos += posOffsetByLevelRatio;
        }

        if (pos > 1f)
        {
            pos = 1f;
        }

        // While StartWithPinAnimation has detached the content, no scroll is applied and an error
        // is logged instead.
        if ((scrollRect != null) && (scrollRect.content != null))
        {
            scrollRect.verticalNormalizedPosition = pos;
        }
        else
        {
            Debug.LogError("Attempt to ScrollMapOnCurrentLevelButton with scrollRect == null or scrollRect.content == null");
        }
    }

    void ShowDebugButtons()
    {
        winDebugButtonImage.gameObject.SetActive(true);
        backToCorridorDebugButton.SetActive(true);
        spendHeartDebugButton.SetActive(true);
        maxheartsDebugButton.SetActive(true);
    }

    /// <summary>
    /// After the delay, it dispatches the prompt and rate-us requests for the current level unless
    /// the model records them as already shown there. Receivers decide whether to open anything.
    /// Star achievements are then checked.
    /// </summary>
    IEnumerator WaitToShowPromptScreens(float delay)
    {
        yield return new WaitForSeconds(delay);

        int maxLevelIndex = progressStateModel.GetMaxLevel();

        if (!mapStateModel.FBShowedAtLevel(_currentGlobalLevelIndex))
        {
            DevDebug.Log(">>>  FBShowedAtLevel.....");
            showPromptPanel.Dispatch(_currentGlobalLevelIndex);
        }

        if (!mapStateModel.RateUsShowedAtLevel(_currentGlobalLevelIndex))
        {
            DevDebug.Log(">>>  RateUsShowedAtLevel.....");
            showRateUsPanel.Dispatch(_currentGlobalLevelIndex);
        }

        SendAchievementData();
    }

    /// <summary>
    /// The thresholds are cumulative: 250 stars completes the first two achievements. The total
    /// covers this door's levels only, and each map load completes them again.
    /// </summary>
    private void SendAchievementData()
    {
        if (totalInGameEarnedStars >= 100)
        {
            achievementManager.Complete("So_Shiny");
        }

        if (totalInGameEarnedStars >= 200)
        {
            achievementManager.Complete("Shining_Bright");
        }

        if (totalInGameEarnedStars >= 300)
        {
            achievementManager.Complete("Star_Hoarder");
        }
    }

    /// <summary>
    /// Styles every gate and level station from stored stars. A starred level is drawn as
    /// completed. A zero-star level directly after a starred one, or at the very start, becomes
    /// current if its gate is open, and is locked otherwise. The method also adds gift boxes and
    /// graduation caps, adds each level's stars to its gate, and sets lastFoundLevel and
    /// _currentGlobalLevelIndex.
    /// </summary>
    void ResolveAllLevels()
    {
        totalInGameEarnedStars = 0;
        int currentLevelEarnedStars;
        int previousLevelEarnedStars = -1;

        for (int i = 0; i < allGates.Count; i++)
        {
            var levelStation = allGates[i].GetComponent<LevelStation>();
            levelStation.SetMapUI(this);
            // A gate's levelindex is its gate number, not a level number. ShowGatePopup,
            // UnlockGateWithCurrency and IsGateUnlockedWithCurrency use it as that index.
            levelStation.levelindex = i;
            if (i < gateRequirements.Length)
                levelStation.gateRequirements = gateRequirements[i];
            if (levelStation.isGate == true)
            {
                levelStation.button.image.sprite = gateSprite;
                levelStation.button.interactable = true;
            }
        }

        int currentGate = 0;

        for (int i = 0; i < allLevels.Count; i++)
        {
            var levelStation = allLevels[i].GetComponent<LevelStation>();
            levelStation.SetMapUI(this);

            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[levelStation.levelindex];

            TabTale.GameElementData levelDataStars =
                levelStateModel.GetLevelProgress(levelName, (System.Enum)Game.LevelProgress.LEVEL_STARS);
            currentLevelEarnedStars = levelDataStars.value;

            // The level named "1" is treated as having 3 stars whatever is stored, so the map
            // always opens past it.
            if (levelName == "1")
            {
                currentLevelEarnedStars = 3;
            }

            // The gate advances by at most one per level, once the 1-based position passes the
            // current threshold. With gateIndexes {10}, the level at i = 10 moves on to gate 1,
            // and no stars are added when that gate does not exist.
            if (currentGate < allGates.Count)
            {
                if ((i + 1) > gateIndexes[currentGate])
                {
                    currentGate++;
                }

                if (currentGate < allGates.Count)
                {
                    allGates[currentGate].GetComponent<LevelStation>().gateStars += currentLevelEarnedStars;
                }
            }

            totalInGameEarnedStars += currentLevelEarnedStars;

            // lastFoundLevel is only set while it is still negative, so the first qualifying level
            // wins and later calls of this method keep it.
            if (lastFoundLevel < 0)
            {
                //we remember the first no-star or NOT-last-star-level
                if (currentLevelEarnedStars == 0 || (currentLevelEarnedStars > 0 && levelStation.levelindex >= 99))
                {
                    lastFoundLevel = levelStation.levelindex;
                }
            }

            FillMapStars(levelStation, currentLevelEarnedStars);
            bool currentLevelIsCurrentLevel = false;

            if (currentLevelEarnedStars > 0)
            {
                levelStation.LevelCompleted();
                levelStation.button.image.sprite = vanquishedLevelSprite;
                levelStation.button.interactable = true;
                levelStation.InnerImage.sprite = CompletedLevelInnerImage;
            }
            else if ((currentLevelEarnedStars == 0) && (previousLevelEarnedStars > 0 || previousLevelEarnedStars == -1))
            {
                // The first gate section is always open. Later sections need the previous gate to
                // be unlocked by progress or bought with currency; otherwise the level is drawn
                // locked.
                if (currentGate == 0 || allGates[currentGate - 1].GetComponent<LevelStation>()
                        .IsGateUnlocked(lastFoundLevel,
                            gateIndexes) || mapStateModel.IsGateUnlockedWithCurrency(currentGate-1))
                {
                    levelStation.CurrentLevel();
                    levelStation.button.image.sprite = currentLevelSprite;
                    levelStation.button.interactable = true;
                    levelStation.InnerImage.sprite = CurrentLevelInnerImage;
                    currentLevelIsCurrentLevel = true;
                    // A current level also sets the global index used for gift boxes, caps, popups
                    // and the pin record.
                    _currentGlobalLevelIndex = levelStation.levelindex;
                }
                else
                {
                    levelStation.LevelNotCompleted();
                    levelStation.button.image.sprite = disabledLevelSprite;
                    levelStation.button.interactable = false;
                    levelStation.InnerImage.sprite = UncompletedLevelInnerImgae;
                }
            }
            else
            {
                levelStation.LevelNotCompleted();
                levelStation.button.image.sprite = disabledLevelSprite;
                levelStation.button.interactable = false;
                levelStation.InnerImage.sprite = UncompletedLevelInnerImgae;
            }


            string itemIdGatedBehindCurrentLevel = string.Empty;
            // Levels listed in the config's unlocks get a gift box while the item is still locked.
            // Once it is unlocked, a leftover child of the spawn point is destroyed.
            if (mapConfigData.unlocks.TryGetValue(levelName, out itemIdGatedBehindCurrentLevel))
            {
                if (!mapStateModel.ItemIsUnlocked(itemIdGatedBehindCurrentLevel))
                {
                    UnityEngine.Object prefab = Resources.Load("Prefabs/UnlockGiftBox");
                    GameObject unlockGiftBoxObj = Instantiate(prefab) as GameObject;
                    levelStation.unlockGiftGroupId = itemIdGatedBehindCurrentLevel;

                    unlockGiftBoxObj.GetComponent<Button>().onClick.AddListener(() =>
                        OnClickHandlerUnlockGiftBox(levelStation));

                    unlockGiftBoxObj.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
                    unlockGiftBoxObj.transform.localPosition = new Vector3(0, 0, -147f);
                    unlockGiftBoxObj.transform.localScale = Vector3.one;

                    // For cases when you scroll to the corridor and close the app. Then when you reopen the 
                    // app you need to resume the game since you didn't pass the end of the level/match.
                    if (levelStation.levelindex == _currentGlobalLevelIndex)
                    {
                        // The box's first child is switched on here; OnPinAnimationFinished hides
                        // it again before tweening the box.
                        if (unlockGiftBoxObj.transform.GetChild(0) != null)
                        {
                            _currentUnlockGiftBox = unlockGiftBoxObj.transform;
                            _currentUnlockGiftBox.GetChild(0).gameObject.SetActive(true);
                        }
                    }

                    // The box is clickable only on the current level and only when the previous
                    // level has stars. Other boxes are shown but inert.
                    if (previousLevelEarnedStars >= 1 && currentLevelIsCurrentLevel != false)
                    {
                        unlockGiftBoxObj.GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        unlockGiftBoxObj.GetComponent<Button>().interactable = false;
                    }

                    levelStation.unlockGiftBox = unlockGiftBoxObj;

                }
                else
                {
                    if (levelStation.unlockGiftBoxSpawnPoint.transform.childCount > 0)
                    {
                        Destroy(levelStation.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                    }
                }
            }

            if (mapConfigData.unlockDoorPoints.TryGetValue(levelName, out _unlockNextDoorkId))
            {
                // A cap is added only when a current level has been found earlier and this level
                // is not it. The level before this one gets the graduation sprite.
                if (_currentGlobalLevelIndex > 0 && _currentGlobalLevelIndex != levelStation.levelindex)
                {
                    UnityEngine.Object prefab = Resources.Load("Prefabs/GraduatingCapBox");
                    GameObject unlockGraduatingCapBox = Instantiate(prefab) as GameObject;

                    if (unlockGraduatingCapBox != null)
                    {
                        unlockGraduatingCapBox.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
                        unlockGraduatingCapBox.transform.localPosition = new Vector3(0, 0, -1200f);
                        unlockGraduatingCapBox.transform.localScale = Vector3.one;

                        int previousLevelIndex = 0;
                        previousLevelIndex = allLevels.IndexOf(levelStation.gameObject) - 1;
                        allLevels[previousLevelIndex].GetComponent<LevelStation>().button.image.sprite =
                            graduationLevelSprite;
                    }
                }
            }

            previousLevelEarnedStars = currentLevelEarnedStars;
        }

        // Gates whose section is unlocked, by progress or by currency, switch to the unlocked
        // sprite and stop being clickable.
        for (int i = 0; i < allGates.Count; i++)
        {
            var levelStation = allGates[i].GetComponent<LevelStation>();
            levelStation.DisplayGateNumbers();
            if (levelStation.IsGateUnlocked(lastFoundLevel,
                gateIndexes) || mapStateModel.IsGateUnlockedWithCurrency(i))
            {
                levelStation.button.image.sprite = gateSpriteUnlocked;
                levelStation.button.interactable = false;
            }
        }

        //count stars of last level in last prefab
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        // Stars on the name at position allLevels.Count - 1 of levelNames switch on the
        // MoreLevelsText child of the last instantiated hill.
        levelName = mapConfigData.levelNames[allLevels.Count - 1];
        TabTale.GameElementData levelData = levelStateModel.GetLevelProgress(levelName, (System.Enum)Game.LevelProgress.LEVEL_STARS);
        int stars = levelData.value;
        if (stars > 0)
        {
            Transform soonText =
                instancedHills[instancedHills.Count - 1].transform.FindChild("MoreLevelsText");
            if (null != soonText)
            {
                soonText.gameObject.SetActive(true);
            }
        }

        if (unlockAllLevels.activeSelf)
        {
            unlockAllLevels.SetActive(false);
        }
    }

    // To start match from the last unfinished level if it was minimizing the app when the pin animation + popup appear
    // So resume the game:
    private bool showStartingPinAnim(int currentGlobalLevelIndex)
    {
        // True only when the first level of this door's map has zero stars and the given level's
        // pin animation is not recorded as finished.
        mapConfigData = mapConfigModel.GetMapConfigById("Default");
        levelName = mapConfigData.levelNames[allLevels[0].GetComponent<LevelStation>().levelindex];
        TabTale.GameElementData levelData = levelStateModel.GetLevelProgress(levelName, (System.Enum)Game.LevelProgress.LEVEL_STARS);

        return (levelData.value == 0 && !mapStateModel.IsFinishedPinAnimation(currentGlobalLevelIndex));
    }

    /// <summary>
    /// Picks the level after the last starred one. If nothing has stars, or the last starred level
    /// is the final level, that level itself is used. Example with 10 levels: stars on positions
    /// 0-3 give map index 4, and stars on all ten keep 9. The pin is then either animated in or
    /// placed directly.
    /// </summary>
    public void UpdatePinPositionOnMap()
    {
        _currentMapLevelIndex = 0;
        bool _foundCurrentLevel = false;

        for (int i = 0; i < allLevels.Count; i++)
        {
            var levelStation = allLevels[i].GetComponent<LevelStation>();
            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[levelStation.levelindex];
            TabTale.GameElementData levelData = levelStateModel.GetLevelProgress(levelName, (System.Enum)Game.LevelProgress.LEVEL_STARS);
            if (levelData.value > 0) // Level has stars; so not current
                                     // for existing player on level 1 with 0 stars then _currentMapLevelIndex = 0
            {
                _currentMapLevelIndex = i;
                _foundCurrentLevel = true;
            }
        }

        if (_currentMapLevelIndex == 0 && !_foundCurrentLevel ||
            _currentMapLevelIndex == allLevels.Count - 1)
        {
            _currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
        }
        else
        {
            _currentMapLevelIndex += 1; // + 1 to add 0th level on Map
            _currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
        }

        // At a map's very start the view scrolls and the pin tween begins at once, unless a popup
        // is holding it.
        if (showStartingPinAnim(_currentGlobalLevelIndex))
        {
            ScrollMapOnCurrentLevelButton();
            if (!_waitWithPinAnim)
            {
                StartWithPinAnimation(1f);
            }
        }
        else
        {
            Transform lvlButtonTo = null;

            // Without a recorded pin animation, the pin is parked on the previous level so the
            // later tween moves it forward. At position 0 it is offset from where it already is.
            if (_currentMapLevelIndex > 0)
            {
                lvlButtonTo = allLevels[
                    (!mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex)) ? _currentMapLevelIndex - 1 : _currentMapLevelIndex]
                    .transform;
            }
            else if (_currentMapLevelIndex == 0)
            {
                lvlButtonTo = !mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex)
                    ? mapPinPointer.transform
                    : allLevels[0].transform;
            }

            pinOffset = _pinOffsetWithAnim;

            mapPinPointer.transform.position = lvlButtonTo.position + pinOffset;
        }
    }

    /// <summary>
    /// Star k is lit when the level has at least k stars: 2 stars gives on, on, off. The container
    /// is hidden for zero stars, but all three images are re-activated.
    /// </summary>
    void FillMapStars(LevelStation levelStation, int currentLevelEarnedStars)
    {
        levelStation.star1.sprite = currentLevelEarnedStars < 1 ? starOff : starOn;
        levelStation.star2.sprite = currentLevelEarnedStars < 2 ? starOff : starOn;
        levelStation.star3.sprite = currentLevelEarnedStars < 3 ? starOff : starOn;

        levelStation.stars.SetActive(currentLevelEarnedStars >= 1);
        levelStation.star1.gameObject.SetActive(true);
        levelStation.star2.gameObject.SetActive(true);
        levelStation.star3.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns -1 when LevelLoader.levelName is empty or not among the configured level names.
    /// </summary>
    int GetReturnLevelIndex()
    {
        int returnLevelIndex = -1;

        if (LevelLoader.levelName != String.Empty)
        {
            returnLevelIndex = mapConfigData.levelNames.IndexOf(LevelLoader.levelName);
        }

        return returnLevelIndex;
    }

    /// <summary>
    /// After the star effect, the real star sprites are filled in and the pin tween starts, unless
    /// a popup is holding it.
    /// </summary>
    IEnumerator WaitOnEndStarsEffectToFillStarsImage(LevelStation levelStation, int currentLevelEarnedStars, float wait)
    {
        yield return new WaitForSeconds(wait);
        FillMapStars(levelStation, currentLevelEarnedStars);

        if (!_waitWithPinAnim)
        {
            StartWithPinAnimation(1f);
        }
    }

    //show stars for finished levels
    private void PlayStarsEffectOnMap()
    {
        // If the pin animation for the current level is already recorded, nothing replays and the
        // buttons come back at once.
        if (mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex))
        {
            EnableAllMapAndUiButtons(true);
            return;
        }

        // The level just finished is the one before the current position. At position 0 nothing is
        // found, and no effect or tween starts here.
        int lastFinishedLevelIndex = 0;
        lastFinishedLevelIndex = _currentMapLevelIndex - 1;

        LevelStation lastFinishedLevelStation = null;
        for (int i = 0; i < allLevels.Count; i++)
        {
            if (lastFinishedLevelIndex == i)
            {
                lastFinishedLevelStation = allLevels[i].GetComponent<LevelStation>();
                break;
            }
        }

        // The static star images are hidden while the effect plays. The effect prefab is spawned
        // under the stars container.
        if (lastFinishedLevelStation != null)
        {
            int currentLevelEarnedStars =
                levelStateModel.GetLevelProgress(mapConfigData.levelNames[lastFinishedLevelStation.levelindex],
                    (System.Enum)Game.LevelProgress.LEVEL_STARS).value;
            lastFinishedLevelStation.stars.SetActive(true);
            lastFinishedLevelStation.star1.gameObject.SetActive(false);
            lastFinishedLevelStation.star2.gameObject.SetActive(false);
            lastFinishedLevelStation.star3.gameObject.SetActive(false);
            GameObject starEffectAnimationGOInst =
                Instantiate<GameObject>(starsEffectMapPrefab);
            starEffectAnimationGOInst.transform.parent = lastFinishedLevelStation.stars.transform;
            starEffectAnimationGOInst.transform.localPosition = Vector3.zero;
            starEffectAnimationGOInst.transform.localScale = Vector3.one;

            //because logic for calculating number of stars needs '<' than instead of '<='
            if (currentLevelEarnedStars > starEffectAnimationGOInst.transform.childCount)
            {
                // Example: with 3 stored stars and an effect of 2 children, the count drops to 2.
                // Child 1 plays, and FillMapStars later lights only 2 stars.
                currentLevelEarnedStars--;
            }

            if (currentLevelEarnedStars > 0)
            {
                StartCoroutine(PlayStarPopSound());

                // Child index stars - 1 is the particle for the final earned star: 3 stars plays
                // child 2.
                ParticleSystem lastStar = starEffectAnimationGOInst.transform.GetChild(currentLevelEarnedStars - 1)
                    .gameObject.GetComponent<ParticleSystem>();
                lastStar.gameObject.SetActive(true);
                lastStar.Stop();
                lastStar.Play();
                lastStar.startLifetime = lastStar.startLifetime;
            }

            StartCoroutine(WaitOnEndStarsEffectToFillStarsImage(lastFinishedLevelStation, currentLevelEarnedStars, 1f));
        }
    }

    /// <summary>
    /// Unsubscribes the signal handlers added in Start so dispatches after destruction do not reach
    /// this view.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        openPreLevelPopup.RemoveListener(OnOpenPreLevelPopup);
        energyChargeCompleteSignal.RemoveListener(OnEnergyChargeCompleteSignal);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
        currencyStateChanged.RemoveListener(OnCurrencyChanged);
        quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
        restorePurchaseClicked.RemoveListener(RestorePurchase);
        gateUnlockWithCurrencySignal.RemoveListener(UnlockGateWithCurrency);
        preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);
        shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
        shopClosedSignal.RemoveListener(OnShopClosedSignal);
        catalogOpenedSignal.RemoveListener(OnCatalogOpenedSignal);
        catalogClosedSignal.RemoveListener(OnCatalogClosedSignal);
        characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
        characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
        unlockPopupAnimationOutFinished.RemoveListener(OnUnlockPopupAnimationOutFinished);
        modalSelectHeroPopupAnimationOutFinished.RemoveListener(OnModalSelectHeroPopupAnimationOutFinished);
        rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationOutFinished);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
        dailyRewardAnimationOutFinished.RemoveListener(OnDailyRewardAnimationOutFinished);
        fakeEmptyModalClosedSignal.RemoveListener(OnFakeEmptyModalClosedSignal);
        fakeEmptyCatalogModalClosedSignal.RemoveListener(OnFakeCatalogModalClosedSignal);
        UpdateCharacterIcon.RemoveListener(UpdateIcons);
        RefreshHudButtons.RemoveListener(CheckHUD);
        corridorDoorUnlocked.RemoveListener(OnCorridorDoorUnlocked);
    }

    /// <summary>
    /// With social login allowed and the player logged in, the login rewards are granted and a
    /// prompt opens 1 second later. This happens only while the inventory lacks the FbConnect item.
    /// </summary>
    void CheckRewardsAfterLogingToFbAndOpenPrompt()
    {
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            return;
        }
        if (generalServices.FacebookIsLogged() && !inventoryStateModel.HasItem("FbConnect"))
        {
            generalServices.GiveTheFbRewardsToPlayer();
            StartCoroutine(WaitToShowFbPromptScreen(1f));
        }
    }

    /// <summary>
    /// Holds the pin tween, then opens the unlock popup for the station's gift group. openPreLevel
    /// tells the popup whether a level click started it.
    /// </summary>
    void OpenUnlockPopup(bool openPreLevel, LevelStation levelStation, string unlockItemId = "")
    {
        _waitWithPinAnim = true;

        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/UnlockPopup", IModalMaskType.Masked));

        unlockPopupModalStarted.Dispatch(openPreLevel, levelStation.unlockGiftGroupId, levelStation, unlockItemId);
    }

    /// <summary>
    /// Each Open method adds its modal handle first and then dispatches the matching started signal
    /// carrying the popup's data.
    /// </summary>
    void OpenGatePopup(LevelStation levelStation, int actualLevel, int beforeGateLevel)
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/GatesListView", IModalMaskType.Masked));

        gatePanelModalStarted.Dispatch(levelStation, actualLevel, beforeGateLevel);
    }

    void OpenPreLevelPopup(LevelStation levelStation)
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked));

        preLevelPopupModalStarted.Dispatch(levelStation.levelindex);
    }

    void OpenOutOfLivesPopup()
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked));
        outOfLivesPopupModalStarted.Dispatch();
    }

    void OpenGetMoreLivesPopup()
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/GetMoreLivesPopup", IModalMaskType.Masked));
        getMoreLivesPopupModalStarted.Dispatch();
    }

    /// <summary>
    /// Opens the shop window plus an empty non-masked placeholder modal. Closing the placeholder
    /// raises FakeEmptyModalClosedSignal, which restores the cameras and resumes the pin. The first
    /// visit also finishes a map tutorial step.
    /// </summary>
    void OpenShop(string insufficientCurrencyType = "")
    {
        ShopWindow.StoreEnteredSource = "MAP";
        GuiManager.ShowWindow("Shop");
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/Empty", IModalMaskType.NonMasked), false, false);
        shopModalStarted.Dispatch(ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);

        if (!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
        {
            finishTutorialMapStep.Dispatch();
        }
    }

    /// <summary>
    /// The first open also finishes the character-selection map tutorial step.
    /// </summary>
    void OpenCharacterSelection()
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked));
        characterSelectionModalStarted.Dispatch();

        if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
        {
            finishTutorialMapStep.Dispatch();
        }
    }

    // Destroy all previous gift boxes, Sets stars
    void UnlockAllLevelsBeforeThis(LevelStation levelStation)
    {
        // Win-debug path. Every level from the player's max level up to the clicked one is written
        // as won, with 2 stars and the three-star score. Its gift unlock is granted, and the view
        // is then rebuilt from the new data.
        string levelName = mapConfigData.levelNames[levelStation.levelindex];

        foreach (GameObject lvl in allLevels)
        {
            LevelStation lvlSt = lvl.GetComponent<LevelStation>();

            if (lvlSt.levelindex <= levelStation.levelindex && lvlSt.levelindex >= progressStateModel.GetMaxLevel())
            {
                // Completing levels with index above 7 also unlocks the shop, yearbook and
                // character-selection buttons.
                if (lvlSt.levelindex > 7)
                {
                    if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.SHOP.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMapButtons.SHOP.ToString());
                    }

                    if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.YEARBOOK.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMapButtons.YEARBOOK.ToString());
                    }

                    if (!mapStateModel.HudButtonIsUnlocked(UIMapButtons.CHARACTER_SELECTION.ToString()))
                    {
                        mapStateModel.AddToUnlockedHudButtons(UIMapButtons.CHARACTER_SELECTION.ToString());
                    }
                }

                string lvlName = mapConfigData.levelNames[lvlSt.levelindex];
                LevelConfigData config = levelConfigModel.GetLevelConfigById(lvlName);

                int score = config.threeStarsScore;

                TabTale.LevelStateData data = new TabTale.LevelStateData();
                data.id = lvlName;
                data.score = score;

                // Stores 2 stars even though all three star sprites are set on below. The
                // ResolveAllLevels call at the end redraws them from the stored 2.
                TabTale.GameElementData GameElData =
                    new TabTale.GameElementData(GameElementType.State, LevelProgress.LEVEL_STARS.ToString(), 2);
                data.progress.Add(GameElData);


                GameElData = new TabTale.GameElementData(GameElementType.State, LevelProgress.LEVEL_SCORE.ToString(), score);
                data.progress.Add(GameElData);

                data.status = TabTale.MatchStatus.Won;

                levelStateModel.SetLevel(data);

                lvlSt.button.image.sprite = vanquishedLevelSprite;
                levelStation.InnerImage.sprite = CompletedLevelInnerImage;

                lvlSt.star1.sprite = starOn;
                lvlSt.star2.sprite = starOn;
                lvlSt.star3.sprite = starOn;

                // A non-empty gift group is marked unlocked and announced. One copy of its item is
                // added unless the group is upgradeable, and the box under the spawn point is
                // destroyed.
                if (lvlSt.unlockGiftGroupId != string.Empty)
                {
                    mapStateModel.AddToUnlocked(lvlSt.unlockGiftGroupId);
                    newStuffUnlocked.Dispatch(lvlSt.unlockGiftGroupId);

                    TabTale.ItemGroupConfigData groupDataForUnlock = itemGroupConfigModel.GetConfig(lvlSt.unlockGiftGroupId);
                    TabTale.ItemConfigData dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock(groupDataForUnlock);

                    if (!itemServices.isUpgradebale(groupDataForUnlock))
                    {
                        inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
                    }

                    if (groupDataForUnlock == null && dataItemForUnlock == null)
                    {
                        Debug.LogError("Trying to UpgradeToNextLevel with null values for groupDataForUnlock or dataItemForUnlock !");
                    }

                    Destroy(lvlSt.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
                }
            }

            //this level is the one we need to start to win
            if (lvlSt.levelindex == levelStation.levelindex)
            {
                // The clicked level also has a match started and ended as won, so the model
                // records the win.
                matchStateModel.StartMatchInLevel(levelName);
                matchStateModel.EndMatch(MatchStatus.Won);
            }
        }

        ResolveAllLevels();
    }

    /// <summary>
    /// True only when soft currency covers the first listed MysteryBox cost and lastFoundLevel is
    /// at or past TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS.
    /// </summary>
    bool IsMysteryBoxAvailableInShop()
    {
        bool result = false;
        ItemConfigData mysteryBoxItemConfigData = itemConfigModel.GetConfig("MysteryBox");

        int currentFirstCheaperMysteryBoxCost = mysteryBoxItemConfigData.costs[0].value;
        bool enoughMoneyForFirstMysteryBox = currencyStateModel.GetCurrencyAmount((System.Enum)Currency.SOFT) >= currentFirstCheaperMysteryBoxCost;
        bool nextLevelIsBeyondTutorial = lastFoundLevel >= TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS;

        if (enoughMoneyForFirstMysteryBox)
        {
            if (nextLevelIsBeyondTutorial)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// The video button shows only when today's video, compared by the server's local day of year,
    /// has not been used and a rewarded ad is ready.
    /// </summary>
    private void CheckIfVideoIsAvailable()
    {
        if (mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear) == false)
        {
            if (rewardedAds.IsAdReady())
            {
                getMoneyButton.SetActive(true);
            }
            else
            {
                getMoneyButton.SetActive(false);
            }
        }
        else
        {
            getMoneyButton.SetActive(false);
        }
    }

    void DisableSoundForVideoAd()
    {
        ToggleSoundState();
    }

    /// <summary>
    /// soundWasON records that this class muted the music. The first call mutes unmuted music, and
    /// the next call unmutes and resets. If the music was already muted on the first call, the else
    /// branch unmutes it.
    /// </summary>
    public void ToggleSoundState()
    {
        if (!soundManager.IsLayerMuted(SoundLayer.Music) && soundWasON == false)
        {
            soundWasON = true;
            soundManager.MuteSoundLayer(SoundLayer.Music);
        }
        else
        {
            soundWasON = false;
            soundManager.UnMuteSoundLayer(SoundLayer.Music);
        }
    }

    /// <summary>
    /// Pulses the energy HUD 1 second after energy is fully recharged.
    /// </summary>
    IEnumerator WaitToPulseEnergyHud(float wait)
    {
        yield return new WaitForSeconds(wait);
        energyHudAnimator.SetTrigger("Pulse");
    }

    IEnumerator WaitToShowFbPromptScreen(float wait)
    {
        yield return new WaitForSeconds(wait);

        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
        promptModalStarted.Dispatch(true, true);
    }

    /// <summary>
    /// Only hudCamera is null-checked; when it exists, both cameras follow show.
    /// </summary>
    void EnableOrDisableMapAndHUDCameras(bool show)
    {
        if ((hudCamera) != null)
        {
            hudCamera.gameObject.SetActive(show);
            mapCamera.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Refreshes the shop and character-selection marks for unlocked buttons only. It then sets the
    /// shop button's marker controller from whether an upgrade can be bought.
    /// </summary>
    void OnCurrencyChanged()
    {
        UnityEngine.Debug.Log("OnCurrencyChange!");
        for (int i = 0; i < hudButtons.Count; i++)
        {
            if (hudButtons[i].enumValue == UIMapButtons.SHOP && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
                }
            }

            if (hudButtons[i].enumValue == UIMapButtons.CHARACTER_SELECTION &&
                mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(
                        itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION,
                            Currency.SOFT));
                }
            }
        }

        CallToActionMarkerController callToActionMarkerController = ShopButton.GetComponentInChildren<CallToActionMarkerController>(true);
        if (callToActionMarkerController != null)
        {
            callToActionMarkerController.gameObject.SetActive(GuiManager.IsUpgradeAvailableForPurchase());
        }
        else
        {
            UnityEngine.Debug.Log("ShopButtonMarker is not available");
        }
    }

    //////////////////////////////////////////////////////////////////////////
    // PUBLIC METHODS
    public void OnClickHandlerWatchRewardVideo()
    {
        // Mutes the music and subscribes OnRewardVideoSignal before requesting the ad. The reward
        // is one SummonTom item. If the video is unavailable, the button is hidden.
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear) == false)
        {
            if (rewardedAds.IsAdReady())
            {
                DisableSoundForVideoAd();
                rewardedAdResultSignal.AddListener(OnRewardVideoSignal);
                GameElementData reward = new GameElementData(GameElementType.Item, "SummonTom", 1);
                requestRewardedAdsSignal.Dispatch(reward);
            }
            else
            {
                getMoneyButton.SetActive(false);
            }
        }
        else
        {
            getMoneyButton.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles win-debug mode. Turning it on saves every level button's interactable flag and makes
    /// all of them clickable, so ShowPreLevelPopup routes clicks to UnlockAllLevelsBeforeThis.
    /// Turning it off restores the saved flags only for levels at or beyond the max level; earlier
    /// levels stay clickable.
    /// </summary>
    public void OnClickHandlerWinDebug()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (winDebugEnabled)
        {
            foreach (var pair in levelsButtonInteractableStatus)
            {
                if (pair.Key >= progressStateModel.GetMaxLevel())
                {
                    foreach (GameObject lvl in allLevels)
                    {
                        if (pair.Key == lvl.GetComponent<LevelStation>().levelindex)
                        {
                            lvl.GetComponent<LevelStation>().button.interactable = pair.Value;
                        }
                    }
                }
            }

            winDebugEnabled = false;
            winDebugButtonImage.color = Color.white;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.black;
        }
        else
        {
            levelsButtonInteractableStatus.Clear();
            foreach (GameObject lvl in allLevels)
            {
                int key = lvl.GetComponent<LevelStation>().levelindex;
                bool val = lvl.GetComponent<LevelStation>().button.interactable;
                // Dictionary.Add throws on a repeated key, so station levelindex values must be
                // unique here.
                levelsButtonInteractableStatus.Add(key, val);
            }

            foreach (GameObject lvl in allLevels)
            {
                lvl.GetComponent<LevelStation>().button.interactable = true;
            }

            winDebugEnabled = true;
            winDebugButtonImage.color = Color.gray;
            winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
        }
    }

    /// <summary>
    /// Kills the pending unlock popup before leaving, so it cannot open after the corridor loads.
    /// </summary>
    public void OnClickHandlerBackOnCorridor()
    {
        if (!_isButtonAllowed)
        {
            return;
        }

        if (_unlockScreenTimer != null)
        {
            _unlockScreenTimer.Kill();
        }
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (_tutorialGoToCorridorStarted && mapStateModel.IsTutorialGoToCorridorShown() == false)
        {
            mapStateModel.SetTutorialGoToCorridorShown();
        }

        LevelLoader.LoadCorridor();
    }

    public void ShowGatePopup(LevelStation station)
    {
        // Passes the first open level and the gate's threshold, looked up by the gate number
        // stored in its levelindex.
        OpenGatePopup(station, lastFoundLevel, gateIndexes[station.levelindex]);
    }

    /// <summary>
    /// Handler for GateUnlockWithCurrencySignal; it acts only when the model confirms the purchase.
    /// The level at allLevels[gateIndexes[n]] becomes current, and the pin jumps there with a 0.4
    /// upward offset. Example: with {10}, gate 0 opens the 11th station, which is the first level
    /// ResolveAllLevels assigns past that gate.
    /// </summary>
    public void UnlockGateWithCurrency(LevelStation station)
    {
        if (mapStateModel.IsGateUnlockedWithCurrency(station.levelindex))
        {
            station.button.image.sprite = gateSpriteUnlocked;
            station.button.interactable = false;
            int indexOfLastLevel = gateIndexes[station.levelindex];
            LevelStation actualLevel = allLevels[indexOfLastLevel].GetComponent<LevelStation>();
            actualLevel.button.image.sprite = currentLevelSprite;
            actualLevel.button.interactable = true;
            actualLevel.InnerImage.sprite = CurrentLevelInnerImage;
            mapPinPointer.transform.position = actualLevel.transform.position + new Vector3( 0, 0.4f, 0);
            gatePanelAnimationOutFinished.Dispatch();
        }
    }

    /// <summary>
    /// Starts the held tween once and clears the flag, so later popup closes do not restart it.
    /// </summary>
    void ContinueWithPinAnimation()
    {
        if (_waitWithPinAnim)
        {
            StartWithPinAnimation(1f);
            _waitWithPinAnim = false;
        }
    }

    /// <summary>
    /// Ignored while the door is locked. A level whose gift box is gone, or already seen, opens the
    /// pre-level popup. Otherwise the unlock popup comes first and is told to open the pre-level
    /// popup after.
    /// </summary>
    public void ShowPreLevelPopup(LevelStation levelStation)
    {
        if (!_mapUnlocked)
        {
            return;
        }
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (!winDebugEnabled)
        {
            if (levelStation.unlockGiftBox == null ||
                (levelStation.unlockGiftBox != null && levelStation.unlockSeen == true))
            {
                this.OpenPreLevelPopup(levelStation);
            }
            else
            {
                OpenUnlockPopup(true, levelStation);
            }
        }
        else
        {
            UnlockAllLevelsBeforeThis(levelStation);
        }

        soundManager.PlaySound(CustomSoundMapping.Map.TapLevelOnMap, SoundLayer.Main);
    }

    public void OnClickHandlerEnergy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // Zero energy opens the out-of-lives popup; any other amount opens the get-more-lives
        // popup.
        if (energySystemService.Energy == 0) OpenOutOfLivesPopup(); else OpenGetMoreLivesPopup();
    }

    public void OnClickHandlerMessage()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked));
        messagesPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerSettings()
    {
        if (!_isButtonAllowed)
        {
            return;
        }
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked));
        settingsPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerEvents()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
    }

    /// <summary>
    /// Character-selection click. Before the tutorial unlock level it shows the tutorial message
    /// instead; a lastFoundLevel of -1 opens the selection.
    /// </summary>
    public void OnClickHandlerGarfield()
    {
        if (!_isButtonAllowed)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
        {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else
        {
            OpenCharacterSelection();
        }
    }

    public void OnClickHandlerYearBook()
    {
        if (!_isButtonAllowed)
        {
            return;
        }
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        GuiManager.ShowWindow("Catalog");
        // Catalog opens as a window plus an empty placeholder modal. Closing the placeholder
        // raises FakeEmptyCatalogModalClosedSignal.
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/EmptyCatalog", IModalMaskType.NonMasked), false, false);
        modalYearBookStarted.Dispatch();
    }

    public void OnClickHandlerShop()
    {
        if (!_isButtonAllowed)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // The same tutorial range as character selection blocks the shop.
        if (lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
        {
            tutorialMap.TutorialMessageUnlockButtons();
        }
        else
        {
            OpenShop(string.Empty);
        }
    }

    public void OnClickHandlerUnlockGiftBox(LevelStation levelStation)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // A gift-box click opens the unlock popup without a following pre-level popup, and unlocks
        // scrolling left locked by OnPinAnimationFinished.
        OpenUnlockPopup(false, levelStation);
        scrollRect.vertical = true;
        Debug.Log("PIN ANIMATION vertical to true");
    }

    public void OnClickHandlerGoToNextLevel()
    {
        DevDebug.LogDralara("+++ GoToNextLevel");
        // Starts the match at lastFoundLevel + 1 and loads the "Game" scene directly.
        matchStateModel.StartMatchInLevel(lastFoundLevel + 1);
        SceneManager.LoadScene("Game");
    }

    public void OnClickHandlerDebugMaxHearts()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        energySystemService.ChargeEnergy(energySystemService.MaxEnergy);
    }

    public void OnClickHandlerDebugSpendHeart()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        energySystemService.ConsumeEnergy(1);
    }

    private void OnOpenPreLevelPopup(LevelStation levelStation)
    {
    }

    /// <summary>
    /// On a watched video, grants one SummonTom, records today's day of year and shows the reward
    /// popup. It then hides the button and logs analytics. The handler unsubscribes and toggles the
    /// sound back in both outcomes.
    /// </summary>
    public void OnRewardVideoSignal(bool watched, GameElementData reward)
    {
        if (watched)
        {
            inventoryStateModel.IncreaseQuantity("SummonTom", 1);
            mapStateModel.setDayEdgarVideoWatched(serverTime.GetLocalTime().DayOfYear);

            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RewardNotificationPopup", IModalMaskType.Masked), true, true);
            rewardNotificationPopupModalStarted.Dispatch();

            getMoneyButton.SetActive(false);
            analytics.RVWatchedEvent("MAP UI VIDEO REWARD");
            TransactionItemData itemData = new TransactionItemData(1, "SummonTom", "TomToken");
            TransactionItemData[] itemDatas = {itemData};
            VirtualCurrencyData[] currencyDatas = new VirtualCurrencyData[0];
            analytics.RewardCollectedEvent("MAP UI VIDEO REWARD", itemDatas, currencyDatas);
        }

        rewardedAdResultSignal.RemoveListener(OnRewardVideoSignal);
        ToggleSoundState();
    }

    private void OnEnergyChargeCompleteSignal()
    {
        StartCoroutine(WaitToPulseEnergyHud(1f));
    }

    /// <summary>
    /// Clears the stored level name, then loads either the map or the first level, as LevelLoader
    /// decides.
    /// </summary>
    private void OnModelSyncCompletedSignal()
    {
        LevelLoader.levelName = string.Empty;
        if (LevelLoader.Loader.LoadMapAfterFirstLevel() == true)
        {
            LevelLoader.LoadMap();
        }
        else
        {
            LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
            LevelLoader.LoadLevel();
        }
    }

    private void OnShopOpenedSignal()
    {
        EnableOrDisableMapAndHUDCameras(false);
    }

    /// <summary>
    /// Closing the shop, catalog, character selection or either empty placeholder restores both
    /// cameras and resumes a held pin tween. Opening them hides the cameras.
    /// </summary>
    private void OnShopClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }

    private void OnCatalogOpenedSignal()
    {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnCatalogClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }
    
    private void OnFakeEmptyModalClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }   
    
    private void OnFakeCatalogModalClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }    

    private void OnCharacterSelectionOpenedSignal()
    {
        EnableOrDisableMapAndHUDCameras(false);
    }

    private void OnCharacterSelectionClosedSignal()
    {
        EnableOrDisableMapAndHUDCameras(true);
        ContinueWithPinAnimation();
    }

    public void RefreshScoreDataOnSceneLoad()
    {
        // The max level is raised to at least 1 before syncing: a max level of 0 sends "1".
        int maxLevelIndex = Math.Max(progressStateModel.GetMaxLevel(), 1);
        socialSync.RefreshRelationsScores(maxLevelIndex.ToString());
    }
    private void OnOpenQuitAppPopup()
    {
        OpenQuitAppDialog();
    }

    /// <summary>
    /// Opens the quit dialog only when no modal is currently present.
    /// </summary>
    private void OpenQuitAppDialog()
    {
        if (!modalityManager.IsModalPresent)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked));
            quitAppModalStarted.Dispatch();
        }
    }

    /// <summary>
    /// Android only. If online and the PurchasesRestored pref is still 0, it starts a silent
    /// restore and listens for completion.
    /// </summary>
    void CheckRestorePurchases()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.Log("<<<++ MapUI Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt("PurchasesRestored", 0));
            if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0)
            {
                billingService.RestorePurchases();
                DevDebug.LogDralara("+++ MapUI CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete");
                billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            }
        }
    }

    /// <summary>
    /// Subscribes before starting the restore so completion is not missed. The click listener is
    /// then removed in every outcome, so later restore clicks on this view are ignored.
    /// </summary>
    public void RestorePurchase()
    {
        DevDebug.LogDralara("+++ MapUI RestorePurchase");
        if (networkCheck.HasInternetConnection())
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }

        restorePurchaseClicked.RemoveListener(RestorePurchase);
    }

    /// <summary>
    /// Like RestorePurchase, but only once per install flag and only when the social service is
    /// authenticated.
    /// </summary>
    public void AutoRestorePurchase()
    {
        if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0 && socialService.IsAuthenticated)
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }
    }

    /// <summary>
    /// Sets the PurchasesRestored pref so automatic restores stop, tells the shop to refresh,
    /// closes the restoring popup and unsubscribes.
    /// </summary>
    public void RestorePurchaseComplete(bool done)
    {
        DevDebug.LogDralara("+++ MapUI RestorePurchaseComplete");
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        restoringPurchasesCloseModal.Dispatch();
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
    }

    private void GoToCorridorTutorial()
    {
        _tutorialGoToCorridorStarted = true;
        tutorialMap.StartGoToCorridorTutorial();
    }

    private void OnCorridorDoorUnlocked(ItemConfigData currentDoorConfigData, DoorsController.UnlockingType type)
    {
        if (type == DoorsController.UnlockingType.IAP)
        {
            UnlockAllLevelsOnMap();
        }
    }
    
    /// <summary>
    /// At the corridor tutorial level with that tutorial unseen, the tutorial starts and the pin
    /// stays held. Otherwise the flag makes the next pin completion open the pre-level popup, and
    /// the pin resumes.
    /// </summary>
    private void OnUnlockPopupAnimationOutFinished()
    {
        if (lastFoundLevel == GameDefinitions.MapGoToCorridorTutorialLevelIndex && mapStateModel.IsTutorialGoToCorridorShown() == false)
        {
            GoToCorridorTutorial();
        }
        else
        {
            _unlockPopupAnimOutFinished = true;
            ContinueWithPinAnimation();
        }
    }

    /// <summary>
    /// Refreshes the pin for the newly picked hero before resuming and records that the popup was
    /// shown.
    /// </summary>
    private void OnModalSelectHeroPopupAnimationOutFinished()
    {
        SetPinPointerSprite();
        ContinueWithPinAnimation();
        mapStateModel.SetSelectHeroPopupShown();
    }

    private void OnRateUsAnimationOutFinished()
    {
        ContinueWithPinAnimation();
    }

    private void OnPromptAnimationOutFinished()
    {
        ContinueWithPinAnimation();
    }

    private void OnDailyRewardAnimationOutFinished()
    {
        // Re-enables scrolling, which stays locked while the daily reward is shown, then resumes
        // the pin.
        scrollRect.vertical = true;
        ContinueWithPinAnimation();
    }

    private void OnPopupAnimationOutFinished()
    {
    }

    /// <summary>
    /// Losing focus with energy not full arms the report. Regaining focus with full energy shows
    /// the restored-energy popup once and disarms it.
    /// </summary>
    void OnApplicationFocus(bool inFocus)
    {
        if (inFocus)
        {
            if (energySystemService.IsEnergyFull && shouldReportFullEnergy)
            {
                shouldReportFullEnergy = false;

                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/NotificationMaxEnergyPopup", IModalMaskType.Masked), true, true);
                energyRestoredPopupModalStarted.Dispatch();
            }
        }
        else
        {
            if (energySystemService.IsEnergyFull == false)
            {
                shouldReportFullEnergy = true;
            }
        }
    }

    private void UpdateIcons()
    {
        // Unlike SetPinPointerSprite, NONE shows the tammy sprite here.
        meButtonIcone.sprite = GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TOM ? tammy : tom;
        SetPinPointerSprite();
    }

    /// <summary>
    /// Used in Start when the door is locked, to hide the Me, shop and catalog buttons; null
    /// buttons are skipped.
    /// </summary>
    void SetButtonsVisivility(bool visibility)
    {
        if (MeButton != null)
        {
            MeButton.gameObject.SetActive(visibility);
        }

        if (ShopButton != null)
        {
            ShopButton.gameObject.SetActive(visibility);
        }

        if (CatalogButton != null)
        {
            CatalogButton.gameObject.SetActive(visibility);
        }
    }

    /// <summary>
    /// Leaves _currentMapLevelIndex at the last starred level's position. When no level has stars,
    /// the previous value is kept.
    /// </summary>
    private void CalculateIndex()
    {
        for (int i = 0; i < allLevels.Count; i++)
        {
            var levelStation = allLevels[i].GetComponent<LevelStation>();
            mapConfigData = mapConfigModel.GetMapConfigById("Default");
            levelName = mapConfigData.levelNames[levelStation.levelindex];

            TabTale.GameElementData levelData =
                levelStateModel.GetLevelProgress(levelName, (System.Enum)Game.LevelProgress.LEVEL_STARS);
            if (levelData.value > 0) // Level has stars; so not current
                                     // for existing player on level 1 with 0 stars then _currentMapLevelIndex = 0
            {
                _currentMapLevelIndex = i;
            }
        }
    }

    private IEnumerator AllowButtons()
    {
        //Just button protection
        yield return new WaitForSeconds(2);
        _isButtonAllowed = true;
    }

    /// <summary>
    /// Saved visibility and interactable state for one button. EnableAllMapAndUiButtons restores
    /// it, and IsLevelButton keeps the button's object active even while disabled.
    /// </summary>
    [Serializable]
    private class ButtonState
    {
        public Button Button;
        public bool Visibility;
        public bool Interactable;
        public bool IsLevelButton;
        public GameObject parentGO;
    }


    /// <summary>
    /// Scratch fields for Update's per-frame hill culling.
    /// </summary>
    private float scrollPos;
    private float prefabPos;
    private MapPrefabElement instancedHillPrefab;
    /// <summary>
    /// Gate for several click handlers; AllowButtons sets it 2 seconds after Start.
    /// </summary>
    private bool _isButtonAllowed;

    /// <summary>
    /// Armed when focus is lost with energy not full; see OnApplicationFocus.
    /// </summary>
    bool shouldReportFullEnergy = false;
}
