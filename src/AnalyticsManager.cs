/*
 * Looks up an item's configuration by id and reads its first cost entry as an amount and a
 * currency, with the item data supplied by injected services.
 */
using TabTale;
using UnityEngine;

public class AnalyticsManager
{
	[Inject]
    public IShopManager ShopManager { get; set; }
    [Inject]
    public ItemConfigModel ItemConfigModel { get; set; }
    [Inject]
    public DeltaDNAEventsService Analytics { get; set; }

    [Inject]
    public RewardedAdResultSignal RewardedAdResultSignal { get; set; }

    public void AnalyticsTransactionReport(string groupID, string itemID)
    {
        ItemConfigData item = ItemConfigModel.GetItem(itemID);
        int ammount = 0;
        string currency = string.Empty;
        // An item with no costs keeps amount 0 and an empty currency.
        if(item.costs.Count > 0)
        {
            ammount = item.costs[0].value;
            currency = item.costs[0].key;
        }
    }
}
