/*
 * Runs shop purchases. Initialize links the injected purchase handlers into the chain that
 * HandlePurchase enters, and BuyItem and BuyPack buy item groups through the store, grant pack
 * contents, report the transaction to analytics and show a result message. The UI steps are
 * chained promises: an overlay is shown before the store call, and each handled result shows a
 * notification, waits two seconds, then hides the notification and the overlay. After a successful
 * buy, data is synced and the shop window refreshed once that chain ends. Initialize sets the
 * successors that HandlePurchase relies on.
 */
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;
using TabTale;
using strange.extensions.context.api;

/// <summary>
/// Category strings of item groups; REWARD_VIDEO and POWERUP are compared with a group's category.
/// COINS here is "Store_Coins", not the "Coins" in ShopHandlerID.
/// </summary>
public class ItemGroupID
{
	public const string BOOST = "Boost";
	public const string COINS = "Store_Coins";
	public const string DOOR = "CorridorDoors";
	public const string POWERUP = "Powerup";
	public const string FREE = "Free";
	public const string REWARD_VIDEO = "RewardVideo";
	public const string REWARD = "Reward";
	public const string SINGLE_USE = "SingleUse";
	public const string SPECIAL = "Special";
}

public class ShopManager : IShopManager
{
	[Inject] 
	public IItemManager ItemManager { get; set; }
	
	[Inject]
	public ISyncService syncService { get; set; }

	[Inject]
	public AchievementManager achievementManager { get; set; }

	[Inject]
	public InventoryStateModel InventoryStateModel { get; set; }
	
	[Inject] 
	public ItemConfigModel ItemConfigModel { get; set; }

	[Inject]
	public ItemGroupConfigModel ItemGroupConfigModel {get;set;}

	[Inject]
	public DeltaDNAEventsService analytics { set; get; }

	[Inject] 
	public MapStateModel MapStateModel { get; set; }

	[Inject] 
	public OnDoorUnlocked OnDoorUnlocked { get; set; }

	[Inject] 
	public OnCostumeUnlocked OnCostumeUnlocked { get; set; }

	[Inject] 
	public IGUIManager GuiManager { get; set; }
	
	[Inject] 
	public SoundManager SoundManager { get; set; } 
	
	[Inject]
	public NetworkCheck NetworkCheck { get; set; } 

    [Inject]
	public StoreManager StoreManager { get; set; }

	/// <summary>
	/// The injection name picks which bound handler fills each property; the five handlers are
	/// linked in Initialize.
	/// </summary>
	[Inject("Powerup")]
	public IPurchaseHandler PowerupPurchaseHandler { get; set; }
	
	[Inject("Boost")]
	public IPurchaseHandler BoostPurchaseHandler { get; set; }
	
	[Inject("Coins")]
	public IPurchaseHandler CoinPurchaseHandler { get; set; }
	
	[Inject("CorridorDoors")]
	public IPurchaseHandler DoorPurchaseHandler { get; set; }

	[Inject("Reward")]
	public IPurchaseHandler RewardPurchaseHandler { get; set; }

	[Inject] 
	public IBillingService BillingService { get; set; }
	
	public Action OnRewardVideoWatched;
	public Action OnShopTutorialStarted;
	public Action OnShopTutorialCompleted;
	public Action OnItemPurchased;

	/// <summary>
	/// AnalyticsTransactionReport sets this field and it keeps its value between calls; it is only
	/// overwritten when a matching item is found.
	/// </summary>
	private ItemConfigData analyticsItemConfigData;

    public IPromise Initialize()
	{
		Promise promise = new Promise();
		// The chain order is Powerup, Reward, Coins, Boost, Door. This method sets no successor
		// for the Door handler.
		PowerupPurchaseHandler.SetSuccessor(RewardPurchaseHandler);
		RewardPurchaseHandler.SetSuccessor(CoinPurchaseHandler);
		CoinPurchaseHandler.SetSuccessor(BoostPurchaseHandler);
		BoostPurchaseHandler.SetSuccessor(DoorPurchaseHandler);
		promise.Resolve();
		return promise;
    }

	public void HandlePurchase(ItemGroupConfigData itemGroupConfigData)
	{
        Debug.Log("HandlePurchase");
		// Every request enters the chain at the powerup handler; each handler either takes the
		// group or passes it on.
		PowerupPurchaseHandler.HandleRequest(itemGroupConfigData);
    }

	public string GetPurchaseResultInfoMessage(BuyItemResultCode resultCode)
	{
		string message;
		switch (resultCode)
		{
			case BuyItemResultCode.Success:
				message = "Purchase successful!";
				break;
			case BuyItemResultCode.InsufficientCurrency:
				message = "Not enough cash";
				break;
			case BuyItemResultCode.Error:
				message = "Error";
				break;
			case BuyItemResultCode.InAppPurchaseFailed:
				message = "Purchase failed!";
				break;
			case BuyItemResultCode.RestrictionsNotMet:
				message = "Restrictions Not Met";
				break;
			// Any code not listed above maps to "Unknown".
			default:
				message = "Unknown";
				break;
		}

		return message;
	}

	public void BuyItem(ItemConfigData itemConfigData)
	{
	}

	public void BuyItem(ItemGroupConfigData itemGroupConfigData)
	{
        var itemConfigData = ItemManager.GetItemConfigData(itemGroupConfigData);
        Debug.Log(itemGroupConfigData.ToLogString());
		// Only groups whose item has a store id that is neither empty nor the literal "Empty" are
		// bought here; for other groups the method does nothing, not even the tap sound.
		if(itemConfigData.iapConfigId != string.Empty && itemConfigData.iapConfigId != "Empty")
		{
            Debug.Log("1");
            SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);
			// Without a connection only the popup is shown, and no overlay is opened.
			if(!NetworkCheck.HasInternetConnection())
			{
                Debug.Log("2");
                NetworkCheck.ShowNoConnectionPopup();
			}
			else
			{
				try
				{
                    Debug.Log("3");
                    // The store call starts only after the "Contacting Store" overlay is shown,
                    // and the result is handled inside its callback.
                    GuiManager.ShowOverlay("Contacting Store").Done(()=>{
						StoreManager.BuyItemGroup(itemGroupConfigData.id).Done(result =>
						{
							// On success the message stays for two seconds, then the notification
							// and the overlay close in that order, and only then is data synced
							// and the shop window refreshed.
							if(result.resultCode == BuyItemResultCode.Success)
							{
								GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode)).Then(()=>
								{
									return GuiManager.Timer.WaitFor(2.0f);
								}).Then(()=>
								{
									return GuiManager.HideNotification();
								}).Then(()=>
								{
									return GuiManager.HideOverlay();
								}).Done(()=>
								{
									Debug.Log("7");
									syncService.SyncData();
									ShopWindow shopWindow = (ShopWindow)GuiManager.GetWindowController("Shop");

									shopWindow.NotifyCoinChange();

									shopWindow.RefreshTab();
								});
								// The analytics report runs right away, not after the notification
								// chain. It gets no item id, so the report picks the item from the
								// group.
								AnalyticsTransactionReport(itemGroupConfigData);		
							}
							
							if (result.resultCode == BuyItemResultCode.InsufficientCurrency)
							{
								GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode)).Then(()=>
								{
									return GuiManager.Timer.WaitFor(2.0f);
								}).Then(()=>
								{
									return GuiManager.HideNotification();
								}).Then(()=>
								{
									return GuiManager.HideOverlay();
								}).Then(()=>
								{
									// Insufficient currency follows the same close-down and then
									// switches the shop to the "Coins" tab.
									return GuiManager.ChangeTab("Coins");
								});
							}

                            // A store failure or a generic error closes the UI without changing
                            // tab. Any other code, such as RestrictionsNotMet, only reaches the
                            // log line below.
                            if (result.resultCode == BuyItemResultCode.InAppPurchaseFailed || result.resultCode == BuyItemResultCode.Error)
                            {
                                Debug.Log("Error purchase result code");
                                GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode)).Then(()=>
                                {
                                    return GuiManager.Timer.WaitFor(2.0f);
                                }).Then(()=>
                                {
                                    return GuiManager.HideNotification();
                                }).Then(()=>
                                {
                                    return GuiManager.HideOverlay();
                                });
                            }
							
							Debug.Log("result code: " + result.resultCode);
						});
					});
				}
				catch(Exception)
				{
					// If anything in the try block throws, the user sees the "Purchase failed!"
					// text and the same timed close-down.
					GuiManager.ShowNotification(GetPurchaseResultInfoMessage(BuyItemResultCode.InAppPurchaseFailed)).Then(()=>
					{
						return GuiManager.Timer.WaitFor(2.0f);
					}).Then(()=>
					{
						return GuiManager.HideNotification();
					}).Then(()=>
					{
						return GuiManager.HideOverlay();
					});
				}
			}
		}
	}

	/// <summary>
	/// Picks one item to report: the item with the given id, or, when itemID is left empty, the
	/// first matching item of the group. It then sends one transaction event with that item's
	/// price, currency and category.
	/// </summary>
	public void AnalyticsTransactionReport(ItemGroupConfigData groupConfigData, string itemID = "")
	{
		string itemNameForAnalytics = string.Empty;
		if(itemID != string.Empty)
		{
			itemNameForAnalytics = itemID;
			analyticsItemConfigData = ItemConfigModel.GetItem(itemID);
		}
		else
		{
			ItemConfigData temp = null;
			for(int i = 0; i < groupConfigData.items.Count; i++)
			{
				temp = ItemConfigModel.GetItem(groupConfigData.items[i]);
				// In a pack, the reported item is the first item of type PackCost, named by the
				// group id. In other groups it is the first item with a non-empty store id, named
				// by its own id. Example: a non-pack group with item "A" (no store id) and item
				// "B" (with a store id) reports "B".
				if(groupConfigData.type == TabTale.ItemGroupType.Pack)
				{
					if(temp.itemType == ItemType.PackCost)
					{
						itemNameForAnalytics = groupConfigData.id;
						analyticsItemConfigData = temp;
						break;
					}
				}
				else
				{
					if(temp.iapConfigId != string.Empty)
					{
						itemNameForAnalytics = groupConfigData.items[i];
						analyticsItemConfigData = temp;
						break;
					}
				}
			}
		}

		string typeItem = string.Empty;
		// typeItem starts as the group category and is replaced below by the item's category when
		// that is not empty.
		if (groupConfigData.category != string.Empty)
		{
			typeItem = groupConfigData.category;
		}

		if(analyticsItemConfigData != null)
		{
			float price = 0;
			string iso = string.Empty;
			string currency = itemNameForAnalytics;

			// Price and ISO code come from the billing service only for items with a store id;
			// otherwise the price stays 0 and the ISO code stays empty.
			if(analyticsItemConfigData.iapConfigId != string.Empty)
			{
				price = (float)BillingService.GetPriceInLocalCurrency(analyticsItemConfigData.iapConfigId);
				iso = BillingService.GetISOCurrencySymbol(analyticsItemConfigData.iapConfigId);
				if(analyticsItemConfigData.itemType == ItemType.Currency)
				{
					// For currency items the currency field is the item type key, with "SOFT"
					// reported as "COINS" and other keys passed through unchanged. Non-currency
					// items report their own name as the currency.
					currency = analyticsItemConfigData.itemTypeKey == "SOFT"? "COINS": analyticsItemConfigData.itemTypeKey;
				}
			}

			if(analyticsItemConfigData.category != string.Empty)
			{
				typeItem = analyticsItemConfigData.category;
			}
			
			ShopWindow shopWindow = (ShopWindow)GuiManager.GetWindowController("Shop");

			string tabId = typeItem;

			// Non-powerup events use the open shop tab's id in upper case as the tab id, and fall
			// back to typeItem when there is no shop window.
			if (shopWindow != null)
				tabId = shopWindow.CurrentTab.Id.ToUpper();

			// Powerup events pass names through AnalyticsHelper.GetProperItemNameForAnalytics and
			// send the category in place of the tab id; all other events use the raw name and the
			// tab id.
			if(typeItem == ItemGroupID.POWERUP)
			{
				analytics.TransactionEvent(AnalyticsHelper.GetProperItemNameForAnalytics(itemNameForAnalytics), analyticsItemConfigData.quantity, currency, typeItem, "GRIND",
					AnalyticsHelper.GetProperItemNameForAnalytics(itemNameForAnalytics), "PURCHASE", price, iso, analyticsItemConfigData.costs, "SHOP");
			}
			else
			{
				analytics.TransactionEvent(itemNameForAnalytics, analyticsItemConfigData.quantity, currency, tabId, "GRIND",
					itemNameForAnalytics, "PURCHASE", price, iso, analyticsItemConfigData.costs, "SHOP");
			}
			
		}
	}

	/// <summary>
	/// Buys a whole item group through the store with no store-id check. On success it grants the
	/// pack's contents locally before reporting and refreshing.
	/// </summary>
	public void BuyPack(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log("Buy Pack: " + itemGroupConfigData.id);
        var itemConfigData = ItemManager.GetItemConfigData(itemGroupConfigData);
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

        if (!NetworkCheck.HasInternetConnection())
        {
            NetworkCheck.ShowNoConnectionPopup();

        }
        else
        {
            try
            {
                GuiManager.ShowOverlay("Contacting Store").Done(() =>
                {
                    StoreManager.BuyItemGroup(itemGroupConfigData.id).Done(result =>
                    {
                        Debug.Log("result code: " + result.resultCode);
                        Debug.Log("item group buy: " + itemGroupConfigData.id + " result: " + result);
                        if (result.resultCode == BuyItemResultCode.Success)
                        {
                            // What is granted depends on the item ids in the group: both
                            // "FullPackCost" and "StarterPackCost" give the costume unlock, and
                            // only "FullPackCost" also gives the class unlock.
                            List<ItemConfigData> itemsFromGroup = ItemManager.GetItemsFromGroup(itemGroupConfigData);
                            for (int i = 0; i < itemsFromGroup.Count; i++)
                            {
                                if (itemsFromGroup[i].id == "FullPackCost")
                                {
                                    // The HasItem guard grants the costume unlock and its
                                    // achievement progress (1, 3 and 7) only once, so a second
                                    // pack that includes it adds nothing.
                                    if (!InventoryStateModel.HasItem("AllCostumesUnlockCost"))
                                    {
                                        InventoryStateModel.IncreaseQuantity("AllCostumesUnlockCost", 1);
                                        achievementManager.IncreaseProgress("New_Look", 1);
                                        achievementManager.IncreaseProgress("Lookin_Good", 3);
                                        achievementManager.IncreaseProgress("High_Class_Cheater", 7);
                                    }


                                    if (!InventoryStateModel.HasItem("AllClassesUnlockCost"))
                                    {
                                        InventoryStateModel.IncreaseQuantity("AllClassesUnlockCost", 1);
                                    }
                                }

                                if (itemsFromGroup[i].id == "StarterPackCost")
                                {

                                    if (!InventoryStateModel.HasItem("AllCostumesUnlockCost"))
                                    {
                                        InventoryStateModel.IncreaseQuantity("AllCostumesUnlockCost", 1);
                                        achievementManager.IncreaseProgress("New_Look", 1);
                                        achievementManager.IncreaseProgress("Lookin_Good", 3);
                                        achievementManager.IncreaseProgress("High_Class_Cheater", 7);
                                    }

                                }

                                Debug.Log("groupItem name: " + itemsFromGroup[i].id);
                                // Any item id containing "CorridorDoor" is added to the unlocked
                                // doors unless it is already there; ids containing "Costume" are
                                // handled the same way in the unlocked list.
                                if (itemsFromGroup[i].id.Contains("CorridorDoor") &&
                                    !MapStateModel.DoorIsUnlocked(itemsFromGroup[i].id))
                                {
                                    MapStateModel.AddToUnlockedDoors(itemsFromGroup[i].id);
                                }

                                if (itemsFromGroup[i].id.Contains("Costume") &&
                                    !MapStateModel.ItemIsUnlocked(itemsFromGroup[i].id))
                                {
                                    MapStateModel.AddToUnlocked(itemsFromGroup[i].id);
                                }
                            }

                            // The report is sent right after the grants, before the notification
                            // chain finishes.
                            AnalyticsTransactionReport(itemGroupConfigData);

                            GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode)).Then(() =>
                            {
                                return GuiManager.Timer.WaitFor(2.0f);
                            }).Then(() =>
                            {
                                return GuiManager.HideNotification();
                            }).Then(() =>
                            {
                                return GuiManager.HideOverlay();
                            }).Done(() =>
                            {
                                // Sync and refresh wait for the overlay to close; unlike BuyItem,
                                // NotifyCoinChange is not called here.
                                syncService.SyncData();
                                ShopWindow shopWindow =
                                    (ShopWindow)GuiManager.GetWindowController("Shop");
                                shopWindow.RefreshTab();
                            });

                            // This is dispatched on every successful pack purchase, whether or not
                            // the pack held a door, and before the notification chain ends.
                            OnDoorUnlocked.Dispatch();
                        }

                        if (result.resultCode == BuyItemResultCode.InsufficientCurrency)
                        {
                            // Insufficient currency again ends on the "Coins" tab.
                            GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode))
                                .Then(() => { return GuiManager.Timer.WaitFor(2.0f); }).Then(
                                    () => { return GuiManager.HideNotification(); }).Then(
                                    () => { return GuiManager.HideOverlay(); }).Then(
                                    () => { return GuiManager.ChangeTab("Coins"); });
                        }

                        if (result.resultCode == BuyItemResultCode.InAppPurchaseFailed ||
                            result.resultCode == BuyItemResultCode.Error)
                        {
                            Debug.Log("Error purchase result code");
                            GuiManager.ShowNotification(GetPurchaseResultInfoMessage(result.resultCode)).Then(
                                () => { return GuiManager.Timer.WaitFor(2.0f); }).Then(
                                () => { return GuiManager.HideNotification(); }).Then(
                                () => { return GuiManager.HideOverlay(); });
                        }

                    });
                });
            }
            catch (Exception)
            {
                GuiManager.ShowNotification(GetPurchaseResultInfoMessage(BuyItemResultCode.InAppPurchaseFailed))
                    .Then(() => { return GuiManager.Timer.WaitFor(2.0f); }).Then(() => { return GuiManager.HideNotification(); })
                    .Then(() => { return GuiManager.HideOverlay(); });
            }
        }
	}
}
