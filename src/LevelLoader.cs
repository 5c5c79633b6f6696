/*
 * Drives scene transitions for the corridor, map and level screens, and keeps one persistent
 * instance reachable through the static Loader. A static Load call picks a scene list. Its first
 * entry becomes the main scene and the rest are queued as additive scenes. A tip panel then shows
 * while the Spraying animation runs. When the animation calls back, the "Load" scene is loaded
 * asynchronously, then the main scene, then each queued additive scene in turn, while Update polls
 * the current AsyncOperation through the updater delegate to grow the loading bar. It also maps
 * the chosen door to a slice of the map's level list, and keeps the rate-us flag and intro video
 * playback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class LevelLoader : GameView
{
    /// <summary>
    /// Static copy of the injected crash tools, set in Awake, so static code can reach it.
    /// </summary>
    private static ICrashTools _crashTools;

    public static LevelLoader Loader = null;

    /// <summary>
    /// Shared by RefreshTip and LoadLoaderScene, which each pick an entry at random; Random.Range
    /// with int bounds excludes the upper bound, so every picked index is valid.
    /// </summary>
    public static string[] Tips = new[]
    {
        "Tip: Grab the power-ups before they disappear!",
        "Tip: Your boombox friend distracts the cops!",
        "Tip: Watch out for the timer!",
        "Tip: Upgrade your power-ups in the shop",
        "Tip: Each cop behaves differently - watch out!",
        "Tip: Use costumes to beat hard levels",
        "Discover all 30 graffiti!"
    };

    public string onScreenPanelName = string.Empty;
    public static bool MoveToNextDoor;

    public List<String> MaskedScenes = new List<string>();
    public List<String> CorridorScenes = new List<string>();
    public List<String> MapScenes = new List<string>();
    public List<String> LevelScenes = new List<string>();
    /// <summary>
    /// Scenes still to be loaded additively for the current transition; StartLoading appends to it
    /// and each completed additive load removes its entry.
    /// </summary>
    private List<String> _additiveScenes = new List<string>();

    /// <summary>
    /// Bar width at full progress; the bar's width is this value times the progress fraction, so
    /// 0.5 gives 336.
    /// </summary>
    private float maxFillAmount = 672.0f;
    public static string levelName = string.Empty;
    public static ItemConfigData doorConfigData = null;
    /// <summary>
    /// Levels per door; turns a door index into a block of positions in the map's levelNames.
    /// </summary>
    public static int LevelsPerMap = 20;

    [HideInInspector] public List<AppModalView> ActiveModals;
    [HideInInspector] public AppModalView LastOpenedModal = null;

    public Transform loadingPanel;
    public RectTransform tipPanel;
    public Text progress;
    public Text tip;
    public Text loadingLabel;
    public GameObject loadingBar;
    public Image loadingAmountImage;
    public Transform LevelLoadingPanel;
    public Text LevelLoadingTipsText;

    [HideInInspector] public int rvAvailableCountAnalytic;
    [HideInInspector] public bool isClickedOnCloseButtonOnEndScreen;

    public float offset;
    private bool _isMainScene;
    public string toLoad;
    /// <summary>
    /// Run every frame by Update; it holds either Empty or CheckAsyncOperationProgress.
    /// </summary>
    private Updater updater;
    private IModalHandle _handler;
    private AsyncOperation asyncOperation;
    public string firstLevelName;
    private MapConfigData mapData;
    private GameElementData gameData;
    private RectTransform fillAmountRectTransform;
    private int _startingLevelIndex;
    private float _progrssBarAmount;
    private bool _isAdditiveUiScene;
    private GoTweenConfig _scissorsTweenConfig;
    public SprayingLoading Spraying;
    public int neverShowRateUs;

    private int _lastLevelIndex = 20;
    /// <summary>
    /// Share of the bar given to each scene load; the default 0.5 equals 1 / (2 + 0), the value
    /// StartLoading computes when no additive scenes are queued.
    /// </summary>
    private float _divider = 0.5f;
    /// <summary>
    /// Main scene of the current transition, loaded after the "Load" scene.
    /// </summary>
    private string _currentMainScene = string.Empty;
    private List<String> _workingSceneList = new List<string>();
    private bool _videoAllowed = true;
    private List<ItemConfigData> _doorsConfigData = new List<ItemConfigData>();
    private List<ItemConfigData> _unlockedDoorsConfigDatas = new List<ItemConfigData>();

    private delegate void Updater();

    [Inject]
    public RequestInterstitialSignal requestInterstitialSignal { get; set; }

    [Inject]
    public InterstitialChecker interstitialChecker { get; set; }

    [Inject]
    public ILocationManager iLocManager { get; set; }

    [Inject]
    public LocationLoadedSignal locationLoadedSignal { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MatchStateModel matchStateModel { get; set; }

    [Inject]
    public InterstitialDoneSignal interstitialDoneSignal { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }

    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public IAudience audience { get; set; }

    [Inject]
    public ServerTime serverTime { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public ICrashTools crashTools { get; set; }



    /// <summary>
    /// Keeps the first instance as the static Loader and destroys any later one, then keeps this
    /// object across scene loads and reads the rate-us flag.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (Loader == null)
        {
            Loader = this;
        }

        if (Loader != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
        updater = new Updater(Empty);
        LoadTips();
        _crashTools = crashTools;
    }

    protected override void Start()
    {
        base.Start();
        _videoAllowed = true;
        fillAmountRectTransform = loadingAmountImage.gameObject.GetComponent<RectTransform>();
        rvAvailableCountAnalytic = 0;
    }

    /// <summary>
    /// Turns a progress fraction into a bar width, e.g. 0.25 gives 168.
    /// </summary>
    private float CalculateFillWidth(float loadingCounter)
    {
        return maxFillAmount*loadingCounter;
    }

    private void Empty()
    {
    }

    private void LoadTips()
    {
        RateUsServiceFix();
    }

    /// <summary>
    /// Requests an interstitial only when the checker allows it, and resets the play-session count
    /// before dispatching; a breadcrumb records either outcome.
    /// </summary>
    private void ShowAd()
    {
        if (interstitialChecker.ShouldDisplayInterstitial())
        {
            crashTools.AddBreadCrumb("Should dispalyInterstitial:true");
            interstitialChecker.ResetPlaySessionCount();
            requestInterstitialSignal.Dispatch();
        }
        else
        {
           crashTools.AddBreadCrumb("Should not dispaly Interstitial:false");
        }
    }

    /// <summary>
    /// On a successful location result, unsubscribes itself from the interstitial-done signal so it
    /// runs once, then loads "Map" directly, bypassing the scene lists.
    /// </summary>
    private void InterstitialFinishLoadMap(LocationResult location)
    {
        if (location.success)
        {
            interstitialDoneSignal.RemoveListener(InterstitialFinishLoadMap);
            LoadCustomScene("Map");
        }
    }

    public void RunSocialService()
    {
        socialService.Init();

    }

    /// <summary>
    /// Sets the range of positions in levelNames for the selected door: door n covers (n - 1) *
    /// LevelsPerMap through that plus LevelsPerMap - 1, so with 20 levels door 3 covers 40 to 59.
    /// The default map config is fetched once and cached in mapData.
    /// </summary>
    private void CalculateFirstAndLastIndexOnMap()
    {
        if (mapData == null)
        {
            mapData = mapConfigModel.GetMapConfigById ("Default");
        }
        _startingLevelIndex = 0;
        // With no door chosen, this falls back to the first map, whose last index is
        // LevelsPerMap - 1.
        _lastLevelIndex = LevelsPerMap - 1;


        if (doorConfigData != null)
        {
            _startingLevelIndex = (doorConfigData.index - 1) * LevelsPerMap;
            _lastLevelIndex = _startingLevelIndex + (LevelsPerMap-1);
        }
    }
    /// <summary>
    /// True only when the level just played is the last one in the current door's range and the
    /// level one position before it has at least one star; for door 1 that compares against index
    /// 19 and reads the stars of index 18. Throws if the range runs past the end of levelNames.
    /// </summary>
    public bool LoadCorridorAfterWinOnLevel()
    {
        CalculateFirstAndLastIndexOnMap();
        if (levelName != mapData.levelNames[_lastLevelIndex])
        {
            return false;
        }

        gameData = levelStateModel.GetLevelProgress(mapData.levelNames[_lastLevelIndex-1], Game.LevelProgress.LEVEL_STARS);
        return (gameData.value < 1 ? false : true);
    }

    /// <summary>
    /// Stores the first level of the current door's range in firstLevelName and reports whether it
    /// has at least one star.
    /// </summary>
    public bool LoadMapAfterFirstLevel()
    {
        CalculateFirstAndLastIndexOnMap();
        firstLevelName = mapData.levelNames[_startingLevelIndex];
        gameData = levelStateModel.GetLevelProgress(firstLevelName, Game.LevelProgress.LEVEL_STARS);
        return (gameData.value < 1 ? false : true);
    }

    /// <summary>
    /// Each getter recomputes the range, so it reflects the current doorConfigData.
    /// </summary>
    public int GetStartingLevelIndex()
    {
        CalculateFirstAndLastIndexOnMap();
        return _startingLevelIndex;
    }

    public int GetLastLevelIndex()
    {
        CalculateFirstAndLastIndexOnMap();
        return _lastLevelIndex;
    }

    /// <summary>
    /// Reads the persisted neverShowRateUs value; the first time, it writes 0 so the key exists
    /// afterward.
    /// </summary>
    private void RateUsServiceFix()
    {
        if (PlayerPrefs.HasKey("neverShowRateUs"))
        {
            neverShowRateUs = PlayerPrefs.GetInt("neverShowRateUs");
        }
        else
        {
            PlayerPrefs.SetInt("neverShowRateUs", 0);
            neverShowRateUs = 0;
        }
    }

    /// <summary>
    /// Writes the value to PlayerPrefs and to the field so both agree.
    /// </summary>
    public void SetRateUsInt(int test)
    {
        PlayerPrefs.SetInt("neverShowRateUs", test);
        neverShowRateUs = test;
    }

    /// <summary>
    /// While no load is running, updater holds Empty, so this does nothing.
    /// </summary>
    private void Update()
    {
        updater();
    }

    private void RemoveLoadingPanel()
    {
        loadingPanel.gameObject.SetActive(false);
        tipPanel.gameObject.SetActive(false);
        loadingBar.SetActive(false);
        LevelLoadingPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity callback after a level load. If nothing is queued and the loaded scene is not in
    /// MaskedScenes, the overlays are hidden. If scenes are queued and the scene being loaded is
    /// not masked, the next additive load starts.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (!MaskedScenes.Contains(Application.loadedLevelName) && _additiveScenes.Count == 0)
        {
            RemoveLoadingPanel();
            return;
        }

        if (_additiveScenes.Count > 0 && !MaskedScenes.Contains(toLoad))
        {
            LoadAdditiveScene();
        }
    }

    /// <summary>
    /// Instantiates the LevelLoader prefab from Resources when no instance exists; the new
    /// instance's Awake sets Loader.
    /// </summary>
    private static void CreateLoader()
    {
        if (Loader == null)
        {
            var loaderGO = Resources.Load("Prefabs/LevelLoader") as GameObject;
            Instantiate(loaderGO);
        }
    }

    enum SceneForLoad
    {
        CORRIDOR,
        MAP,
        GAME
    };

    /// <summary>
    /// Checks for an interstitial before the map transition starts.
    /// </summary>
    public static void LoadMap()
    {
        Loader.ShowAd();
        StartLoading(SceneForLoad.MAP);
    }

    /// <summary>
    /// Counts a play session toward the interstitial check before the level transition starts.
    /// </summary>
    public static void LoadLevel()
    {
        Loader.InterstitialIncreaseSession();
        StartLoading(SceneForLoad.GAME);
    }

    public static void LoadCorridor()
    {
        StartLoading(SceneForLoad.CORRIDOR);
    }

    /// <summary>
    /// Every static entry point reads Loader directly, so an instance must already be in place.
    /// </summary>
    private static void StartLoading(SceneForLoad forLoad)
    {
        switch (forLoad)
        {
            case SceneForLoad.CORRIDOR: Loader._workingSceneList = Loader.CorridorScenes;
                break;
            case SceneForLoad.MAP: Loader._workingSceneList = Loader.MapScenes;
                break;
            case SceneForLoad.GAME: Loader._workingSceneList = Loader.LevelScenes;
                break;
            default: Debug.LogError("Error in loading process! LevelLoader!");
                break;
        }
        if (Loader._workingSceneList.Count > 0)
        {
            // Entry 0 becomes the main scene; each later entry is appended to the additive queue
            // in list order.
            for (var i = 0; i < Loader._workingSceneList.Count; i++)
            {
                if (i != 0)
                {
                    Loader._additiveScenes.Add(Loader._workingSceneList[i]);
                }
                else
                {
                    Loader._currentMainScene = Loader._workingSceneList[i];
                }
            }

            // Splits the bar among the "Load" scene, the main scene and each additive scene; with
            // one additive scene each gets 1/3.
            Loader._divider = 1f/(2f + Loader._additiveScenes.Count);
            Loader.startScenesSequenceLoading.Dispatch();
            LoadCustomScene(Loader._currentMainScene);
        }
        else
        {
            Debug.LogError("Please fill list of " + forLoad + " scenes in LevelLoader. First it's always main, rest of them it's Additive, usually for UI !");
        }
    }

    public void InterstitialIncreaseSession()
    {
        interstitialChecker.IncreasePlaySessionCount();
    }

    /// <summary>
    /// Shows a tip, records the target as both toLoad and the main scene, frees unused assets and
    /// starts the Spraying animation; the actual loading begins in OnComplete.
    /// </summary>
    public static void LoadCustomScene(string sceneName)
    {
        Loader.RefreshTip();
        Loader.toLoad = sceneName;
        Loader._currentMainScene = sceneName;
        Resources.UnloadUnusedAssets();
        Loader.LoadLoaderScene(sceneName);
    }

    private void LoadLoaderScene(string sceneName)
    {
        LevelLoadingTipsText.text = Tips[UnityEngine.Random.Range(0,Tips.Length)];
        LevelLoadingPanel.gameObject.SetActive(true);

        _scissorsTweenConfig = new GoTweenConfig().setEaseType (GoEaseType.ExpoInOut).setIterations (5, GoLoopType.PingPong).localRotation(new Vector3(0f,0f,33f), false);

        // Loading waits for the Spraying animation's callback; OnComplete ignores its tween
        // argument, so null is passed.
        Spraying.InitSpraying((() =>
        {
            OnComplete(null);
        }));
    }

    /// <summary>
    /// Resets the bar and offset to zero and loads the "Load" scene first, as a full scene load.
    /// The delegate is removed before it is added, so repeated calls never leave
    /// CheckAsyncOperationProgress subscribed twice, which would run it twice per frame.
    /// </summary>
    void OnComplete(AbstractGoTween abstractGoTween)
    {
        soundManager.StopSound(CustomSoundMapping.Map.ScissorsLoadingSound, SoundLayer.Main);
        loadingAmountImage.gameObject.GetComponent<RectTransform>().SetWidth(0f);
        offset = 0f;
        _isMainScene = false;
        toLoad = "Load";
        asyncOperation = Application.LoadLevelAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    /// <summary>
    /// Second stage: the bar starts one share in, at _divider, and the main scene replaces the
    /// "Load" scene.
    /// </summary>
    private void LoadMainScene()
    {
        offset = _divider;
        toLoad = _currentMainScene;
        asyncOperation = Application.LoadLevelAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    /// <summary>
    /// Loads the head of the queue additively. The offset grows by the number still queued times
    /// _divider: with one additive scene and _divider 1/3, it goes from 1/3 to 2/3, so the bar
    /// reaches 672 when that load completes.
    /// </summary>
    private void LoadAdditiveScene()
    {
        offset += _additiveScenes.Count*_divider;
        toLoad = _additiveScenes[0];
        asyncOperation = Application.LoadLevelAdditiveAsync(toLoad);
        updater -= CheckAsyncOperationProgress;
        updater += CheckAsyncOperationProgress;
    }

    private void RefreshTip()
    {
        tip.text = Tips[UnityEngine.Random.Range(0, Tips.Length)];
        tipPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Per-frame poll: bar fraction = load progress * _divider + offset. For example, progress 0.5
    /// during the main scene with _divider 1/3 gives 1/3 + 1/6 = 0.5, a width of 336.
    /// </summary>
    void CheckAsyncOperationProgress()
    {
        _progrssBarAmount = asyncOperation.progress * _divider + offset;
        loadingAmountImage.gameObject.GetComponent<RectTransform>().SetWidth(CalculateFillWidth(_progrssBarAmount));
        if (asyncOperation.isDone)
        {
            asyncOperation = null;

            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            // Stops polling; the next load call subscribes again.
            updater = Empty;

            // A finished additive scene leaves the queue. The last one fires
            // lastAdditiveSceneLoaded and hides the panel; otherwise the next one starts.
            if (_additiveScenes.Contains(toLoad))
            {
                _additiveScenes.Remove(toLoad);

                if (_additiveScenes.Count == 0)
                {
                    lastAdditiveSceneLoaded.Dispatch();
                    RemoveLoadingPanel();
                }
                else
                {
                    LoadAdditiveScene();
                }
            }

            // Finishing a scene listed in MaskedScenes moves on to the main scene; this is how the
            // "Load" stage hands over when it is listed there.
            if (MaskedScenes.Contains(toLoad))
            {
                LoadMainScene();
            }
        }
    }
    
    /// <summary>
    /// Returns true while the map state reports that the intro video has not been displayed.
    /// </summary>
    public bool IntroVideoIsPlayed()
    {
        return !mapStateModel.IntroVideoIsDisplayed();
    }

    /// <summary>
    /// _videoAllowed blocks a second start until the coroutine resets it; the video is marked as
    /// shown before it plays.
    /// </summary>
    public void PlayIntroVideo()
    {
        if (!_videoAllowed)
        {
            return;
        }
        _videoAllowed = false;
        mapStateModel.SetIntroVideoIsShowed(true);
        StartCoroutine(PlayVideoAfterDelay());
    }

    /// <summary>
    /// Logs the start, plays the bundled video full screen (input cancels it), then after one
    /// second allows playback again, logs completion with false and loads the corridor.
    /// </summary>
    private IEnumerator PlayVideoAfterDelay()
    {
        analytics.IntroVideoStartEvent();
        Handheld.PlayFullScreenMovie("IntroVideo/CT4_intro_video.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
        yield return new WaitForSeconds(1.0f);
        _videoAllowed = true;
        analytics.IntroVideoCompleteEvent(false);
        LevelLoader.LoadCorridor();
    }

    #region METHODS RELATED TO TIPS FLOW

    /// <summary>
    /// Picks the door to open the map on. The first door in ascending order is always included;
    /// later doors join when they are of type Item and unlocked in the map state. The last one
    /// collected becomes doorConfigData before the map loads. At least one door config must exist,
    /// since index 0 is read unconditionally.
    /// </summary>
    public void LoadMapFirstTime()
    {
        _doorsConfigData.Clear();
        _unlockedDoorsConfigDatas.Clear();
        var doorsGroupConfig = ItemGroupConfigModel.GetConfig("CorridorDoors");
        _doorsConfigData = itemServices.GetSortedListItem(doorsGroupConfig, ItemServices.SortOrder.ASC);
        var fDoor = itemServices.itemConfigModel.GetItem(_doorsConfigData[0].id);
        _unlockedDoorsConfigDatas.Add(fDoor);
        for (int i = 0; i < _doorsConfigData.Count; i++)
        {
            if (_doorsConfigData[i].itemType.Equals(ItemType.Item) && i > 0 && mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id) && !_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
            {
                _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
            }
        }
        doorConfigData = _unlockedDoorsConfigDatas.LastOrDefault();
        LoadMap();
    }

    /// <summary>
    /// Resets the selected door to the first door in ascending order without loading anything.
    /// </summary>
    public void SetFirstDoorConfig()
    {
        var doorsGroupConfig = ItemGroupConfigModel.GetConfig("CorridorDoors");
        _doorsConfigData = itemServices.GetSortedListItem(doorsGroupConfig, ItemServices.SortOrder.ASC);
        var fDoor = itemServices.itemConfigModel.GetItem(_doorsConfigData[0].id);
        doorConfigData = fDoor;

    }

    [Inject]
    public ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    #endregion 

}
