/*
 * Handles "Powerup" groups in the purchase chain: it plays a tap sound, records the current level
 * and asks the store manager to buy the group. On success it refreshes the shop tab, syncs data
 * and reports the level change and transaction. On insufficient currency it shows a notification
 * for two seconds and then opens the Coins tab, and other failures only show the notification.
 */
using RSG;
using UnityEngine;
using TabTale;

public class PowerupPurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }

	[Inject] 
	public ItemServices itemServices { get; set; }

	[Inject]
	public ISyncService syncService { get; set; }


	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public IGUIManager GuiManager { get; set;}

	[Inject]
	public SoundManager SoundManager { get; set;}

	[Inject]
	public IItemManager ItemManager { get; set; }

	[Inject] 
	public StoreManager StoreManager { get; set; }

	[Inject]
	public IShopManager ShopManager { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());

		// Runs before the category check, so even groups passed to the successor are looked up;
		// the callback later uses Item's id for analytics.
		var Item = ItemManager.GetItemConfigData(itemGroupConfigData);

		if (itemGroupConfigData.category == "Powerup") 
		{
			SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

			// Read before buying so that the success callback can report the old and new levels.
			int prevPowLevel = itemServices.GetLevelOfItem(itemGroupConfigData);

			StoreManager.BuyItemGroup(itemGroupConfigData.id).Done(result =>
				{
					if (result.resultCode == BuyItemResultCode.Success)
					{
						ShopWindow shop = (ShopWindow) GuiManager.GetWindowController("Shop");
						shop.RefreshTab();
						syncService.SyncData();

						int powLevel = itemServices.GetLevelOfItem(itemGroupConfigData);
						Debug.Log("level: " + powLevel + " " + itemGroupConfigData.id + " " + Item.id);

						analytics.SkillUpgradedEvent(prevPowLevel, powLevel, AnalyticsHelper.GetProperGroupNameForAnalytics(itemGroupConfigData.id), AnalyticsHelper.GetProperItemNameForAnalytics(Item.id));

						ShopManager.AnalyticsTransactionReport(itemGroupConfigData, Item.id);
					}
					else if (result.resultCode == BuyItemResultCode.InsufficientCurrency)
					{
						GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(result.resultCode))
										.Then(()=>GuiManager.Timer.WaitFor(2f))
										.Then(()=>GuiManager.HideNotification())
										.Then(()=>GuiManager.ChangeTab("Coins"));
					}
					else
					{
						GuiManager.ShowNotification(ShopManager.GetPurchaseResultInfoMessage(result.resultCode))
										.Then(()=>GuiManager.Timer.WaitFor(2f))
										.Then(()=>GuiManager.HideNotification());
					}
				});
		} 
		else if (Successor != null) 
		{
			// Groups that are not power-ups move on; with no successor they are ignored.
			Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
