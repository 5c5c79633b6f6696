/*
 * Paints one shop tile for a simple pack, showing a title, an image and either a price or an owned
 * state, and turns clicks into a purchase request. Initialize stores the item and group, paints
 * from the group, and then stores the callback; OnRefresh and OnFocusRefresh repaint the same way.
 * Ownership comes from ItemManager.IsPackBought, and one group id is also counted as owned when a
 * matching cost item is in the inventory. Clicks pass the same connectivity and empty-price gates
 * as the other shop tiles.
 */
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSimplePack : ItemController
{
    
    //MonoBehaviour references in prefab
    public Text Title;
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
        // With no callback the click is ignored, and the gates below run only when Price is wired.
        if (OnPurchaseAction != null)
        {
            if (Price != null)
            {
                if (!networkCheck.HasInternetConnection())
                {
                    networkCheck.ShowNoConnectionPopup();
                    return;
                }

                // An empty price label blocks the purchase, shows a notice for two seconds and
                // refreshes the shop tab afterwards.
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
        if (ItemManager.IsGroupAPack(ItemGroup) && OnPurchaseButton != null)
        {
            var isPackBought = ItemManager.IsPackBought(ItemGroup);
            Debug.Log("ItemGroup.id: " + itemGroup.id);
            // For AllCostumesUnlock, holding AllCostumesUnlockCost in the inventory marks the pack
            // owned even if IsPackBought returned false; this check never turns an owned pack back
            // to unowned.
            if (itemGroup.id == "AllCostumesUnlock")
            {
                Debug.Log("AllCostumesUnlock group");
                if (InventoryStateModel.HasItem("AllCostumesUnlockCost"))
                {
                    Debug.Log("AllCostumesUnlock in inv");
                    isPackBought = true;
                }
                else
                {
                    Debug.Log("AllCostumesUnlock not in inv");
                }
            }
            // When owned, the button is disabled and the price is replaced by ACTIVE. When not
            // owned, the button is enabled and, if a cost item exists, its localized store price
            // is shown.
            if (isPackBought)
            {
                Debug.Log("[4 - SpecialItem] ItemGroup: " + itemGroup);
                OnPurchaseButton.interactable = false;
                Price.text = "ACTIVE";
            }
            else
            {
                Debug.Log("[5 - SpecialItem] ItemGroup: " + itemGroup);
                OnPurchaseButton.interactable = true;
                if (Price != null)
                {
                    var packCost = ItemManager.GetPackCostItemForPack(itemGroup);
                    if (packCost != null)
                    {
                        Price.text = billingService.GetLocalizedPriceString(packCost.iapConfigId);
                    }
                }
            }
        }

        // Only title and image are read from the group, and a "<br>" in the title becomes a line
        // break, so "Best<br>Deal" shows on two lines.
        for (int i = 0; i < itemGroup.properties.Count; i++)
        {
            var prop = itemGroup.properties[i];
            if (prop.id == "title")
            {
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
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
