using RSG;
using TabTale;

/// <summary>
/// Buys shop items and packs, handing each purchase to the handler chain of its kind.
/// </summary>
public interface IShopManager
{
    IPromise Initialize();
    void HandlePurchase(ItemGroupConfigData itemGroupConfigData);
    void BuyItem(ItemConfigData itemConfigData);
    void BuyItem(ItemGroupConfigData itemGroupConfigData);
    void BuyPack(ItemGroupConfigData itemGroupConfigData);
    string GetPurchaseResultInfoMessage(BuyItemResultCode resultCode);
    void AnalyticsTransactionReport(ItemGroupConfigData groupConfigData, string itemID = "");
}
