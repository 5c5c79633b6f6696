/*
 * One link in a chain of purchase handlers. It claims item groups whose category is reward video
 * or reward video upgrade and dispatches a rewarded-ad request signal for them; every other group
 * goes to its successor. Items go through BuyItem, which picks the path from the item's own
 * category, while packs are only logged. Both ad paths play a tap sound and check the internet
 * connection before dispatching.
 */
using TabTale;
using UnityEngine;
using strange.extensions.context.api;
using Object = UnityEngine.Object;

public class RewardItemPurchaseHandler : IPurchaseHandler
{
	[Inject]
	public IItemManager ItemManager { get; set; }

	[Inject] 
	public CurrencyStateModel CurrencyStateModel { get; set; }

    [Inject]
    public RewardItemConfigModel RewardItemConfigModel { get; set;}

    [Inject]
    public RequestRewardedAdsSignal RequestRewardedAdsSignal { get; set; } 

	[Inject]
	public StoreManager StoreManager {get;set;}
	[Inject]
	public IShopManager ShopManager {get;set;}
	[Inject]
	public SoundManager SoundManager { get; set; } 
	
	[Inject]
	public NetworkCheck NetworkCheck { get; set; } 
	
	[Inject]
	public IGUIManager GuiManager { get; set; } 
	
	public IPurchaseHandler Successor { get; set; }
	
	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());

		bool isRewardVideo = itemGroupConfigData.category == "Store_Reward_Video";
        bool isRVUpgrade = itemGroupConfigData.category == "Store_Reward_Video_Upgrade";

        if (isRewardVideo || isRVUpgrade)
        {
            if (itemGroupConfigData.type == ItemGroupType.Pack)
            {
                Debug.Log("This is a pack -> no current handler");
            }
            else
            {
                // Is an item
                BuyItem(itemGroupConfigData);
            }
		}
		else
		{
			// With no successor set, an unclaimed group is dropped without any message.
			if(Successor != null)
				Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}

	private void BuyPack(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log("Buy Pack: " + itemGroupConfigData.id);
	}

	private void BuyItem(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log("BuyITem RV");
		var itemConfigData = ItemManager.GetItemConfigData(itemGroupConfigData);
		
		var itemType = itemConfigData.category;
        // This switches on the item's category, not the group's, so an item whose category matches
        // neither case does nothing.
        switch(itemType)
        {
			case "Store_Reward_Video":
				BuyRVItem(itemConfigData);
				break;
            case "Store_Reward_Video_Upgrade":
                BuyRVUpgradeItem(itemConfigData);
                break;
		}
    }

    private void BuyRVUpgradeItem(ItemConfigData item)
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        // The tap sound plays even when the connection check then fails.
        if (!NetworkCheck.HasInternetConnection())
        {
            NetworkCheck.ShowNoConnectionPopup();
        }
        else
        {
            // The reward sent with the ad request is fixed here: one item with key "SummonTom",
            // whatever item was chosen.
            GameElementData rw = new GameElementData(GameElementType.Item, "SummonTom", 1);
            RequestRewardedAdsSignal.Dispatch(rw);
        }
    }

    private void BuyRVItem(ItemConfigData item)
	{
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		if (!NetworkCheck.HasInternetConnection())
		{
			NetworkCheck.ShowNoConnectionPopup();
		}
		else
		{
			Debug.Log("rv: " + item.id);
			// The reward entry is looked up by the item's itemTypeKey, not by its id.
			var rwItem = RewardItemConfigModel.GetItemById(item.itemTypeKey);
			
			if(rwItem == null) {
				Debug.Log("rwItem is null");	
			}
			else
			{
				Debug.Log(rwItem.id);

				rwItem.rewards.ForEach(rw => {
					Debug.Log(rw.value);
				});

				// Only the first reward is dispatched because of the break; an empty rewards list
				// sends nothing, although every reward is logged above.
				foreach (GameElementData rw in rwItem.rewards)
				{ 
					RequestRewardedAdsSignal.Dispatch(rw); 
					break;
				}
			}
		}
	}
}
