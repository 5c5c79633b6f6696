/*
 * Builds a corridor of door prefabs from the "CorridorDoors" item group and lets the player scroll
 * it by swipe or arrow buttons, then tap a door to enter it or open an unlock popup. Start loads
 * and spaces the doors, sizes the background and registers listeners that last until OnDestroy.
 * OnEnable and OnDisable attach the gesture and unlock handlers only while the object is active.
 * Each scroll goes through Move, which tweens this object's own transform and then calls
 * OnComplete to work out the door index and arrow states again. The tap, unlock, restore and sync
 * handlers share the unlocked list, the tapped door and the input flags.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using TabTale;
using UnityEngine.UI;

public class DoorsController : GameView
{	
	/// <summary>
	/// Tells how a locked door was paid for: GRADUATING_CAPS makes OnCorridorDoorUnlocked deduct
	/// the door's HARD cost, while IAP only adds the door to the unlocked list.
	/// </summary>
	public enum UnlockingType
	{
		GRADUATING_CAPS = 0,
		IAP,
	}

	/// <summary>
	/// Reused for every Move call, with its properties cleared before each tween so earlier targets
	/// don't pile up.
	/// </summary>
	private GoTweenConfig			_tweenConfig;
	/// <summary>
	/// Parent of the instantiated doors; its child count sets the scroll limit and the background
	/// stretch, so any other child placed here counts as a door too.
	/// </summary>
	public Transform 				DoorsParent;

	[Range(0, 10)]
	public float					DoorsOffset = 7f;

	[Range(1, 5)]
	public float					Speed = 2f;

	/// <summary>
	/// With MaxSpeed 1 and Speed 2, a Move with no explicit duration lasts 1 / 2 = 0.5 seconds.
	/// </summary>
	public float					MaxSpeed = 1f;
	/// <summary>
	/// Background x scale added per door; see StretchElement.
	/// </summary>
	public float					WidthScaleFactorPerDoor = 7.5f;

	public Button					LeftButton;
	public Button					RighButton;

	public Transform				Background;

	public Vector3					WatcherPosition = new Vector3(0.28f, -0.8f, -11f);
	public Vector3					WatcherScale = new Vector3(0.7f, 0.7f, 0.7f);

	private GameObject				_loadedAsset;
	private GameObject				_createdGameObject;

	private Vector3					_moveVector = Vector3.zero;

	private RaycastHit 				_hit;
	private Ray						_ray;
	private float					_maxRightOffset;
	private float 					_currentSwipeSpeed = 1000;
	private float					_maxSwipeSpeed = 5000;
	private float					_duration;
	private float					_swipeOffset;

	/// <summary>
	/// Maps each instantiated door's root transform to its config, so a tap only counts when the
	/// raycast hits a collider on one of these root transforms.
	/// </summary>
	private Dictionary<Transform, ItemConfigData> _doors;	

	/// <summary>
	/// The door last tapped. OnCorridorDoorUnlocked reads its costs and id, so that handler expects
	/// a tap to have set it.
	/// </summary>
	private ItemConfigData			_currentDoorConfigData;
	/// <summary>
	/// EnableButtons sets _swipeLeftEnabled and _swipeRightEnabled again from the position: left
	/// needs x above 0, right needs x below _maxRightOffset.
	/// </summary>
	private bool 					_swipeLeftEnabled = true;
	private bool 					_swipeRightEnabled = true;
	/// <summary>
	/// False while a tween runs. OnDraggingEndE drops swipes until OnComplete or EnableButtons sets
	/// it back, so swipes can't stack tweens.
	/// </summary>
	private bool					_movingFinished = true;
	private bool					_startCheckNextDoorCorridorTutorial;
	private bool					_startClickOnFirstDoorCorridorTutorial;

	/// <summary>
	/// Doors sorted ascending; after LoadDoors it holds no PackCost entries, because LoadDoors
	/// filters this same list in place.
	/// </summary>
	private List<ItemConfigData>	_doorsConfigData = new List<ItemConfigData>();
	/// <summary>
	/// Doors the player may enter; ClickOnDoor also checks the map state model, so being in this
	/// list alone doesn't open a door.
	/// </summary>
	private List<ItemConfigData>	_unlockedDoorsConfigDatas = new List<ItemConfigData>();

	private int						i;
	private int						j;
	private int						_currentDoorIndex;
	private float					_currentDoorIndexf;

	/// <summary>
	/// _swipeEnabled and _tapEnabled start false and are first set true by
	/// OnLastAdditiveSceneLoaded; the unlock popup clears both and the tutorials clear swiping.
	/// </summary>
	private bool					_swipeEnabled;
	private bool					_tapEnabled;
	
	[Inject]
	public ItemServices				ItemServices 				{ get; set; } 

	[Inject]
	public ItemGroupConfigModel		ItemGroupConfigModel 		{ get; set; } 

	[Inject]
	public LastAdditiveSceneLoaded lastAdditiveSceneLoaded		{ get; set; }

	[Inject]
	public StartScenesSequenceLoading startScenesSequenceLoading { get; set; }

	[Inject]
	public ShopOpenedSignal	shopOpenedSignal					{ get; set; }

	[Inject]
	public ShopClosedSignal	shopClosedSignal					{ get; set; }

	[Inject]
	public CatalogOpenedSignal	catalogOpenedSignal				{ get; set; }

	[Inject]
	public CatalogClosedSignal	catalogClosedSignal				{ get; set; }

	[Inject]
	public CharacterSelectionOpenedSignal	characterSelectionOpenedSignal	{ get; set; }

	[Inject]
	public CharacterSelectionClosedSignal	characterSelectionClosedSignal	{ get; set; }

	[Inject]
	public UnlockDoorModalPopupStarted unlockDoorModalPopupStarted		{ get; set; }

	[Inject]
	public IModalityManager			modalityManager 					{ get; set; }

	[Inject]
	public ProgressStateModel 		ProgressStateModel 					{ get; set; }

	[Inject] 
	public UnlockDoorModalPopupAnimOutFinished unlockDoorModalPopupAnimOutFinished { get; set; }

	[Inject]
	public CurrencyStateModel		currencyStateModel 					{ get; set; }

	[Inject]
	public MapStateModel			mapStateModel 						{ get; set; }

	[Inject]
	public InventoryStateModel		inventoryStateModel 				{ get; set; }

	[Inject]
	public CorridorDoorUnlocked		corridorDoorUnlocked 				{ get; set; }

	[Inject]
	public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick	{ get; set; }

	[Inject]
	public RightCorridorArrowButtonClick RightCorridorArrowButtonClick 	{ get; set; }

	[Inject]
	public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged	{ get; set; }

	[Inject]
	public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged	{ get; set; }

	[Inject]
	public CheckNextDoorTutorialInCorridorStart	CheckNextDoorTutorialInCorridorStart	{ get; set; }

	[Inject]
	public CheckNextDoorTutorialInCorridorFinished CheckNextDoorTutorialInCorridorFinished	{ get; set; }

	[Inject]
	public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart	{ get; set; }
	
	[Inject]
	public SoundManager				soundManager		{ get; set; }

	[Inject]
	public DeltaDNAEventsService	analytics			{ get; set; }

	[Inject]
	public ModelSyncCompletedSignal	modelSyncCompletedSignal {get; set;}

	[Inject]
	public IBillingService			billingService						{ get; set; }

	[Inject]
	public GeneralServices			generalServices						{ get; set; }


	protected override void Start ()
	{
		base.Start();

		generalServices.RefreshCorridorDoors();

		_unlockedDoorsConfigDatas.Clear();
		_doorsConfigData.Clear();

		_tweenConfig = new GoTweenConfig();
		_doors = new Dictionary<Transform, ItemConfigData>();

		// Without this group the method logs and returns before any signal listener is registered,
		// so shop, catalog and arrow signals never reach this view.
		var itemGroupConfigData = ItemGroupConfigModel.GetConfig("CorridorDoors");

		if(itemGroupConfigData != null)
		{
			_doorsConfigData = ItemServices.GetSortedListItem(itemGroupConfigData, ItemServices.SortOrder.ASC);
			// Runs on the full sorted list, before LoadDoors removes PackCost entries, so its
			// index-0 case refers to the first entry of that unfiltered list.
			FillUnlockedDoorsList();
			LoadDoors(_doorsConfigData);

			// Right scroll limit: with 5 doors and DoorsOffset 7, the view can move from x 0 up to
			// x 4 * 7 = 28. Doors must be loaded first, since this reads the child count.
			_maxRightOffset = (DoorsParent.childCount - 1) * DoorsOffset;

			StretchElement(Background);
		}
		else
		{
			Debug.LogError("GLD error: can't found group item \"CorridorDoors\" with configs for all doors in Corridor scene!!");
			return;
		}

		shopOpenedSignal.AddListener(OnShopOpenedSignal);
		shopClosedSignal.AddListener(OnShopClosedSignal);
		catalogOpenedSignal.AddListener(OnCatalogOpenedSignal);
		catalogClosedSignal.AddListener(OnCatalogClosedSignal);
		characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
		characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
		unlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);
		LeftCorridorArrowButtonClick.AddListener(OnLeftCorridorArrowButtonClick);
		RightCorridorArrowButtonClick.AddListener(OnRightCorridorArrowButtonClick);
		modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
		billingService.purchasesRestoredSignal.AddListener(OnPurchasesRestoredSignal);

		// Check-next-door tutorial: swiping is blocked and the view glides one door to the right
		// over 2 seconds. OnComplete then dispatches the tutorial start because the flag stays
		// set.
		if(mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
		{
			_startCheckNextDoorCorridorTutorial = true;
			_movingFinished = false;
			_swipeEnabled = false;

			Move(DoorsOffset, 2f);

			// If every door is already unlocked or the all-classes item is owned, the tutorial is
			// marked shown now so it won't run on the next visit, though it still runs this time.
			if(mapStateModel.NumOfUnlockedDoors() >= _doorsConfigData.Count || inventoryStateModel.HasItem("AllClassesUnlockCost"))
			{
				mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
			}
		}

		// Also marks it shown for owners of the all-classes item who haven't reached the
		// go-to-corridor step.
		if(!mapStateModel.IsTutorialCheckNextDoorInCorridorShown() && inventoryStateModel.HasItem("AllClassesUnlockCost"))
		{
			mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
		}

		// Read by OnLastAdditiveSceneLoaded and ClickOnDoor.
		if(!mapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
		{
			_startClickOnFirstDoorCorridorTutorial = true;
		}
	}

	/// <summary>
	/// Widens the element to span all doors and tiles its texture so it doesn't stretch. With 4
	/// doors and a factor of 7.5: x scale 4 * 7.5 = 30, x position 3 * 3.75 = 11.25, and the
	/// texture repeats 4 times across. The element must carry a MeshRenderer.
	/// </summary>
	void StretchElement(Transform element)
	{
		if(element != null)
		{
			// Width
			_moveVector = element.localScale;
			_moveVector.x = DoorsParent.childCount * WidthScaleFactorPerDoor;
			element.localScale = _moveVector;

			// Position
			_moveVector = element.position;
			_moveVector.x = (DoorsParent.childCount - 1) * (WidthScaleFactorPerDoor / 2);
			element.position = _moveVector;

			// Texture
			element.GetComponent<MeshRenderer>().materials[0].mainTextureScale = new Vector2(DoorsParent.childCount, 1);
		}
	}

	/// <summary>
	/// Appends without clearing, so callers that need a fresh list clear it first, as Start and
	/// CheckAllDoors do. The first entry, when it is an Item, is always added and recorded as
	/// unlocked in the map state model, so that door can always be entered.
	/// </summary>
	private void FillUnlockedDoorsList()
	{
		for (int k = 0; k < _doorsConfigData.Count; k++)
		{
			if(_doorsConfigData[k].itemType.Equals(ItemType.Item))
			{
				if(k > 0)
				{
					if(mapStateModel.DoorIsUnlocked(_doorsConfigData[k].id) || !_unlockedDoorsConfigDatas.Contains(_doorsConfigData[k]))
					{
						_unlockedDoorsConfigDatas.Add(_doorsConfigData[k]);
					}
				}
				else
				{
					_unlockedDoorsConfigDatas.Add(_doorsConfigData[k]);

					if(!mapStateModel.DoorIsUnlocked(_doorsConfigData[k].id))
					{
						mapStateModel.AddToUnlockedDoors(_doorsConfigData[k].id);
					}
				}
			}
		}
	}

	private void LoadDoors(List<ItemConfigData> doors)
	{
		string path = string.Empty;

		// remove PackCost items from list
		for (i = doors.Count - 1; i >= 0; i--) 
		{
			if (doors[i].itemType.Equals(ItemType.PackCost))
			{
				doors.RemoveAt(i);
			}
		}
			
		for (i = 0; i < doors.Count; i++) 
		{
			for (j = 0; j < doors[i].assets.Count; j++)
			{
				// The door's prefab path comes from its asset entry with id "prefabPath".
				if (doors[i].assets[j].id == "prefabPath")
				{
					path = doors[i].assets[j].value;
				}
			}
			
			if(path != string.Empty)
			{
				// The path must name a GameObject under a Resources folder.
				_loadedAsset = Resources.Load(path) as GameObject;
			
				// The first door keeps its prefab's own position and each next one sits
				// DoorsOffset further along x: a prefab at x 0 with offset 7 gives doors at 0, 7
				// and 14.
				if(i == 0)
				{
					_moveVector = _loadedAsset.transform.position;
				}

				_createdGameObject = Instantiate(_loadedAsset, _moveVector, _loadedAsset.transform.rotation) as GameObject;
				_createdGameObject.transform.parent = DoorsParent.transform;
				_createdGameObject.name = doors[i].name;
				// Renames the instance to its config name and registers it for tap lookup.
				_doors.Add(_createdGameObject.transform, doors[i]);
				_moveVector.x += DoorsOffset;
			}
		}
	}

	/// <summary>
	/// Tweens this object by offset along x. A duration of 0 means MaxSpeed / Speed is used
	/// instead.
	/// </summary>
	private void Move(float offset, float duration = 0)
	{
		// Arrows are sent for the position before the tween with false as the second argument;
		// EnableButtons sends them again with true once the tween ends.
		LeftCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x > 0, false);
		RightCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x < _maxRightOffset, false);	
		
		_moveVector = gameObject.transform.position;
		_moveVector.x += offset;
		_duration = duration != 0 ? duration : MaxSpeed / Speed;

		_tweenConfig.clearProperties();
		// The target is absolute, the current x plus offset, so a call made mid-tween measures
		// from the partly moved position; QuartInOut eases both ends.
		_tweenConfig.position(_moveVector, false).setEaseType(GoEaseType.QuartInOut).onComplete(OnComplete);
		Go.to(gameObject.transform, _duration, _tweenConfig);
	}

	/// <summary>
	/// Moves the view one door spacing toward negative x.
	/// </summary>
	public void OnLeftCorridorArrowButtonClick()
	{		
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		_movingFinished = false;
		Move(-DoorsOffset);
	}

	public void OnRightCorridorArrowButtonClick()
	{		
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

		_movingFinished = false;
		Move(DoorsOffset);
	}

	/// <summary>
	/// The door index is x divided by DoorsOffset, truncated: x 14 with offset 7 gives 2, and x
	/// 13.9 gives 1. When x is exactly 0 both fields keep their previous values.
	/// </summary>
	private void CalculateCurrentDoorIndex()
	{	
		Vector3 vec = gameObject.transform.position;

		if(vec.x != 0)
		{
			_currentDoorIndexf = gameObject.transform.position.x / DoorsOffset;
			_currentDoorIndex = (int)_currentDoorIndexf;
		}
	}

	/// <summary>
	/// Tween callback: the index and arrows come from where the tween ended, and the
	/// check-next-door tutorial start is dispatched after every finished move while its flag is
	/// set.
	/// </summary>
	void OnComplete(AbstractGoTween tween)
	{
		CalculateCurrentDoorIndex();
		EnableButtons();

		if(_startCheckNextDoorCorridorTutorial)
		{
			CheckNextDoorTutorialInCorridorStart.Dispatch();
		}
	}

	/// <summary>
	/// Also called directly when a swipe hits a scroll limit, to reset _movingFinished without
	/// moving.
	/// </summary>
	void EnableButtons()
	{
		_movingFinished = true;
		_swipeLeftEnabled = gameObject.transform.position.x > 0;
		_swipeRightEnabled = gameObject.transform.position.x < _maxRightOffset;
		
		LeftCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x > 0, true);
		RightCorridorArrowButtonChanged.Dispatch(gameObject.transform.position.x < _maxRightOffset, true);
	}

	/// <summary>
	/// Publishes the door through LevelLoader.doorConfigData. The condition groups as (door set and
	/// its index isn't 1) or LoadMapAfterFirstLevel(): for door index 1 with that call returning
	/// false, the first level starts directly, and any other door index loads the map.
	/// </summary>
	void GoToMap()
	{
		LevelLoader.doorConfigData = _currentDoorConfigData;

		if( _currentDoorConfigData != null && _currentDoorConfigData.index != 1 || LevelLoader.Loader.LoadMapAfterFirstLevel())
		{
			LevelLoader.LoadMap();
		}
		else
		{
			LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
			LevelLoader.LoadLevel();
		}
	}

	public void ClickOnDoor()
	{		
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		
		// The first door tap ends the click-first-door tutorial and turns swiping back on, whether
		// or not the door opens.
		if(_startClickOnFirstDoorCorridorTutorial)
		{
			_swipeEnabled = true;
			mapStateModel.SetTutorialClickOnFirstDoorInCorridorShown();
			_startClickOnFirstDoorCorridorTutorial = false;
		}

		// Entry needs the door both in the local list and unlocked in the map state model.
		// Otherwise the UnlockDoor popup opens, and swipe and tap stay off until its out animation
		// finishes.
		if(_unlockedDoorsConfigDatas.Contains(_currentDoorConfigData) && mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
		{
			analytics.ClassEnteredEvent(_currentDoorConfigData.id);
			
			GoToMap();			
		}
		else
		{
			_swipeEnabled = false;
			_tapEnabled = false;
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/UnlockDoor", IModalMaskType.Masked));
			unlockDoorModalPopupStarted.Dispatch(_currentDoorConfigData, _currentDoorConfigData);
		}
	}

	/// <summary>
	/// Hiding deactivates the whole object, which triggers OnDisable and drops the gesture and
	/// unlock handlers until it is shown again.
	/// </summary>
	void SetVisibilityForCamera(bool visibility)
	{
		gameObject.SetActive(visibility);
	}

	/// <summary>
	/// Unity calls this before Start on first activation, while _doorsConfigData is still empty, so
	/// the refill here only has effect on later reactivations such as closing the shop.
	/// </summary>
	protected override void OnEnable()
	{	
		base.OnEnable();

		IT_Gesture.onDraggingEndE += OnDraggingEndE;
		IT_Gesture.onShortTapE += OnShortTap;

		lastAdditiveSceneLoaded.AddListener (OnLastAdditiveSceneLoaded);
		startScenesSequenceLoading.AddListener (OnStartScenesSequenceLoading);

		corridorDoorUnlocked.AddListener(OnCorridorDoorUnlocked);

		FillUnlockedDoorsList();
	}

	/// <summary>
	/// Mirrors OnEnable, so gestures and unlock events are ignored while the corridor is hidden.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		IT_Gesture.onShortTapE -= OnShortTap;
		IT_Gesture.onDraggingEndE -= OnDraggingEndE;

		lastAdditiveSceneLoaded.RemoveListener (OnLastAdditiveSceneLoaded);
		startScenesSequenceLoading.RemoveListener (OnStartScenesSequenceLoading);

		corridorDoorUnlocked.RemoveListener(OnCorridorDoorUnlocked);
	}

	/// <summary>
	/// Listeners added in Start live until destruction, which keeps the close signals able to
	/// reactivate the hidden object.
	/// </summary>
	protected override void OnDestroy () 
	{
		base.OnDestroy ();

		shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
		shopClosedSignal.RemoveListener(OnShopClosedSignal);
		catalogOpenedSignal.RemoveListener(OnCatalogOpenedSignal);
		catalogClosedSignal.RemoveListener(OnCatalogClosedSignal);
		characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
		characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
		unlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
		LeftCorridorArrowButtonClick.RemoveListener(OnLeftCorridorArrowButtonClick);
		RightCorridorArrowButtonClick.RemoveListener(OnRightCorridorArrowButtonClick);
		modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
		billingService.purchasesRestoredSignal.RemoveListener(OnPurchasesRestoredSignal);
	}

	/// <summary>
	/// Taps are ignored while any modal is open or before tapping is enabled. Otherwise a raycast
	/// from the main camera picks the door whose root transform owns the hit collider and stores it
	/// as the current door.
	/// </summary>
	private void OnShortTap(Vector2 pos)
	{
		if(modalityManager.IsModalPresent)
		{
			return;
		}

		if(!_tapEnabled)
		{
			return;
		}

		_ray = Camera.main.ScreenPointToRay(pos);
			
		if (Physics.Raycast(_ray, out _hit) && _doors.ContainsKey(_hit.collider.transform))
		{
			_doors.TryGetValue(_hit.collider.transform, out _currentDoorConfigData);
			
			ClickOnDoor();			
		}
	
	}

	/// <summary>
	/// A finished drag scrolls one door. Dragging left (negative delta x) moves by +DoorsOffset and
	/// dragging right by -DoorsOffset, each over 0.5 seconds. A swipe past either end only reruns
	/// EnableButtons, and swipes during a move are dropped.
	/// </summary>
	void OnDraggingEndE(DragInfo dragInfo)
	{
		if(modalityManager.IsModalPresent)
		{
			return;
		}
		
		if(!_swipeEnabled)
		{
			return;
		}

		if(_movingFinished)
		{
			_movingFinished = false;
			_swipeOffset = dragInfo.delta.x < 0 ? DoorsOffset : -DoorsOffset;
			_duration = 0.5f;
				 
			if(_swipeOffset < 0 && _swipeLeftEnabled || _swipeOffset > 0 && _swipeRightEnabled)
			{	
				Move(_swipeOffset, _duration);
			}
			else
			{
				EnableButtons();
			}
		}
	}

	/// <summary>
	/// Enables input once scene loading ends. The arrow signals first assume the start position
	/// (left off, right on), then EnableButtons corrects them from the real x. A pending
	/// click-first-door tutorial keeps swiping off until ClickOnDoor turns it back on.
	/// </summary>
	void OnLastAdditiveSceneLoaded()
	{
		_swipeEnabled = true;
		_tapEnabled = true;

		LeftCorridorArrowButtonChanged.Dispatch(false, true);
		RightCorridorArrowButtonChanged.Dispatch(true, true);

		if(_startClickOnFirstDoorCorridorTutorial)
		{
			_swipeEnabled = false;
			TutorialClickOnFirstDoorInCorridorStart.Dispatch ();
		}

		EnableButtons();		
	}
	
	void OnStartScenesSequenceLoading()
	{
	}

	/// <summary>
	/// Shop, catalog and character selection each hide the corridor while open and show it again
	/// when closed.
	/// </summary>
	void OnShopOpenedSignal()
	{		
		SetVisibilityForCamera(false);
	}

	void OnShopClosedSignal()
	{		
		SetVisibilityForCamera(true);
	}
	
	void OnCatalogOpenedSignal()
	{		
		SetVisibilityForCamera(false);
	}

	void OnCatalogClosedSignal()
	{		
		SetVisibilityForCamera(true);			
	}

	void OnCharacterSelectionOpenedSignal()
	{		
		SetVisibilityForCamera(false);
	}
	
	void OnCharacterSelectionClosedSignal()
	{		
		SetVisibilityForCamera(true);			
	}

	/// <summary>
	/// Turns input back on once the unlock popup has finished closing.
	/// </summary>
	void OnUnlockDoorModalPopupAnimOutFinished()
	{
		_swipeEnabled = true;
		_tapEnabled = true;
	}

	/// <summary>
	/// After a sync, enters the current door if the map state model now reports it unlocked;
	/// otherwise loads the corridor again.
	/// </summary>
	void OnModelSyncCompletedSignal()
	{
		if(_currentDoorConfigData != null && mapStateModel.DoorIsUnlocked(_currentDoorConfigData.id))
		{
			GoToMap();
		}
		else
		{
			LevelLoader.LoadCorridor();
		}
	}

	/// <summary>
	/// Handles a finished unlock and always ends by entering a door. The graduation-cap cost is
	/// read from _currentDoorConfigData, not from unlockData.
	/// </summary>
	void OnCorridorDoorUnlocked(ItemConfigData unlockData, UnlockingType type)
	{
		if(type == UnlockingType.GRADUATING_CAPS)
		{
			int _corridorDoorCost = 0;
			
			// Takes the HARD currency cost; the last matching entry wins and 0 is used if there is
			// none. A HARD cost of 50 removes 50 graduation caps and 50 HARD currency.
			for (int i = 0; i < _currentDoorConfigData.costs.Count; i++)
			{
				if(_currentDoorConfigData.costs[i].type == GameElementType.Currency && _currentDoorConfigData.costs[i].key == "HARD")
				{
					_corridorDoorCost = _currentDoorConfigData.costs[i].value;
				}
			}		

			mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
			inventoryStateModel.DecreaseQuantity ("GraduationCap", _corridorDoorCost);
			currencyStateModel.DecreaseCurrency (Currency.HARD, _corridorDoorCost);
		}
		else if(type == UnlockingType.IAP)
		{ 
			// IAP unlocks take no payment here and add the door straight to the list before
			// refilling it.
			_unlockedDoorsConfigDatas.Add(unlockData);
			FillUnlockedDoorsList();
		}

		ModalPopupShop.reloadShop = true;

		// Records the unlock in the map state model in both cases, so later entry checks pass.
		if(!mapStateModel.DoorIsUnlocked(unlockData.id))
		{
			mapStateModel.AddToUnlockedDoors(unlockData.id);
		}

		// Ends the check-next-door tutorial so OnComplete stops dispatching its start.
		if(_startCheckNextDoorCorridorTutorial)
		{			
			_startCheckNextDoorCorridorTutorial = false;
			mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
			CalculateCurrentDoorIndex();
		}

		analytics.ClassEnteredEvent(_currentDoorConfigData.id);

		GoToMap();
	}

	/// <summary>
	/// After purchases are restored, asks the shop to refresh and rebuilds the unlocked-door list.
	/// </summary>
	void OnPurchasesRestoredSignal(bool done)
	{
		DevDebug.LogDralara("+++ DoorsController OnPurchasesRestoredSignal");

		ModalPopupShop.refreshAfterPurchasesRestored = true;

		CheckAllDoors();
	}

	/// <summary>
	/// With more than one door unlocked, the corridor tutorials no longer apply: both are marked
	/// shown and swiping is allowed. The list is cleared before refilling because
	/// FillUnlockedDoorsList only appends.
	/// </summary>
	void CheckAllDoors()
	{
		generalServices.RefreshCorridorDoors();

		if (mapStateModel.NumOfUnlockedDoors() > 1 && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
		{
			mapStateModel.SetTutorialGoToCorridorShown();
			mapStateModel.SetTutorialCheckNextDoorInCorridorShown();
			_swipeEnabled = true;
		}
		
		_unlockedDoorsConfigDatas.Clear();
		FillUnlockedDoorsList();
	}
}
