/*
 * Drives one shop row for an item group: title, description, icon, price label, purchase button,
 * affordability marker and upgrade stars. Initialize finds the star controller, stores the item
 * and group, and runs three setters. OnRefresh and OnFocusRefresh first re-resolve the current
 * item through ItemManager.GetItemConfigData, then repeat those setters. A currency-update
 * listener redraws the price and marker between refreshes. When the group is at max level, every
 * SetItemPrice call advances the matching achievements again.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using Random = UnityEngine.Random;

public class UpgradeItemController : ItemController
{
	[SerializeField] public Text Title;
	[SerializeField] public Text Description;
	[SerializeField] public Text Price;
	[SerializeField] public Image PriceIcon;
	[SerializeField] public Image MainIcon;
	[SerializeField] public GameObject Marker;
	
	/// <summary>
	/// Found among child objects in Initialize. SetItemUpgradeLevel and the M key handler rely on
	/// it, so Initialize must come first.
	/// </summary>
	private UpgradeLevelController _upgradeLevelController;
	private bool _tutorialComplete;
	
	[Inject]
	public DeltaDNAEventsService analytics { get; set; }
	
	[Inject]
	public ItemServices itemServices { get; set; }
	
	[Inject]
	public AchievementManager achievementManager { get; set; }

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }

	/// <summary>
	/// Subscribes to currency updates; RemoveListeners takes off the same handler, so the pair must
	/// stay matched.
	/// </summary>
	protected override void AddListeners ()
	{
		base.AddListeners ();
		CurrencyStateModel.updateCurrencySignal.AddListener(OnCurrencyStateChanged);
	}

	protected override void RemoveListeners ()
	{
		base.RemoveListeners ();
		CurrencyStateModel.updateCurrencySignal.RemoveListener(OnCurrencyStateChanged);
	}

	/// <summary>
	/// Repeats the unlocked branch of SetItemPrice using the stored Item and ItemGroup, but with no
	/// achievements. For a locked group it only hides the marker and leaves the button as it was.
	/// </summary>
	private void OnCurrencyStateChanged(CurrencyStateData data)
	{
		// Hack to disable the marker when transitioning.
		Marker.gameObject.SetActive(false);
		
        if (MapStateModel.ItemIsUnlocked(ItemGroup.id))
        {
	        if (PurchaseButton != null)
		        PurchaseButton.interactable = true;

            // Max level means every id in the group is owned.
            if (ItemGroup.items.Count == ItemManager.GetItemUpgradeLevel(ItemGroup))
            {
	            if (PurchaseButton != null)
		            PurchaseButton.interactable = false;

                PriceIcon.gameObject.SetActive(false);
	            Price.horizontalOverflow = HorizontalWrapMode.Overflow;
                Price.text = "Max Level";
            }
            else
            {
                var costs = Item.costs;
	            // First throws InvalidOperationException if the item has no Currency-type cost.
	            string priceText = costs.First(c => c.type == GameElementType.Currency).value.ToString ();

                if (priceText == "0")
                {
                    Price.text = "Free";
                }
                else
                {
                    Price.text = priceText;
                }

                PriceIcon.gameObject.SetActive(true);

                // Strict less-than: with a cost of 100 the marker shows at 101 soft currency but
                // not at 100.
                if (costs.First(c => c.type == GameElementType.Currency).value < CurrencyStateModel.GetCurrencyAmount(Currency.SOFT))
                {
                    Marker.gameObject.SetActive(true);
                }
                else
                {
                    Marker.gameObject.SetActive(false);
                }
            }
        }
	}

	/// <summary>
	/// Order matters. Item and ItemGroup are set before SetItemPrice, which reads ItemGroup.id and
	/// Item.id. The star controller is initialized before SetItemUpgradeLevel uses it.
	/// </summary>
	public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, System.Action<ItemGroupConfigData> onPurchaseAction = null)
	{
		_upgradeLevelController = GetComponentInChildren<UpgradeLevelController>();
		_upgradeLevelController.Initialize();

		Item = itemConfigData;
		ItemGroup = itemGroupConfigData;

		SetBasicItemProperties(itemConfigData);
		SetItemPrice(itemGroupConfigData, itemConfigData);
		SetItemUpgradeLevel(itemGroupConfigData, itemConfigData);

		OnPurchaseAction = onPurchaseAction;
	}

	/// <summary>
	/// The analytics event is sent only when a purchase callback was supplied.
	/// </summary>
	public override void OnPurchaseButtonClicked()
	{
		if(OnPurchaseAction != null)
		{
			analytics.UIInteractionEvent(ItemGroup.id, "SHOP");
			OnPurchaseAction(ItemGroup);
		}
	}
	
	/// <summary>
	/// Only properties present overwrite the UI, so a missing title or image keeps what an earlier
	/// call set.
	/// </summary>
	private void SetBasicItemProperties(ItemConfigData itemConfigData)
	{
		for(int i=0; i<itemConfigData.properties.Count; i++)
		{
			GenericPropertyData genericPropertyData = itemConfigData.properties[i];
			if(genericPropertyData.id == PropertyID.TITLE)
				Title.text = genericPropertyData.value;

			if(genericPropertyData.id == PropertyID.DESCRIPTION)
				Description.text = genericPropertyData.value;

			if(genericPropertyData.id == PropertyID.IMAGE)
				MainIcon.sprite = SpriteStorage.Get(genericPropertyData.value);
		}
	}
	
	/// <summary>
	/// Three states: locked shows the unlock level, maxed shows "Max Level" with the button off,
	/// and otherwise the price shows with the button on.
	/// </summary>
	private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
	{
		Marker.gameObject.SetActive(false);
        if (MapStateModel.ItemIsUnlocked(itemGroupConfigData.id))
        {
	        if (PurchaseButton != null)
		        PurchaseButton.interactable = true;

            if (itemGroupConfigData.items.Count == ItemManager.GetItemUpgradeLevel(itemGroupConfigData))
            {
	            if (PurchaseButton != null)
		            PurchaseButton.interactable = false;

                PriceIcon.gameObject.SetActive(false);
	            Price.horizontalOverflow = HorizontalWrapMode.Overflow;
                Price.text = "Max Level";

	            // Each listed group id advances its own achievement by 1 whenever this branch
	            // runs.
	            switch (ItemGroup.id) {
		            case "Odie":
			            achievementManager.IncreaseProgress ("Full_remote_control", 1);
			            break;
					case "Invisibility":
					    achievementManager.IncreaseProgress("See_Through_You", 1);
			            break;
		            case "Pookie":
			            achievementManager.IncreaseProgress ("Golden_boy", 1);
			            break;
		            case "Timefreeze":
			            achievementManager.IncreaseProgress ("Max_power", 1);
			            break;
		            case "Lasagna":
			            achievementManager.IncreaseProgress ("Fast_and_curious", 1);
			            break;
	            }
	            
	            // Scans all groups from the model, not the cached list. Top_Class advances when
	            // every "Powerup" group is at level 5: 5 of 5 advances, 4 of 5 does not. With no
	            // Powerup groups, 0 equals 0 and it still advances.
	            var groupConfigDataList = itemGroupConfigModel.GetAllGroups();
	            var elementsCount = 0;
	            var maxItemCount = 0;
	            foreach (var groupData in groupConfigDataList) {
		            if (groupData.category == "Powerup") {
			            elementsCount++;
			            if (itemServices.GetLevelOfItem(groupData) == 5) {
				            maxItemCount++;
			            }
		            }
	            }
	            if (elementsCount == maxItemCount) {
		            achievementManager.IncreaseProgress ("Top_Class", 1);
	            }
            }
            else
            {
                var costs = itemConfigData.costs;
	            String priceText = costs.First(c => c.type == GameElementType.Currency).value.ToString();
	            // A zero price is shown as "Free".
	            Price.text = priceText == "0" ? "Free" : priceText;

	            PriceIcon.gameObject.SetActive(true);

	            Debug.Log("cost: " + costs.First(c => c.type == GameElementType.Currency).value + " " + CurrencyStateModel.GetCurrencyAmount(Currency.SOFT));
	            if (costs.First(c => c.type == GameElementType.Currency).value < CurrencyStateModel.GetCurrencyAmount(Currency.SOFT))
                {
	                Debug.Log("Show call to action " + Item.id);
                    Marker.gameObject.SetActive(true);
                }
                else
                {
                    Debug.Log("Don't show call to action");
                    Marker.gameObject.SetActive(false);
                }
            }
        }
        else
        {
	        if (PurchaseButton != null)
		        PurchaseButton.interactable = false;

	        // Shows the key of the "Default" map's unlock entry whose value is this group id, for
	        // example "Level 7". With no match it uses the key of the default pair.
	        var mapId = MapConfigModel.GetMapConfigById("Default");
	        var unlocks = mapId.unlocks;
            PriceIcon.gameObject.SetActive(false);
	        Price.horizontalOverflow = HorizontalWrapMode.Overflow;
            Price.text = "Level " + unlocks.FirstOrDefault(x => x.Value == itemGroupConfigData.id).Key;
        }
	}
	
	/// <summary>
	/// Hides all stars first, so a non-upgradeable group shows none and a lower level leaves no
	/// stale stars.
	/// </summary>
	private void SetItemUpgradeLevel(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
	{
		_upgradeLevelController.ResetUpgradeLevels();
		
		if(ItemManager.IsItemUpgradebale(itemGroupConfigData))
		{
			var upgradeLevel = ItemManager.GetItemUpgradeLevel(itemGroupConfigData);
			_upgradeLevelController.SetUpgradeLevel(upgradeLevel);
		}
	}

	#region Refresh

	/// <summary>
	/// Re-resolving Item makes the row show the next level's data after a purchase.
	/// </summary>
	public override void OnRefresh() 
	{
		Item = ItemManager.GetItemConfigData(ItemGroup);

		SetBasicItemProperties(Item);
		SetItemPrice(ItemGroup, Item);
		SetItemUpgradeLevel(ItemGroup, Item);
		
		if( !MapStateModel.IsTutorialFirstPowerupUpgradeShown() && !_tutorialComplete) {
			_tutorialComplete = true;
		}
	}

    public override void OnFocusRefresh()
    {
        Item = ItemManager.GetItemConfigData(ItemGroup);

        SetBasicItemProperties(Item);
        SetItemPrice(ItemGroup, Item);
        SetItemUpgradeLevel(ItemGroup, Item);
    }

	/// <summary>
	/// activeInHierarchy is also false when any parent is inactive, not only when the marker itself
	/// is off.
	/// </summary>
	public bool IsMarkerActive()
	{
		return Marker.gameObject.activeInHierarchy;
	}

	#endregion

	#region Update

	/// <summary>
	/// Polled every frame; the M key calls AnimateUpgradeLevel with 0 through 4 in order.
	/// </summary>
	private void Update()
	{
		if(Input.GetKeyDown(KeyCode.M))
		{
			Debug.Log("KeyCode.M");
			
			_upgradeLevelController.AnimateUpgradeLevel(0);
			_upgradeLevelController.AnimateUpgradeLevel(1);
			_upgradeLevelController.AnimateUpgradeLevel(2);
			_upgradeLevelController.AnimateUpgradeLevel(3);
			_upgradeLevelController.AnimateUpgradeLevel(4);
		}
	}

	#endregion
}
