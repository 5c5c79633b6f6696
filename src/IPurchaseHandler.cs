using TabTale;

/// <summary>
/// One link of the purchase chain: handles the item groups of its kind and hands the others to its
/// successor.
/// </summary>
public interface IPurchaseHandler
{
    void HandleRequest(ItemGroupConfigData itemGroupConfigData);
    void SetSuccessor(IPurchaseHandler successor);
}
