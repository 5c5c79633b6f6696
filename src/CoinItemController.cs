/*
 * Drives one coin-store entry. Initialize and both refresh methods rebuild the texts, icons,
 * markers and price from the item config and inventory. The refresh methods also enable the button
 * for the "PocketChange" and "HelpingFriend" groups only when a rewarded ad is ready and the
 * device is online. A click passes through a debounce flag, a connectivity check and an
 * empty-price check before the purchase callback runs, and it records a "SHOP" analytics event.
 */
using RSG;
using UnityEngine;
using UnityEngine.UI;
using TabTale.Publishing;

public class CoinItemController : ItemController
{
	public Text Title;
	public Text Description;
	public Text BannerInfo;
	public Text Price;
	public Image MainIcon;
	public GameObject MarkerMostPopular;
	public GameObject MarkerBestValue;
	/// <summary>
	/// Debounce flag for purchase clicks. It is cleared for 2 seconds after a "Store_Reward_Video"
	/// click, and set again when that job ends or on either refresh.
	/// </summary>
	private bool _buttonAllowed = true;

	[Inject]
	public TabTale.ProgressStateModel ProgressStateModel { get; set; }
	[Inject]
	public GeneralServices GeneralServices {get;set;}
	[Inject]
	public DeltaDNAEventsService analytics {get;set;}
	[Inject]
	public IGUIManager GuiManager { get; set; }
	[Inject]
	public IRewardedAds rewardedAds {get;set;}
	[Inject]
	public TabTale.NetworkCheck networkCheck {get;set;}
	
	/// <summary>
	/// Overrides the base Initialize without calling it. Item and ItemGroup are set first because
	/// SetItemPrice reads Item.id.
	/// </summary>
	public override void Initialize (TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData, System.Action<TabTale.ItemGroupConfigData> onPurchaseAction = null)
	{
		Item = itemConfigData;
		ItemGroup = itemGroupConfigData;
		Debug.Log ("+++ CoinItemController group: " + ItemGroup.id + " item: " + Item.id);
		SetBasicItemProperties(itemConfigData);
		SetItemPrice(itemGroupConfigData, itemConfigData);
		OnPurchaseAction = onPurchaseAction;
	}
	
	private System.Collections.IEnumerator Wait( float seconds ) { yield return new WaitForSeconds( seconds ); }
	
	/// <summary>
	/// Checks run in order: debounce, internet connection, then a loaded price. The callback and
	/// the analytics event only happen when all three pass and a callback exists.
	/// </summary>
	public override void OnPurchaseButtonClicked ()
	{
		if (!_buttonAllowed)
		{
			return;
		}
		
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}

		// An empty price label means no store price was loaded. The promise chain shows the
		// overlay and the failure notice, waits 2 seconds, hides both, then refreshes the shop
		// tab.
		if (Price != null && string.IsNullOrEmpty(Price.text))
		{
			GuiManager.ShowOverlay("Contacting Store")
				.Then(() => GuiManager.ShowNotification (NOT_LOGGED_IN_NOTIFICATION))
				.Then(() => GuiManager.Timer.WaitFor (2f))
				.Then(() => GuiManager.HideNotification ())
				.Then(() => GuiManager.HideOverlay())
				.Done(RefreshTab);
			return;
		}
		
		if (OnPurchaseAction != null)
		{
			// Blocks further clicks for 2 seconds on reward-video items. The job's completion
			// handler restores the flag.
			if (ItemGroup.category == "Store_Reward_Video")
			{
				_buttonAllowed = false;
				var job = Job.Make(Wait( 2.0f ), false);
				job.OnJobComplete += (bool b) =>
				{
					Debug.Log("_buttonAllowed [1] => " + _buttonAllowed);
					_buttonAllowed = true;
					Debug.Log("_buttonAllowed [2] => " + _buttonAllowed);
				};
				job.Start();
			}
			DevDebug.LogMardevmil("+++ id: " + ItemGroup.id + " OnPurchaseButtonClicked");
			analytics.UIInteractionEvent(ItemGroup.id, "SHOP");

			OnPurchaseAction(ItemGroup);
		}
	}

	private void RefreshTab()
	{
		// Assumes the window registered as "Shop" is a ShopWindow. Any other type makes the cast
		// throw InvalidCastException.
		var controller = (ShopWindow)GuiManager.GetWindowController ("Shop");
		controller.RefreshTab();
	}

	private void SetItemUpgradeLevel(TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData)
	{
	}

	/// <summary>
	/// An owned item shows "ACTIVE" with the button disabled. Otherwise the label gets the store's
	/// localized price for iapConfigId and the button is enabled. Either UI reference may be null.
	/// </summary>
	private void SetItemPrice(TabTale.ItemGroupConfigData itemGroupConfigData, TabTale.ItemConfigData itemConfigData)
	{
		if (InventoryStateModel.HasItem(Item.id))
		{
			if (Price != null)
			{
				Price.text = "ACTIVE";
			}
			if (PurchaseButton != null)
			{
				PurchaseButton.interactable = false;
			}
		}
		else
		{
			if (Price != null)
			{
				Price.text = billingService.GetLocalizedPriceString(Item.iapConfigId);
			}
			if (PurchaseButton != null)
			{
				PurchaseButton.interactable = true;
			}
		}
	}
	
	/// <summary>
	/// Markers and the banner parent are hidden first, so only properties present in this config
	/// turn them back on. Later duplicates of an id overwrite earlier ones.
	/// </summary>
	private void SetBasicItemProperties(TabTale.ItemConfigData itemConfigData)
	{
		MarkerBestValue.gameObject.SetActive(false);
		MarkerMostPopular.gameObject.SetActive(false);
		
		BannerInfo.transform.parent.gameObject.SetActive(false);
		
		for (int i = 0; i < itemConfigData.properties.Count; i++)
		{
			TabTale.GenericPropertyData data = itemConfigData.properties[i];
			if (data.id == "title")
			{
				Title.text = (data.value);
			}
			if (data.id == "image")
			{
				MainIcon.sprite = SpriteStorage.Get(data.value);
			}
			if (data.id == "description" && Description != null)
			{
				Description.text = (data.value);
			}
			if (data.id == "marker")
			{
				BannerInfo.transform.parent.gameObject.SetActive(true);
				BannerInfo.text = data.value;
			}
			if (data.id == "markerBest")
			{
				// bool.Parse accepts only "true" or "false", ignoring case and surrounding
				// whitespace. Any other value throws FormatException.
				MarkerBestValue.gameObject.SetActive(bool.Parse(data.value));
			}
			if (data.id == "markerPopular")
			{
				MarkerMostPopular.gameObject.SetActive(bool.Parse(data.value));
			}
		}
	}
	
	/// <summary>
	/// After rebuilding from the current item of the group, this applies the rewarded-video
	/// availability rule. For "HelpingFriend" the button also needs the distraction token to be
	/// allowed at the highest level, floored at 1. Other groups keep the interactable state
	/// SetItemPrice chose.
	/// </summary>
	public override void OnRefresh ()
	{
		_buttonAllowed = true;
		Item = ItemManager.GetItemConfigData(ItemGroup);
		SetBasicItemProperties(Item);
		SetItemPrice(ItemGroup, Item);
		if (ItemGroup.id == "PocketChange" || ItemGroup.id == "HelpingFriend")
		{
			if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
			{
				if (ItemGroup.id == "HelpingFriend")
				{
					var currentLevel = System.Math.Max(ProgressStateModel.GetMaxLevel(), 1);
					var isAllowed = GeneralServices.IsDistractionTokenAllowed(currentLevel.ToString());
					
					Debug.Log("level: " + currentLevel + " allowed: " + isAllowed);
					
					PurchaseButton.interactable = isAllowed;
				}
				else
				{
					PurchaseButton.interactable = true;
				}
			}
			else
			{
				PurchaseButton.interactable = false;
			}
		}
	}

	/// <summary>
	/// Returns 1 only for "HelpingFriend" when an ad is ready, the device is online and the token
	/// is allowed at the current level. Every other case, including "PocketChange", returns 0.
	/// </summary>
	public int IsRVItemAvailable()
	{
		if (ItemGroup.id == "PocketChange" || ItemGroup.id == "HelpingFriend")
		{
			if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
			{
				if (ItemGroup.id == "HelpingFriend")
				{
					var currentLevel = System.Math.Max(ProgressStateModel.GetMaxLevel(), 1);
					var isAllowed = GeneralServices.IsDistractionTokenAllowed(currentLevel.ToString());
                    
					if (isAllowed)
					{
						return 1;
					}
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Same steps as OnRefresh, including the debounce reset and the rewarded-video button rule.
	/// </summary>
	public override void OnFocusRefresh ()
	{
		_buttonAllowed = true;
		Item = ItemManager.GetItemConfigData(ItemGroup);
		SetBasicItemProperties(Item);
		SetItemPrice(ItemGroup, Item);
		if (ItemGroup.id == "PocketChange" || ItemGroup.id == "HelpingFriend")
		{
			if (rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
			{
				if (ItemGroup.id == "HelpingFriend")
				{
					
					var currentLevel = System.Math.Max(ProgressStateModel.GetMaxLevel(), 1);
					var isAllowed = GeneralServices.IsDistractionTokenAllowed(currentLevel.ToString());
					
					Debug.Log("level: " + currentLevel + " allowed: " + isAllowed);
					
					PurchaseButton.interactable = isAllowed;
				}
				else
				{
					PurchaseButton.interactable = true;
				}
			}
			else
			{
				PurchaseButton.interactable = false;
			}
		}
	}
}
