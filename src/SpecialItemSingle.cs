/*
 * Paints one shop tile for a single item and turns clicks into a purchase request for its group.
 * Unlike the pack tiles, it paints from the item, not the group. Initialize paints the title,
 * image and double mark from the item passed in, then sets the price or owned state, then stores
 * the callback. The refresh hooks first fetch the group's item again from ItemManager and then
 * repeat both steps. Owned state comes from the inventory, and checking it also has side effects
 * for the RemoveAds and AllCostumesUnlock groups.
 */
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public class SpecialItemSingle : ItemController
{
    
    //MonoBehaviour references in prefab
    public Text Title;
    public Text Price;
    public Image PriceIcon;
    public Image MainIcon;
    public Image AdditionalIcon;

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public SettingsStateModel SettingsStateModel { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public IGUIManager GuiManager { get; set; }

    public override void Initialize(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData, System.Action<ItemGroupConfigData> onPurchaseAction = null)
    {
        Item = itemConfigData;
        ItemGroup = itemGroupConfigData;
        SetBasicItemProperties(Item);
        SetItemPrice(itemGroupConfigData, itemConfigData);
        OnPurchaseAction = onPurchaseAction;
    }
    /// <summary>
    /// The click sends ItemGroup, not Item, to analytics and to the callback; the network and
    /// empty-price gates apply only when Price is wired.
    /// </summary>
    public override void OnPurchaseButtonClicked()
    {
        if (OnPurchaseAction != null)
        {
            if (Price != null)
            {
                if (!networkCheck.HasInternetConnection())
                {
                    networkCheck.ShowNoConnectionPopup();
                    return;
                }

                // An empty price label stops the purchase, shows a two-second notice, and then
                // refreshes the shop tab.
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

    private void SetItemUpgradeLevel(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {
    }

    private void SetItemPrice(ItemGroupConfigData itemGroupConfigData, ItemConfigData itemConfigData)
    {

        // Set when RemoveAds is owned under either inventory key, so the tile shows ACTIVE even if
        // the inventory has no item with the group id.
        bool HasItems = false;

        if(ItemGroup.id == "RemoveAds")
        {
            if (InventoryStateModel.HasItem("NoAds") || InventoryStateModel.HasItem("RemoveAds"))
            {
                HasItems = true;
                // Called on every paint while either key is held, not only at purchase time.
                SettingsStateModel.SetNoAds(true);
            }
        }

        // Runs on every Initialize, OnRefresh and OnFocusRefresh for this tile once it is owned,
        // so progress is added each time.
        if (ItemGroup.id == "AllCostumesUnlock" && InventoryStateModel.HasItem(ItemGroup.id))
        {
            achievementManager.IncreaseProgress("New_Look", 1);
            achievementManager.IncreaseProgress("Lookin_Good", 3);
            achievementManager.IncreaseProgress("High_Class_Cheater", 7);
        }

        // Both branches hide the price icon; only the price text and the button state differ.
        if (InventoryStateModel.HasItem(ItemGroup.id) || HasItems)
        {
            Price.text = "ACTIVE";
            if (PriceIcon != null)
                PriceIcon.gameObject.SetActive(false);
            PurchaseButton.interactable = false;
        }
        else
        {
            // The price comes from the item's iapConfigId; the group's id plays no part in it.
            Price.text = billingService.GetLocalizedPriceString(itemConfigData.iapConfigId);
            if (PriceIcon != null)
                PriceIcon.gameObject.SetActive(false);
            PurchaseButton.interactable = true;
        }
    }

    private void SetBasicItemProperties(ItemConfigData itemConfigData)
    {
        // Hidden first so that an item without a doubleMark property shows no extra icon.
        AdditionalIcon.gameObject.SetActive(false);
        for (int i = 0; i < itemConfigData.properties.Count; i++)
        {
            var prop = itemConfigData.properties[i];
            if (prop.id == "title")
            {
                Debug.Log("id: " + itemConfigData.id + " title: title " + prop.value);
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
            {
                Debug.Log("id: " + itemConfigData.id + " image: image " + prop.value);
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
            if (prop.id == "doubleMark")
            {
                // bool.Parse accepts true or false in any letter case and throws FormatException
                // for anything else, such as "1" or an empty value.
                AdditionalIcon.gameObject.SetActive(bool.Parse(prop.value));
            }
        }

    }

    /// <summary>
    /// Does the same painting as the item overload, reading the group's properties instead.
    /// </summary>
    private void SetBasicItemProperties(ItemGroupConfigData itemGroupConfigData)
    {
        AdditionalIcon.gameObject.SetActive(false);
        for (int i = 0; i < itemGroupConfigData.properties.Count; i++)
        {
            var prop = itemGroupConfigData.properties[i];
            if (prop.id == "title")
            {
                Debug.Log("id: " + itemGroupConfigData.id + " title: title " + prop.value);
                Title.text = prop.value.Replace("<br>", "\n");
            }
            if (prop.id == "image")
            {
                Debug.Log("id: " + itemGroupConfigData.id + " image: image " + prop.value);
                MainIcon.sprite = SpriteStorage.Get(prop.value);
            }
            if (prop.id == "doubleMark")
            {
                AdditionalIcon.gameObject.SetActive(bool.Parse(prop.value));
            }
        }
    }

    public override void OnRefresh()
    {
        // The item is fetched again so that a changed item for the group is shown, and the price
        // is set after painting, matching Initialize.
        Item = ItemManager.GetItemConfigData(ItemGroup);
        SetBasicItemProperties(Item);
        SetItemPrice(ItemGroup, Item);
    }

    public override void OnFocusRefresh()
    {
        Item = ItemManager.GetItemConfigData(ItemGroup);
        SetBasicItemProperties(Item);
        SetItemPrice(ItemGroup, Item);
    }
}
