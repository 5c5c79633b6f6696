/*
 * Shows a locked-door popup with localized unlock prices, sells either that one door or the whole
 * door group through the store, and afterwards updates the map or loads the corridor. A started
 * signal fills the texts, plays the in animation and loads the door image, and each button either
 * closes the popup or runs a purchase. Close only starts the out animation. The separate
 * anim-out-finished signal does the real work, reading _isMapBought and _action, so the purchase
 * callbacks must set those fields before Close runs.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class ModalPopupUnlockDoor : BaseModalView, IBackButtonListener
{
	public string LevelNamePostfix = string.Empty;
	public Text LevelName;
	public Text UnlockCounterText;
	public Text PriceText;
	public Text PriceForAllText;
	public Text DescriptionText;
	public Button PlayButton;
	public GameObject TutorialHand;
	public GameObject doorImageHolder;
	
	/// <summary>
	/// Chosen by the click handlers and read once the out animation finishes, deciding which unlock
	/// event, if any, is dispatched.
	/// </summary>
	enum ActionAfterAnimOutFinished
	{
		NONE,
		CLOSE,
		OPEN,
		BUY
	}
	
	[Inject]
	public ItemConfigModel ItemConfigModel { get; set; }
	
	[Inject]
	public IGUIManager GuiManager { get; set; }
	
	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }
	
	[Inject] 
	public UnlockDoorModalPopupStarted UnlockDoorModalPopupStarted { get; set;}

	[Inject] 
	public UnlockDoorModalPopupAnimOutFinished UnlockDoorModalPopupAnimOutFinished { get; set;}

	[Inject] 
	public ItemGroupConfigModel ItemGroupConfigModel { get; set;}

	[Inject]
	public ItemServices itemServices { get; set;}

	[Inject]
	public MapStateModel MapStateModel { get; set;}

	[Inject]
	public CurrencyStateModel currencyStateModel { get; set;}
	
	[Inject]
	public IStoreManager storeManager { get; set;}

	[Inject]
	public CorridorDoorUnlocked corridorDoorUnlocked { get; set;}

	[Inject]
	public MapStateModel mapStateModel { get; set;}

	[Inject]
	public NetworkCheck networkCheck { get; set;}
	[Inject]
	public IBillingService billingService { get; set; }

	[Inject]
	public SoundManager soundManager { get; set;}

	[Inject]
	public DeltaDNAEventsService analytics { get; set;}
	
	private ActionAfterAnimOutFinished _action;
		
	private ItemConfigData _lastUnlockedDoorConfigData;

	private List<ItemConfigData> _doorsConfigData;

	private ItemGroupConfigData _groupData;

	private Animator _animator;

	private ItemConfigData _currentDoorConfigData = null;

	/// <summary>
	/// Set only by a successful purchase callback and cleared in Start and OnEnable, so each
	/// opening starts as not bought; when the popup ends it picks a map refresh over a corridor
	/// load.
	/// </summary>
	private bool _isMapBought;
	
	
	public void SubscribeToBackButtonEvent()
	{

	}
	
	public void UnSubscribeFromBackButtonEvent()
	{

	}
	
	/// <summary>
	/// Back press runs the same animated Close as the close button, leaves _action as it was, and
	/// returns true.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		Close();
		return true;
	}
	
	protected override void Awake()
	{
		base.Awake(); 
		UnlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
	}
	
	protected override void Start()
	{
		base.Start();
		UnlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);
		_isMapBought = false;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		UnlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
		UnlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_isMapBought = false;
	}
	
	private void OnUnlockDoorModalPopupStarted(ItemConfigData currentDoorConfigData, ItemConfigData lastUnlockedDoorConfigData)
	{
		// The Animator is fetched on the first opening and reused afterwards, since Awake only
		// subscribes to the signal.
		if (_animator == null)
		{
			_animator = gameObject.GetComponent<Animator>();
		}

		itemServices.Init();

		_currentDoorConfigData = currentDoorConfigData;
		LevelName.text = LevelNamePostfix;

		PriceText.text = "Unlock Now " + billingService.GetLocalizedPriceString(_currentDoorConfigData.iapConfigId);


		// The unlock-all price comes from the AllClassesUnlockCost item's IAP config rather than
		// from the door group.
		PriceForAllText.text = "Unlock All " + billingService.GetLocalizedPriceString(ItemConfigModel.GetItem("AllClassesUnlockCost").iapConfigId);
		int price = 0;
		int hardCurrencyAmount = currencyStateModel.GetCurrency(Currency.HARD).value;
		// Keeps the value of the last cost entry that is HARD by both type and key; price stays 0
		// if none matches.
		for (int i = 0; i < currentDoorConfigData.costs.Count; i++)
		{
			if (currentDoorConfigData.costs[i].type == ItemConfigData.PurchasingOption.HARD && currentDoorConfigData.costs[i].key == "HARD")
			{
				price = currentDoorConfigData.costs[i].value;
			}
		}
		
		_lastUnlockedDoorConfigData = lastUnlockedDoorConfigData;
		
		// The tutorial hand appears only between two tutorial steps: after the go-to-corridor
		// tutorial and before the check-next-door one.
		if (mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
		{
			TutorialHand.SetActive(true);
			Pulsar pulsar = TutorialHand.transform.GetComponent<Pulsar>();
			if (pulsar != null)
			{
				pulsar.StartPulse(false);
			}
		}
		
		_animator.SetTrigger("AnimationIn");

		string imageName = currentDoorConfigData.assets.Find(x => x.id == "bigPopupImage").value;

		analytics.ClassLockedEvent(_currentDoorConfigData.id);
		// The image is placed after waiting for the end of the frame rather than at once.
		StartCoroutine(WaitOnDelay(imageName));
	}


	System.Collections.IEnumerator WaitOnDelay(string imageName)
	{
		yield return new WaitForEndOfFrame(); 
		itemServices.SetImageOnItemHolder (doorImageHolder, imageName);
		StopCoroutine (WaitOnDelay (imageName));
	}

	/// <summary>
	/// Returns the door image to its return point and triggers the out animation; the follow-up
	/// work waits for the anim-out-finished signal.
	/// </summary>
	private void Close()
	{
		itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint (doorImageHolder);
		_animator.SetTrigger("AnimationOut");
	}
	
	public void OnClickHandlerClose()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
		_action = ActionAfterAnimOutFinished.CLOSE;
		Close();
	}
	
	public void OnClickHandlerPlay()
	{
	}
	
	public void OnClickHandlerBuy()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		// With no connection the popup stays open and no purchase starts.
		if (!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}
		
		string itemID = _currentDoorConfigData.id;
		// The callback runs when the store finishes; Close runs on both success and failure, but
		// only success sets _isMapBought and the BUY action.
		storeManager.BuyItem(itemID).Done(
			result =>
			{	
				if (result.resultCode == BuyItemResultCode.Success)
				{
					Debug.Log ("MAP BOUGHT SUCCESS");
					_isMapBought = true;
					mapStateModel.AddToUnlockedDoors(itemID);
					_action = ActionAfterAnimOutFinished.BUY;

					// Once all four named corridor doors are owned, two more doors are granted,
					// and AllClassesUnlockCost is added only if missing, so this path never raises
					// its quantity past one.
					if (InventoryStateModel.HasItem("CorridorDoor_Spikes") && InventoryStateModel.HasItem("CorridorDoor_MirrorMall") 
						&& InventoryStateModel.HasItem("CorridorDoor_FashionWeek") && InventoryStateModel.HasItem("CorridorDoor_CelebAward"))
					{
						InventoryStateModel.IncreaseQuantity("CorridorDoor_BarberShop", 1);
						InventoryStateModel.IncreaseQuantity("CorridorDoor_LastComingSoon", 1);
						if (!InventoryStateModel.HasItem("AllClassesUnlockCost"))
						{
							InventoryStateModel.IncreaseQuantity("AllClassesUnlockCost", 1);
						}
					}

					// Casts the Shop window controller to ShopWindow and refreshes its tab so the
					// new ownership shows.
					ShopWindow win = (ShopWindow)GuiManager.GetWindowController("Shop");					
					win.RefreshTab();
				}
				
				Close();
			}
			);
	}
	
	public void OnClickHandlerBuyAll()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
		if (!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}

		string groupItemID = "CorridorDoors";
		// Unlike the single-door purchase, a failed group purchase leaves the popup open.
		storeManager.BuyItemGroup(groupItemID).Done(
			result =>
			{	
				if (result.resultCode == BuyItemResultCode.Success)
				{
					_isMapBought = true;
					ItemGroupConfigData groupData = ItemGroupConfigModel.GetGroup(groupItemID);
					if (groupData != null)
					{
						for (int i = 0; i < groupData.items.Count; i++)
						{
							// The DoorIsUnlocked check keeps doors unlocked earlier from being
							// added a second time.
							if(!mapStateModel.DoorIsUnlocked(groupData.items[i]))
							{
								mapStateModel.AddToUnlockedDoors(groupData.items[i]);
							}
						}
					}
					
					_action = ActionAfterAnimOutFinished.BUY;
					Close();
				}
			}
			);
	}
	
	private void OnUnlockDoorModalPopupAnimOutFinished()
	{
		Debug.Log("MAP BOUGHT _isMapBought = " + _isMapBought);
		Debug.Log("MAP BOUGHT ANIMATION OUT FINISHED");
		// A purchase refreshes the map pin in place; any other ending loads the corridor instead.
		if (_isMapBought == true)
		{
			if(MapUI.Instance != null)
			{
				MapUI.Instance._mapUnlocked = true;
				MapUI.Instance.UpdatePinPositionOnMap();
			}
		}else
		{
			LevelLoader.LoadCorridor();
		}

		gameObject.GetComponent<AppModalView>().Close();

		switch(_action)
		{
		case ActionAfterAnimOutFinished.CLOSE:
			break;

		case ActionAfterAnimOutFinished.OPEN:
			corridorDoorUnlocked.Dispatch(_currentDoorConfigData, DoorsController.UnlockingType.GRADUATING_CAPS);
			analytics.ClassUnlockedEvent(_currentDoorConfigData.id);
			break;

		case ActionAfterAnimOutFinished.BUY:
			corridorDoorUnlocked.Dispatch(_currentDoorConfigData, DoorsController.UnlockingType.IAP);
			// Both indices are made one-based for the name, so a starting index of 2 and a last
			// index of 5 give World_from_3_to_6.
			int currentLevelIndex = LevelLoader.Loader.GetStartingLevelIndex();
			int nextLevelIndex = LevelLoader.Loader.GetLastLevelIndex();
			currentLevelIndex += 1;
			nextLevelIndex += 1;
			string levelName = "World_from_"+ currentLevelIndex + "_to_" + nextLevelIndex;

			analytics.TransactionEvent(levelName, 1, levelName, "Doors", "GRIND", levelName, "PURCHASE", 0, string.Empty, _currentDoorConfigData.costs, "UNLOCK_NEW_WORLD_POPUP");
			analytics.ClassUnlockedEvent(_currentDoorConfigData.id);
			break;
		}
	}

}
