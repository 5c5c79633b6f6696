/*
 * Runs a corridor of stations that scrolls sideways. The camera snaps or tweens between the x
 * positions of StationsPositions, and tapping a station's collider picks its door config and
 * leaves for the map or the first level. Start reads the station positions and pairs each station
 * with a sorted "CorridorDoors" config entry. It then builds the unlocked-door list and picks the
 * starting station from tutorial flags, LevelLoader state or the last unlocked door. Swipes and
 * arrow-button signals both reach the left/right handlers, which call MoveCamera to close the
 * current doors, tween the camera and reopen doors at the new station. _inputEnabled gates the
 * swipe and tap handlers, _swipeEnabled blocks moves while doors or tweens are busy, and
 * _tapEnabled blocks door taps during tutorials and automatic moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UniRx;

public class CorridorController : TabTale.GameView {
    #region Private Fields
    
    /// <summary>
    /// Smallest and largest station x, taken in Start; moves and arrows stop within one unit of
    /// these.
    /// </summary>
    private float _leftLimit;
    private float _rightLimit;

    /// <summary>
    /// Camera tween for an arrow or swipe move; it is destroyed before a new one starts and in
    /// OnDisable.
    /// </summary>
    private GoTween _camTween;

    /// <summary>
    /// Door config of the last tapped station; GoToMap passes it to LevelLoader, and ClickOnDoor
    /// reads its id, so it must be set before a click.
    /// </summary>
    private TabTale.ItemConfigData _currentDoorConfigData;
    
    private Ray _ray;
    private RaycastHit _hit;

    /// <summary>
    /// False while doors close or open or the camera tweens, so the left/right handlers drop input
    /// until the move settles.
    /// </summary>
    private bool _swipeEnabled;
    private bool _tapEnabled;
    
    /// <summary>
    /// Tween made by TweenToDoor; kept so OnDisable can destroy it before its completion handler
    /// runs.
    /// </summary>
    private GoTween _moveToNextDoorTween;
    
    /// <summary>
    /// Transform of the "SoundManagerPlayer" object, which Update moves onto this object each frame
    /// and ResetSoundManagerPosition returns to the origin.
    /// </summary>
    private Transform _soundManagerTransform;

    private StationController _currentStation;
    /// <summary>
    /// Index into StationsPositions, also passed to CorridorUiController as the label index.
    /// </summary>
    private int _currentStationId;

    private bool _inputEnabled;

    #endregion
    
    #region Public Fields
    
    public Camera Camera;
    public List<StationController> StationsPositions = new List<StationController>();
    public List<ParallaxLayer> ParallaxLayers = new List<ParallaxLayer>();
    public CorridorUIController CorridorUiController;

    public GameObject MotionBlurs;

    #endregion

    #region Private Members
    
    /// <summary>
    /// Station x positions in StationsPositions order; the left/right lookups assume this order
    /// runs in ascending x.
    /// </summary>
    private List<float> _positionsX = new List<float>();
    /// <summary>
    /// Item-type doors that the map model reports as unlocked, in config order; Start takes the
    /// last one still unlocked as the starting door.
    /// </summary>
    private List<TabTale.ItemConfigData> _unlockedDoorsConfigDatas = new List<TabTale.ItemConfigData>(); 
    private List<TabTale.ItemConfigData> _doorsConfigData = new List<TabTale.ItemConfigData>();
    
    /// <summary>
    /// Maps a station transform to its door config; OnShortTap looks up the transform of the hit
    /// collider, so the collider has to sit on the station's own transform.
    /// </summary>
    private Dictionary<Transform, TabTale.ItemConfigData> _stations = new Dictionary<Transform, TabTale.ItemConfigData>();

    #endregion

    #region Injections
    
    [Inject]
    public ItemServices ItemServices { get; set; }
    
    [Inject]
    public TabTale.ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    
    [Inject]
    public LastAdditiveSceneLoaded lastAdditiveSceneLoaded { get; set; }
    
    [Inject]
    public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }
    
    [Inject]
    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }
    
    [Inject]
    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }
    
    [Inject]
    public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted { get; set; }
    
    [Inject]
    public IModalityManager modalityManager { get; set; }
    
    [Inject]
    public ProgressStateModel ProgressStateModel {get; set; }
    
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    
    [Inject]
    public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
    
    [Inject]
    public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }
    
    [Inject]
    public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }
    
    [Inject]
    public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }
    
    [Inject]
    public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }
    
    [Inject]
    public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }
    
    [Inject]
    public CheckNextDoorTutorialInCorridorFinished CheckNextDoorTutorialInCorridorFinished { get; set; }
    
    [Inject]
    public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }
    
    [Inject]
    public SoundManager soundManager { get; set; }
    
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    
    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }
    
    [Inject]
    public IBillingService billingService { get; set; }
    
    [Inject]
    public GeneralServices generalServices { get; set; }
    
    [Inject]
    public OnDoorUnlocked onDoorUnlocked { get; set; }
    
    [Inject]
    public ModalSelectHeroPopupAnimationOutFinished ModalSelectHeroPopupAnimationOutFinished { get; set; }
    
    [Inject]
    public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }

    #endregion
    
    /// <summary>
    /// Stops the corridor music before playing it looped, then hooks gestures and the hero-popup
    /// close signal, which OnDisable unhooks.
    /// </summary>
    void OnEnable(){
        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.PlaySound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main, true);
        IT_Gesture.onSwipeEndE += OnSwipeEndEvent;
        IT_Gesture.onShortTapE += OnShortTap;
        ModalSelectHeroPopupAnimationOutFinished.AddListener(OnSelectHeroClose);
    }
    
    void OnDisable(){
        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.BirdsSound, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.TaxiSound, TabTale.SoundLayer.Main);
        IT_Gesture.onSwipeEndE -= OnSwipeEndEvent;
        IT_Gesture.onShortTapE -= OnShortTap;
        ModalSelectHeroPopupAnimationOutFinished.RemoveListener(OnSelectHeroClose);
        // The sound player was following this object in Update, so it is put back at the origin
        // when the corridor turns off.
        ResetSoundManagerPosition();
        
        // Destroying pending tweens keeps their completion handlers from flipping input flags or
        // station state after disable.
        if(_moveToNextDoorTween != null)
            _moveToNextDoorTween.destroy();
        if(_camTween != null)
            _camTween.destroy();
        
        IT_Gesture.onSwipeEndE -= OnSwipeEndEvent;
        IT_Gesture.onShortTapE -= OnShortTap;
    }

    /// <summary>
    /// Arrow-button clicks are routed to the same handlers that swipes use, so both share the same
    /// guards.
    /// </summary>
    protected override void AddListeners () {
        base.AddListeners ();
        lastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);
        onDoorUnlocked.AddListener(OnDoorsUnlocked);
        LeftCorridorArrowButtonClick.AddListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.AddListener(OnRightCorridorArrowButtonClick);
    }
    
    protected override void RemoveListeners () {
        base.RemoveListeners ();
        lastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);
        onDoorUnlocked.RemoveListener(OnDoorsUnlocked);
        LeftCorridorArrowButtonClick.RemoveListener(OnLeftCorridorArrowButtonClick);
        RightCorridorArrowButtonClick.RemoveListener(OnRightCorridorArrowButtonClick);
    }
    
    /// <summary>
    /// Rescans every door so a newly unlocked one joins _unlockedDoorsConfigDatas.
    /// </summary>
    private void OnDoorsUnlocked()
    {
        FillUnlockedDoorsList();
    }
    
    private void OnLastAdditiveSceneLoaded () {
        // Runs only while the hero popup has not been shown: the camera jumps to the sixth station
        // (so at least six are needed), the labels get placeholder dashes, and after one second
        // the popup is pushed as a masked modal.
        if (!mapStateModel.IsSelectHeroPopupShown())
        {
            if (Camera != null)
            {
                Camera.transform.position = new Vector3(_positionsX[5],0, Camera.transform.position.z);
            }
            
            CorridorUiController.UpdateCustomText("-----", "--", "--");

            Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                modalityManager.Add(new AppModalHandle ("Prefabs/Popup/Map/SelectHeroPopup", IModalMaskType.Masked), true, false);
                modalSelectHeroPopupStarted.Dispatch();
            });
        }
    }
    
    protected override void Start () {
        int unlockedDoorId = 0;
        
        base.Start();
        
        // Input turns on here only once the first-door tutorial has been seen; otherwise all three
        // flags stay false until OnSelectHeroClose or the tutorial tweens set them.
        if (mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            _swipeEnabled = true;
            _tapEnabled = true;
            _inputEnabled = true;
        }

        //find sound manager transform
        GameObject soundManager = GameObject.Find("SoundManagerPlayer");
        if (soundManager != null) _soundManagerTransform = soundManager.transform;

        // The order of _positionsX follows StationsPositions, so index i means the same station in
        // both lists.
        foreach (StationController stationsPosition in StationsPositions)
        {
            _positionsX.Add(stationsPosition.transform.position.x);
        }

        _leftLimit = _positionsX.Min();
        _rightLimit = _positionsX.Max();

        var config = ItemGroupConfigModel.GetConfig("CorridorDoors");

        // Sorted ascending by ItemServices; entry i pairs with station i below.
        _doorsConfigData = ItemServices.GetSortedListItem(config, global::ItemServices.SortOrder.ASC);

        // Needs at least as many door configs as stations, and Dictionary.Add throws on a
        // duplicate station transform.
        for (int i = 0; i < StationsPositions.Count; i++)
        {
            _stations.Add(StationsPositions[i].transform, _doorsConfigData[i]);
        }

        // On the next-door tutorial step, swiping stays off and the camera is flown to station 1.
        if (mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            _swipeEnabled = false;
            NextDoorTutorial();
        }

        FillUnlockedDoorsList();
        
        // Owning "AllClassesUnlockCost" marks the next-door tutorial as seen, so it does not play
        // on a later start.
        if (!mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && inventoryStateModel.HasItem("AllClassesUnlockCost"))
        {
            mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
        }

        // Returning with MoveToNextDoor: for a door index of 3, the camera snaps to station 2 and
        // then tweens to station 3. The flag is cleared so a later start ignores it.
        if (LevelLoader.MoveToNextDoor)
        {
            GoToDoor(LevelLoader.doorConfigData.index - 1);
            TweenToDoor(LevelLoader.doorConfigData.index);
            LevelLoader.MoveToNextDoor = false;
        }
        else
        {
            TabTale.ItemConfigData lastUnlockedDoor = null;
            // The list is in config order, so the last entry still reported unlocked is the
            // furthest unlocked door.
            foreach (var door in _unlockedDoorsConfigDatas)
            {
                if (mapStateModel.DoorIsUnlocked(door.id))
                {
                    lastUnlockedDoor = door;
                }
            }
            if (lastUnlockedDoor != null) 
            {
                // A "ComingSoon" door starts two stations before its index instead of one: an
                // index of 6 lands on station 4, while a normal door with index 6 lands on station
                // 5.
                if (lastUnlockedDoor.id.Contains("ComingSoon"))
                {
                    GoToDoor(lastUnlockedDoor.index - 2);
                    unlockedDoorId = lastUnlockedDoor.index - 2;
                }
                else
                {
                    GoToDoor(lastUnlockedDoor.index - 1);
                    unlockedDoorId = lastUnlockedDoor.index - 1;
                }
            }
        }

        // Before the first-door tutorial, the camera is held at the sixth station;
        // OnSelectHeroClose later flies it to station 0.
        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            Camera.transform.position = new Vector3(_positionsX[5], 0, Camera.transform.position.z);
        }
        
        CorridorUiController.Initialize();
        // unlockedDoorId stays 0 when the MoveToNextDoor path ran or no unlocked door was found.
        CorridorUiController.UpdateText(unlockedDoorId, false);
    }

    private void OnSwipeEndEvent(SwipeInfo info){

        if(!_inputEnabled)
            return;

        var swipeDirection = info.direction;

        // A swipe with positive x goes to the previous station and one with negative x to the
        // next; a purely vertical swipe does nothing.
        if(swipeDirection.x > 0){
            OnLeftCorridorArrowButtonClick();
        }else if(swipeDirection.x < 0){
            OnRightCorridorArrowButtonClick();
        }
    }
    
    /// <summary>
    /// Runs after every Update, so arrow visibility and parallax layers see the camera position of
    /// this frame.
    /// </summary>
    void LateUpdate () {
        UpdateArrows();
        ParallaxLayers.ForEach(c => { c.UpdateParallax (); });
    }

    void Update()
    {
        if (_soundManagerTransform != null)
            _soundManagerTransform.position = transform.position;
    }
    
    void ResetSoundManagerPosition()
    {
        if (_soundManagerTransform != null)
            _soundManagerTransform.position = Vector3.zero;
    }

    /// <summary>
    /// Closes the current station's doors first; only their callback destroys any old tween, moves
    /// the index, tweens the camera for 1.5 s and reopens doors at the new station, which
    /// re-enables swiping.
    /// </summary>
    private void MoveCamera(float positionX, int idIncrement = 0) {
        
        soundManager.PlaySound(CustomSoundMapping.Map.SubwayTransition, TabTale.SoundLayer.Main, false);
        _swipeEnabled = false;

        StationsPositions[_currentStationId].CloseDoors(() => {
            if (_camTween != null) {
                _camTween.destroy ();
            }
            // The comparison itself adds idIncrement to _currentStationId; the inner line adds it
            // again only when the result is above the station count.
            if (StationsPositions.Count < (_currentStationId += idIncrement)) {
                _currentStationId += idIncrement;
            }
            
            CorridorUiController.UpdateText(_currentStationId);
            
            Vector3 nextPos = new Vector3 (positionX, Camera.transform.position.y, Camera.transform.position.z);
            GoTweenConfig config = new GoTweenConfig ().position (nextPos).setEaseType (GoEaseType.QuintInOut);
            _camTween = new GoTween (Camera.transform, 1.5f, config);
            _camTween.setOnCompleteHandler (c => {
                StationsPositions[_currentStationId].OpenDoors(() => {_swipeEnabled = true;});
            });
            Go.addTween (_camTween);
        });
    }

    private void GoToMap () {
        LevelLoader.doorConfigData = _currentDoorConfigData;

        // && binds before ||, so the map loads when a selected door has an index other than 1, or
        // when LoadMapAfterFirstLevel is true; otherwise the first level starts directly.
        if (_currentDoorConfigData != null && _currentDoorConfigData.index != 1 || LevelLoader.Loader.LoadMapAfterFirstLevel())
        {
            LevelLoader.LoadMap ();
        }
        else
        {
            LevelLoader.Loader.matchStateModel.StartMatchInLevel (LevelLoader.Loader.firstLevelName);
            LevelLoader.LoadLevel ();
        }

    }

    public void ClickOnDoor () {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main, false);
        
        // Entering any door marks the first-door tutorial and the FirstTimeStart pref as done
        // before leaving the scene.
        mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
        PlayerPrefs.SetInt("FirstTimeStart", 1);

        analytics.ClassEnteredEvent(_currentDoorConfigData.id);
        
        GoToMap();
    }
    
    
    /// <summary>
    /// Only item-type doors count. Index 0 is always treated as unlocked and written to the model
    /// if missing; later doors are added when the model reports them unlocked and they are not
    /// already listed.
    /// </summary>
    void FillUnlockedDoorsList()
    {
        for (int i = 0; i < _doorsConfigData.Count; i++)
        {
            if (_doorsConfigData[i].itemType.Equals(TabTale.ItemType.Item))
            {
                if (i > 0)
                {
                    if (mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id) &&  !_unlockedDoorsConfigDatas.Contains(_doorsConfigData[i]))
                    {
                        _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    }
                }
                else
                {
                    _unlockedDoorsConfigDatas.Add(_doorsConfigData[i]);
                    if (!mapStateModel.DoorIsUnlocked(_doorsConfigData[i].id))
                    {
                        mapStateModel.AddToUnlockedDoors(_doorsConfigData[i].id);
                    }
                }
            }
        }
    }
    
    void OnShortTap(Vector2 pos) {
        
        
        if(!_inputEnabled)
            return;
        
        if(!_tapEnabled)
            return;

        // The ray is cast from Camera.main rather than the Camera field, up to 1000 units.
        _ray = UnityEngine.Camera.main.ScreenPointToRay (pos);

        if (Physics.Raycast(_ray, out _hit, 1000)) {
            
            if (_stations.ContainsKey(_hit.collider.transform))
            {
                // TryGetValue fills _currentDoorConfigData, which ClickOnDoor and GoToMap then
                // read.
                _stations.TryGetValue(_hit.collider.transform, out _currentDoorConfigData);
                
                ClickOnDoor();
            }
        }
    }
    
    /// <summary>
    /// Marks the tutorial, the hero popup and FirstTimeStart as done, so Start and
    /// OnLastAdditiveSceneLoaded skip those steps the next time the corridor loads.
    /// </summary>
    private void OnDestroy()
    {
        
        soundManager.StopSound(CustomSoundMapping.Map.CorridorMusic, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.BirdsSound, TabTale.SoundLayer.Main);
        soundManager.StopSound(CustomSoundMapping.Map.TaxiSound, TabTale.SoundLayer.Main);
        
        PlayerPrefs.SetInt("FirstTimeStart", 1);
        
        mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
        mapStateModel.SetSelectHeroPopupShown();
    }
    
    private void UpdateArrows()
    {

        // Until the first-door tutorial is seen, both arrows are hidden every frame.
        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            if(UIMap.Map != null) UIMap.Map.OnLeftCorridorArrowButtonChanged(false, true);
            if(UIMap.Map != null) UIMap.Map.OnRightCorridorArrowButtonChanged(false, true);
            return;
        }

        // Within one unit of a limit the arrow on that side is hidden; past that margin it is
        // shown. At exactly leftLimit+1 or rightLimit-1 neither call runs and the arrow keeps its
        // last state.
        if (Camera.transform.position.x < _leftLimit + 1)
        {
            if(UIMap.Map != null) UIMap.Map.OnLeftCorridorArrowButtonChanged(false, true);
        }
            
        if (Camera.transform.position.x > _rightLimit - 1)
        {
            if(UIMap.Map != null) UIMap.Map.OnRightCorridorArrowButtonChanged(false, true);
        }

        if (Camera.transform.position.x > _leftLimit + 1)
        {
            if(UIMap.Map != null) UIMap.Map.OnLeftCorridorArrowButtonChanged(true, true);
        }
            
        if (Camera.transform.position.x < _rightLimit - 1)
        {
            if(UIMap.Map != null) UIMap.Map.OnRightCorridorArrowButtonChanged(true, true);
        }
    }
    
    private void OnLeftCorridorArrowButtonClick()
    {
        if (!_swipeEnabled)
        {
            return;
        }
        
        if (Camera == null) return;
        
        if (Camera.transform.position.x < _leftLimit + 1) return;
            
        // A move already running is not interrupted; the input is dropped.
        if (_camTween != null && _camTween.state.Equals(GoTweenState.Running)) return;

        // Takes the last station left of the camera: with positions 0, 10, 20 and the camera at
        // 10, TakeWhile yields {0}, so the move goes to 0.
        var previousPosition = _positionsX.TakeWhile(p => p < Camera.transform.position.x).Last();
        
        MoveCamera(previousPosition, -1);
    }
    
    private void OnRightCorridorArrowButtonClick()
    {
        if (!_swipeEnabled)
        {
            return;
        }
        
        if (Camera == null) return;
        
        if (Camera.transform.position.x > _rightLimit - 1) return;
            
        if (_camTween != null && _camTween.state.Equals(GoTweenState.Running)) return;
        
        // The 0.1 margin skips the station under the camera despite small float drift: with the
        // camera at 10, the result is 20 rather than 10.
        var nextPosition = _positionsX.First(p => p > Camera.transform.position.x + 0.1f);

        MoveCamera(nextPosition, 1);
    }

    private void NextDoorTutorial()
    {
        // Both flags stay off during the fly-over; taps return in the completion handler, but
        // swiping is not turned back on here.
        _swipeEnabled = false;
        _tapEnabled = false;

        LeftCorridorArrowButtonChanged.Dispatch(false, true);
        RightCorridorArrowButtonChanged.Dispatch(false, true);

        Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            // After one second the camera eases over 2 s to station 1, and only then are the
            // tutorial marked as seen and the current station set.
            Go.to(Camera.transform, 2, new GoTweenConfig().position(new Vector3(_positionsX[1], 0, Camera.transform.position.z)).setEaseType(GoEaseType.SineOut)).setOnCompleteHandler(c =>
            {
                mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
                _currentStation = StationsPositions[1];
                _currentStationId = 1;
                
                CheckNextDoorTutorialInCorridorStart.Dispatch();
                _tapEnabled = true;
            });
        });
    }
    
    /// <summary>
    /// Places the camera at once with no tween. Swiping resumes when the station's doors finish
    /// opening.
    /// </summary>
    private void GoToDoor(int id)
    {
        _swipeEnabled = false;
        
        Camera.transform.position = new Vector3(_positionsX[id], 0, Camera.transform.position.z);
        _currentStation = StationsPositions[id];
        _currentStationId = id;

        StationsPositions[_currentStationId].OpenDoors(() => {_swipeEnabled = true;});
        
        CorridorUiController.UpdateText(_currentStationId, false);
    }

    /// <summary>
    /// Waits one second, then tweens over 2.5 s; the current station and both input flags change
    /// only on completion, and the UI text is not updated here.
    /// </summary>
    private void TweenToDoor(int id)
    {
        _swipeEnabled = false;
        _tapEnabled = false;
        
        Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
        {
            _moveToNextDoorTween = Go.to(Camera.transform, 2.5f, new GoTweenConfig().vector3Prop("position", new Vector3(_positionsX[id], 0, Camera.transform.position.z)).setEaseType(GoEaseType.SineInOut));
            _moveToNextDoorTween.setOnCompleteHandler(c =>
            {
                _currentStation = StationsPositions[id];
                _currentStationId = id;
                _swipeEnabled = true;
                _tapEnabled = true;
            });
        }); 
    }

    /// <summary>
    /// Affects only the swipe and tap handlers; the arrow-button signals ignore this flag.
    /// </summary>
    public void DisableInput()
    {
        _inputEnabled = false;
    }

    public void EnableInput()
    {
        _inputEnabled = true;
    }

    public void OnSelectHeroClose()
    {
        // First-run intro: the camera is placed at the sixth station with station 0's doors
        // closed, then after one second it eases over 3 s to station 0.
        if (!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            if (MotionBlurs != null) MotionBlurs.SetActive(true);
            
            StationsPositions[0].CloseDoors(null);
            _swipeEnabled = false; 
            _tapEnabled = false;
            Camera.transform.position = new Vector3(_positionsX[5], 0, Camera.transform.position.z);
            
            Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                soundManager.PlaySound(CustomSoundMapping.Map.SubwayFirstTime, TabTale.SoundLayer.Main, false);
                
                Go.to(Camera.transform, 3, new GoTweenConfig().position(new Vector3(_positionsX[0], 0, Camera.transform.position.z)).setEaseType(GoEaseType.SineOut)).setOnCompleteHandler(c =>
                {
                    
                    CorridorUiController.UpdateText(0);
                    
                    _tapEnabled = true;
                    // Input opens only if no modal is up, and swiping stays off so the player has
                    // to tap the first door, whose tutorial starts once its doors have opened.
                    if (!modalityManager.IsModalPresent) _inputEnabled = true;
                    _swipeEnabled = false;
                    if (MotionBlurs != null) MotionBlurs.SetActive(false);
                    StationsPositions[0].OpenDoors(() => {TutorialClickOnFirstDoorInCorridorStart.Dispatch();});
                });
            });

        }
    }

}
