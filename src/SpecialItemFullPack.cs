/*
 * Paints one shop tile for a full pack and turns clicks on it into a purchase request. Initialize
 * stores the item and group, paints the tile from the group, and then stores the purchase
 * callback. OnRefresh and OnFocusRefresh repaint the tile the same way. SetBasicItemProperties
 * either locks the tile as owned or writes the store price, then copies text and image from the
 * group's properties. A click must pass a connectivity gate and an empty-price gate before it is
 * reported to analytics and the group is handed to the callback.
 */
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemFullPack : ItemController
{
    //MonoBehaviour references in prefab
    public Text Title;
    public Text Description;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    public Button OnPurchaseButton;

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public IGUIManager GuiManager { get; set; }

    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, System.Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;
        SetBasicItemProperties(ItemGroup);
        OnPurchaseAction = onPurchaseAction;
    }

    public override void OnPurchaseButtonClicked()
    {
        // With no callback a click does nothing, and the network and price gates below apply only
        // when a Price label is wired.
        if (OnPurchaseAction != null)
        {
            if (Price != null)
            {
                if (!networkCheck.HasInternetConnection())
                {
                    networkCheck.ShowNoConnectionPopup();
                    return;
                }

                // An empty price label is treated as the store not answering. An overlay and a
                // notification show for two seconds, close in reverse order, and then the shop tab
                // is refreshed; the purchase is not started.
                if (string.IsNullOrEmpty(Price.text))
                {
                    GuiManager.ShowOverlay("Contacting Store")
                    .Then(() => GuiManager.ShowNotification(NOT_LOGGED_IN_NOTIFICATION))
                    .Then(() => GuiManager.Timer.WaitFor(2f))
                    .Then(() => GuiManager.HideNotification())
                    .Then(() => GuiManager.HideOverlay())
                    .Done(RefreshTab);
                    return;
                }
            }

            DevDebug.LogMardevmil("+++ id: " + ItemGroup.id + " OnPurchaseButtonClicked");
            analytics.UIInteractionEvent(ItemGroup.id, "SHOP");
            OnPurchaseAction.Invoke(ItemGroup);
        }
    }

    private void RefreshTab()
    {
        // The cast requires the controller registered as "Shop" to be a ShopWindow.
        var shopWindow = (ShopWindow)GuiManager.GetWindowController("Shop");
        shopWindow.RefreshTab();
    }

    private void SetItemUpgradeLevel(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
    }

    private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
    }

    private void SetBasicItemProperties(ItemGroupConfigData itemGroup)
    {
        // Reads the ItemGroup field rather than the argument; every shown caller passes ItemGroup,
        // so both are the same group.
        if (ItemManager.IsGroupAFullPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBought = ItemManager.IsPackBought(ItemGroup);
            if (isPackBought)
            {
                OnPurchaseButton.interactable = false;
                PriceIcon.gameObject.SetActive(false);
                Price.text = "ACTIVE";
            }
            else
            {
                OnPurchaseButton.interactable = true;
                var packCost = ItemManager.GetPackCostItemForPack(itemGroup);
                // Without a cost item, Price keeps its previous text, and if that text is empty
                // the click handler refuses to buy.
                if (packCost != null)
                {
                    Price.text = billingService.GetLocalizedPriceString(packCost.iapConfigId);
                }
            }
        }

        // Ids other than title, description and image are ignored, and a repeated id leaves the
        // last value in place.
        for (int i = 0; i < itemGroup.properties.Count; i++)
        {
            var prop = itemGroup.properties[i];
            if (prop.id == "title")
            {
                Title.text = prop.value;
            }
            if (prop.id == "description")
            {
                Description.text = prop.value;
            }

            if (prop.id == "image" && MainIcon != null)
            {
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
        }
    }

    public override void OnRefresh()
    {
        SetBasicItemProperties(ItemGroup);
    }

    public override void OnFocusRefresh()
    {
        SetBasicItemProperties(ItemGroup);
    }
}
