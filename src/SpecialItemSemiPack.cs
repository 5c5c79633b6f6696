/*
 * Paints one shop tile for a pack group, including thumbnails of the items it contains, and turns
 * clicks into a purchase request. Initialize stores the item and group, paints from the group, and
 * then stores the callback; both refresh hooks repaint the same way. Painting first sets the
 * ownership state or price, then copies title, description and image from the group, then walks
 * every item in the group for thumbnails. Clicks pass the same connectivity and empty-price gates
 * as the other shop tiles before analytics and the callback run.
 */
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSemiPack : ItemController
{
    //MonoBehaviour references in prefab
    public Text Title;
    public Text Description;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    public PackIconsController PackIcons;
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
        // Clicks are ignored until a callback is set, and without a Price label both gates are
        // skipped.
        if (OnPurchaseAction != null)
        {
            if (Price != null)
            {
                if (!networkCheck.HasInternetConnection())
                {
                    networkCheck.ShowNoConnectionPopup();
                    return;
                }

                // An empty price means no localized price was written, so the tile shows a timed
                // notice, refreshes the shop tab and does not buy.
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
        var shopWindow = (ShopWindow)GuiManager.GetWindowController("Shop");
        shopWindow.RefreshTab();
    }

    private void SetBasicItemProperties(ItemGroupConfigData itemGroup)
    {
        // IsGroupAPack is the test here, and a tile with no purchase button skips ownership and
        // price entirely.
        if (ItemManager.IsGroupAPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBought = ItemManager.IsPackBought(ItemGroup);
            if (isPackBought)
            {
                OnPurchaseButton.interactable = false;
                Price.text = "ACTIVE";
            }
            else
            {
                OnPurchaseButton.interactable = true;
                // Price is rewritten only when a cost item is found; otherwise any earlier text
                // stays.
                if (Price != null)
                {
                    var packCost = ItemManager.GetPackCostItemForPack(itemGroup);
                    if (packCost != null)
                    {
                        Debug.Log("StarterPack: " + packCost.id + "|" + packCost.iapConfigId);
                        Price.text = billingService.GetLocalizedPriceString(packCost.iapConfigId);
                    }
                }
            }
        }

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
            if (prop.id == "image")
            {
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
        }

        // SetThumb is called once per packImage property across all items, in item order, and each
        // refresh calls it again for the same images.
        var items = ItemManager.GetItemsFromGroup(itemGroup);
        for (int i = 0; i < items.Count; i++)
        {
            for (int j = 0; j < items[i].properties.Count; j++)
            {
                var prop = items[i].properties[j];
                if (prop.id == "packImage")
                {
                    PackIcons.SetThumb(prop.value);
                }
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
