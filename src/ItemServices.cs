using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared helpers over the item and item-group configs and the player's inventory: sorted item
/// lists, upgrade levels, what the shop and the costume screens can sell right now, property and
/// asset look-ups, the SummonTom tokens, and placing the scene's shared images on item holders.
/// </summary>
public class ItemServices
{
    /// <summary>The screen whose items AnyItemAvailableToBuy looks at.</summary>
    public enum CheckAvailabilityIn
    {
        SHOP,
        CHARACTER_SELECTION
    }

    public enum SortOrder
    {
        ASC,
        DESC
    }

    private const string SummonTomItemId = "SummonTom";

    /// <summary>
    /// Tokens given when SummonTom is unlocked; the unlock popup reports this reward to analytics
    /// as "UNLOCK_3_TOKENS_SUMMON_TOM".
    /// </summary>
    private const int TutorialTomTokens = 3;

    private const string UpgradeableProperty = "upgradeable";
    private const string FbConnectRestriction = "FbConnect";
    private const string SingleUseCategory = "Single Use";
    private const string TutorialShopCategory = "Tutorial Shop";

    /// <summary>The categories the shop lists (see ModalPopupShop.OnShopModalStarted).</summary>
    private static readonly string[] ShopCategories =
    {
        "Single Use", "Powerup", "RewardVideo", "Boost", "CorridorDoors", "Free", "Store"
    };

    /// <summary>The categories the costume screens list.</summary>
    private static readonly string[] CharacterSelectionCategories =
    {
        "TomCostumes", "TaffyCostumes"
    };

    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject] public InventoryStateModel inventoryStateModel { get; set; }
    [Inject] public CurrencyStateModel currencyStateModel { get; set; }
    [Inject] public ProgressStateModel progressStateModel { get; set; }
    [Inject] public CollectibleConfigModel collectibleConfigModel { get; set; }
    [Inject] public GameElementsCollector gameElementsCollector { get; set; }
    [Inject] public MapStateModel mapStateModel { get; set; }
    [Inject] public EnergySystemService energySystemService { get; set; }

    private MapImagesHolder _mapImagesHolder;
    private LevelImagesHolder _levelImagesHolder;

    /// <summary>
    /// The image holder of the map scene. A holder left behind by an earlier scene (destroyed) is
    /// looked up again in the current one; null when the scene has none.
    /// </summary>
    public MapImagesHolder mapImagesHolder
    {
        get
        {
            if (_mapImagesHolder == null)
            {
                _mapImagesHolder = UnityEngine.Object.FindObjectOfType<MapImagesHolder>();
            }
            return _mapImagesHolder;
        }
    }

    /// <summary>
    /// The image holder of the level scene, looked up like mapImagesHolder; null when the scene
    /// has none.
    /// </summary>
    public LevelImagesHolder levelImagesHolder
    {
        get
        {
            if (_levelImagesHolder == null)
            {
                _levelImagesHolder = UnityEngine.Object.FindObjectOfType<LevelImagesHolder>();
            }
            return _levelImagesHolder;
        }
    }

    /// <summary>
    /// Finds the image holders of the scene now loaded. Screens call it as they set up, so a
    /// holder of the previous scene is never used.
    /// </summary>
    public void Init()
    {
        _mapImagesHolder = UnityEngine.Object.FindObjectOfType<MapImagesHolder>();
        _levelImagesHolder = UnityEngine.Object.FindObjectOfType<LevelImagesHolder>();
    }

    #region Sorting

    /// <summary>
    /// A new list of the group's items ordered by their index (unknown item ids are left out).
    /// Callers may trim the list they get; the config is not touched.
    /// </summary>
    public List<ItemConfigData> GetSortedListItem(ItemGroupConfigData groupData, SortOrder sortOrder)
    {
        var items = new List<ItemConfigData>();
        if (groupData == null || groupData.items == null)
        {
            return items;
        }

        foreach (string itemId in groupData.items)
        {
            ItemConfigData item = itemConfigModel.GetItem(itemId);
            if (item != null)
            {
                items.Add(item);
            }
        }

        // OrderBy is stable, so items with the same index keep their order in the group.
        return sortOrder == SortOrder.ASC
            ? items.OrderBy(i => i.index).ToList()
            : items.OrderByDescending(i => i.index).ToList();
    }

    /// <summary>
    /// Sorts the passed list in place by group index; groups with the same index keep their order.
    /// </summary>
    public void SortGroupListItems(List<ItemGroupConfigData> groupConfigDataList, SortOrder sortOrder)
    {
        if (groupConfigDataList == null)
        {
            return;
        }

        List<ItemGroupConfigData> sorted = sortOrder == SortOrder.ASC
            ? groupConfigDataList.OrderBy(g => g.index).ToList()
            : groupConfigDataList.OrderByDescending(g => g.index).ToList();

        groupConfigDataList.Clear();
        groupConfigDataList.AddRange(sorted);
    }

    #endregion

    #region Upgrade levels

    /// <summary>
    /// A group is upgradeable when it has an "upgradeable" property (unless its value is "false");
    /// its items are then its levels, bought one after another.
    /// </summary>
    public bool isUpgradebale(ItemGroupConfigData groupData)
    {
        if (groupData == null || groupData.properties == null)
        {
            return false;
        }

        return groupData.properties.Any(p => p != null && p.id == UpgradeableProperty &&
                                             !string.Equals(p.value, "false", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The upgrade level of an upgradeable group: how many of its items the inventory holds
    /// (0 to the number of items). Other groups (single use items, costumes, packs) have no level
    /// and give 0, so owning a single use item never shows it as maxed out.
    /// </summary>
    public int GetLevelOfItem(ItemGroupConfigData groupData)
    {
        if (!isUpgradebale(groupData) || groupData.items == null)
        {
            return 0;
        }

        return groupData.items.Distinct().Count(id => inventoryStateModel.HasItem(id));
    }

    /// <summary>
    /// Gives the group's next level (its first item, by index, not owned yet), marks it in use and
    /// the group's other levels unused. last is the item the caller priced; a mismatch is logged
    /// and the next level is still given. A group that is not upgradeable gives last itself (a
    /// currency item as its currency amount). False when nothing was given (no data, or every
    /// level already owned).
    /// </summary>
    public bool UpgradeToNextLevel(ItemGroupConfigData groupData, ItemConfigData last)
    {
        if (groupData == null)
        {
            Debug.LogError("ItemServices.UpgradeToNextLevel: no group data");
            return false;
        }

        if (!isUpgradebale(groupData))
        {
            if (last == null)
            {
                Debug.LogError("ItemServices.UpgradeToNextLevel: no item to give for group " + groupData.id);
                return false;
            }

            gameElementsCollector.Collect(GameElementsCollector.ElementOf(last));
            return true;
        }

        ItemConfigData next = GetNextLevelItem(groupData);
        if (next == null)
        {
            Debug.Log("ItemServices.UpgradeToNextLevel: " + groupData.id + " is already at its max level");
            return false;
        }

        if (last != null && last.id != next.id)
        {
            Debug.LogWarning("ItemServices.UpgradeToNextLevel: " + last.id + " is not the next level of " + groupData.id + ", giving " + next.id);
        }

        if (!inventoryStateModel.IncreaseQuantity(next.id, 1))
        {
            return false;
        }

        foreach (string itemId in groupData.items)
        {
            if (itemId != next.id && inventoryStateModel.ItemInUse(itemId))
            {
                inventoryStateModel.SetItemUnUsed(itemId);
            }
        }
        inventoryStateModel.SetItemInUse(next.id);

        return true;
    }

    /// <summary>
    /// The item a shop row shows for the group: for an upgradeable group the level after the
    /// current one (the last level once all are owned); for any other group its first item.
    /// </summary>
    public ItemConfigData GetItemForPopulate(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> items = GetSortedListItem(groupData, SortOrder.ASC);
        if (items.Count == 0)
        {
            return null;
        }

        if (!isUpgradebale(groupData))
        {
            return items[0];
        }

        int level = GetLevelOfItem(groupData);
        return level < items.Count ? items[level] : items[items.Count - 1];
    }

    /// <summary>
    /// The item to show after a purchase or when the group is unlocked: for an upgradeable group
    /// its first level not owned yet (the last level once all are owned); for any other group its
    /// first item. Null for a missing or empty group.
    /// </summary>
    public ItemConfigData GetItemForRefreshOrUnlock(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> items = GetSortedListItem(groupData, SortOrder.ASC);
        if (items.Count == 0)
        {
            return null;
        }

        if (!isUpgradebale(groupData))
        {
            return items[0];
        }

        ItemConfigData next = items.FirstOrDefault(i => !inventoryStateModel.HasItem(i.id));
        return next ?? items[items.Count - 1];
    }

    /// <summary>
    /// The level of the power group that is in use: the owned level marked in use, else the
    /// highest owned level; null when no level is owned.
    /// </summary>
    public ItemConfigData GetInUsePower(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> owned = GetSortedListItem(groupData, SortOrder.DESC)
            .Where(i => inventoryStateModel.HasItem(i.id))
            .ToList();

        ItemConfigData inUse = owned.FirstOrDefault(i => inventoryStateModel.ItemInUse(i.id));
        return inUse ?? owned.FirstOrDefault();
    }

    /// <summary>The group's first level (by index) not owned yet; null when all are owned.</summary>
    private ItemConfigData GetNextLevelItem(ItemGroupConfigData groupData)
    {
        return GetSortedListItem(groupData, SortOrder.ASC).FirstOrDefault(i => !inventoryStateModel.HasItem(i.id));
    }

    #endregion

    #region Availability

    /// <summary>
    /// Whether the player can buy something on that screen right now with that currency: an item
    /// priced in it, not owned yet (single use items may be bought again), whose restrictions are
    /// met and whose price the wallet covers. For the shop, an upgrade or single use group still
    /// locked on the map does not count, nor an upgrade at its max level, nor the hearts refill
    /// while the hearts are full. Tutorial rows and free rewards never count.
    /// </summary>
    public bool AnyItemAvailableToBuy(CheckAvailabilityIn area, Currency currency)
    {
        string[] categories = area == CheckAvailabilityIn.SHOP ? ShopCategories : CharacterSelectionCategories;

        foreach (ItemGroupConfigData groupData in itemGroupConfigModel.GetAllGroups())
        {
            if (groupData == null || !categories.Contains(groupData.category))
            {
                continue;
            }

            if (area == CheckAvailabilityIn.SHOP && IsLockedInShop(groupData))
            {
                continue;
            }

            bool consumable = IsSingleUse(groupData);
            foreach (ItemConfigData item in GetItemsOnSale(groupData))
            {
                if (CanBuyNow(item, currency, consumable))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// What the group sells: a pack its PackCost item (its first item if it has none); an
    /// upgradeable group its next level (nothing at max level); any other group each of its items.
    /// </summary>
    private List<ItemConfigData> GetItemsOnSale(ItemGroupConfigData groupData)
    {
        List<ItemConfigData> items = GetSortedListItem(groupData, SortOrder.ASC);
        if (items.Count == 0)
        {
            return items;
        }

        if (groupData.type == ItemGroupType.Pack || groupData.type == ItemGroupType.PackWithCount)
        {
            ItemConfigData packCost = items.FirstOrDefault(i => i.itemType == ItemType.PackCost) ?? items[0];
            return new List<ItemConfigData> { packCost };
        }

        if (isUpgradebale(groupData))
        {
            ItemConfigData next = GetNextLevelItem(groupData);
            return next != null ? new List<ItemConfigData> { next } : new List<ItemConfigData>();
        }

        return items;
    }

    /// <summary>
    /// As the shop shows it: an upgrade or single use group not unlocked on the map and with no
    /// level owned cannot be bought yet.
    /// </summary>
    private bool IsLockedInShop(ItemGroupConfigData groupData)
    {
        if (groupData.category == TutorialShopCategory)
        {
            return true;
        }

        if (!isUpgradebale(groupData) && !IsSingleUse(groupData))
        {
            return false;
        }

        return !mapStateModel.ItemIsUnlocked(groupData.id) && GetLevelOfItem(groupData) == 0;
    }

    private static bool IsSingleUse(ItemGroupConfigData groupData)
    {
        return string.Equals(groupData.category, SingleUseCategory, StringComparison.OrdinalIgnoreCase);
    }

    private bool CanBuyNow(ItemConfigData item, Currency currency, bool consumable)
    {
        if (item == null || item.itemType == ItemType.Reward)
        {
            return false;
        }

        if (!consumable && inventoryStateModel.HasItem(item.id))
        {
            return false;
        }

        if (item.id == "MaxOutHearts" && energySystemService.IsEnergyFull)
        {
            return false;
        }

        List<GameElementData> costs = (item.costs ?? new List<GameElementData>())
            .Where(c => c != null && (c.type == GameElementType.Currency || c.type == GameElementType.Virtual))
            .ToList();

        if (!costs.Any(c => c.key == currency.ToString()))
        {
            return false;
        }

        return RestrictionsMet(item) && currencyStateModel.CanAfford(costs);
    }

    /// <summary>
    /// The same test as RestrictionVerifier.VerifyRestrictions (each restriction's item, currency
    /// or progress amount reaches its value), without reporting the unmet ones: this is only a
    /// question, asked often.
    /// </summary>
    private bool RestrictionsMet(ItemConfigData item)
    {
        if (item.restrictions == null)
        {
            return true;
        }

        foreach (GameElementData restriction in item.restrictions)
        {
            if (restriction == null)
            {
                continue;
            }

            int have;
            switch (restriction.type)
            {
                case GameElementType.Item:
                    have = inventoryStateModel.GetQuantity(restriction.key);
                    break;
                case GameElementType.Currency:
                case GameElementType.Virtual:
                    have = currencyStateModel.GetCurrencyAmount(restriction.key);
                    break;
                default:
                    have = progressStateModel.GetProgress(restriction.key).value;
                    break;
            }

            if (have < restriction.value)
            {
                return false;
            }
        }

        return true;
    }

    #endregion

    #region Properties and assets

    /// <summary>The value of the item's first property with that id; empty when it has none.</summary>
    public string GetPropertyFromItemDataById(ItemConfigData itemData, string propertyId)
    {
        if (itemData == null || itemData.properties == null)
        {
            return string.Empty;
        }

        GenericPropertyData property = itemData.properties.FirstOrDefault(p => p != null && p.id == propertyId);
        return property != null && property.value != null ? property.value : string.Empty;
    }

    /// <summary>The value of the group's first property with that id; empty when it has none.</summary>
    public string GetPropertyFromItemGroupDataById(ItemGroupConfigData groupData, string propertyId)
    {
        if (groupData == null || groupData.properties == null)
        {
            return string.Empty;
        }

        GenericPropertyData property = groupData.properties.FirstOrDefault(p => p != null && p.id == propertyId);
        return property != null && property.value != null ? property.value : string.Empty;
    }

    /// <summary>The value of the group's first asset with that id; empty when it has none.</summary>
    public string GetAssetFromItemGroupDataById(ItemGroupConfigData groupData, string assetId)
    {
        if (groupData == null || groupData.assets == null)
        {
            return string.Empty;
        }

        AssetData asset = groupData.assets.FirstOrDefault(a => a != null && a.id == assetId);
        return asset != null && asset.value != null ? asset.value : string.Empty;
    }

    /// <summary>
    /// The "rewardImage" asset of the collectible with that key: the base name of its token image,
    /// to which a costume adds its "tokenCollectibleSuffix". Empty when there is none.
    /// </summary>
    public string GetCollectibleRewardImage(string collectibleKey)
    {
        if (string.IsNullOrEmpty(collectibleKey))
        {
            return string.Empty;
        }

        AssetData asset = collectibleConfigModel.GetAssets(collectibleKey).FirstOrDefault(a => a != null && a.id == "rewardImage");
        return asset != null && asset.value != null ? asset.value : string.Empty;
    }

    /// <summary>
    /// The page a free item (follow, like...) opens when claimed: its "url" property, else its
    /// "url" asset; empty when it opens none.
    /// </summary>
    public string GetUrlForFreeItem(ItemConfigData itemData)
    {
        if (itemData == null)
        {
            return string.Empty;
        }

        string url = GetPropertyFromItemDataById(itemData, "url");
        if (url != string.Empty)
        {
            return url;
        }

        AssetData asset = itemData.assets != null ? itemData.assets.FirstOrDefault(a => a != null && a.id == "url") : null;
        return asset != null && asset.value != null ? asset.value : string.Empty;
    }

    #endregion

    #region Facebook restriction

    /// <summary>Every item one of whose restrictions asks for the Facebook connection.</summary>
    public List<ItemConfigData> GetAllItemsWithFbConnectedRestriction()
    {
        return itemConfigModel.GetAllItems().Where(HasFbConnectedRestriction).ToList();
    }

    /// <summary>
    /// Whether a restriction of the item asks for the Facebook connection (the "FbConnect" item,
    /// compared without case so "FBConnect" counts too).
    /// </summary>
    public bool HasFbConnectedRestriction(ItemConfigData itemData)
    {
        if (itemData == null || itemData.restrictions == null)
        {
            return false;
        }

        return itemData.restrictions.Any(r => r != null &&
                                              string.Equals(r.key, FbConnectRestriction, StringComparison.OrdinalIgnoreCase));
    }

    #endregion

    #region Inventory

    /// <summary>How many of the item the inventory holds (0 when none).</summary>
    public int GetQuantityForItem(string itemId)
    {
        return inventoryStateModel.GetQuantity(itemId);
    }

    /// <summary>Uses one SummonTom token; false (nothing changes) when there is none.</summary>
    public bool SpendSummonTom()
    {
        bool spent = inventoryStateModel.DecreaseQuantity(SummonTomItemId, 1);
        if (!spent)
        {
            Debug.LogWarning("ItemServices.SpendSummonTom: no SummonTom token to spend");
        }
        return spent;
    }

    /// <summary>Adds that many SummonTom tokens.</summary>
    public bool AddSummonTom(int amount)
    {
        return inventoryStateModel.IncreaseQuantity(SummonTomItemId, amount);
    }

    /// <summary>Gives the SummonTom tokens that come with unlocking it.</summary>
    public bool AddTomTokensForTutorial()
    {
        return AddSummonTom(TutorialTomTokens);
    }

    #endregion

    #region Images

    /// <summary>
    /// Moves the scene's shared image with that name (an Image under the map or level image
    /// holder, found by object name, else by sprite name) onto the holder, as its child at the
    /// holder's origin, and shows it. The image stays there until it is moved to another holder or
    /// handed back with ReturnImageFromHolderToReturnPoint; images already on the holder are left
    /// in place.
    /// </summary>
    public void SetImageOnItemHolder(GameObject holder, string imageId)
    {
        if (holder == null)
        {
            Debug.LogError("ItemServices.SetImageOnItemHolder: no holder for image " + imageId);
            return;
        }

        if (string.IsNullOrEmpty(imageId))
        {
            Debug.LogWarning("ItemServices.SetImageOnItemHolder: no image name for holder " + holder.name);
            return;
        }

        Image image = FindSharedImage(imageId);
        if (image == null)
        {
            Debug.LogWarning("ItemServices.SetImageOnItemHolder: image " + imageId + " not found in the scene's image holder");
            return;
        }

        Transform imageTransform = image.transform;
        imageTransform.SetParent(holder.transform, false);
        imageTransform.localPosition = Vector3.zero;
        imageTransform.localRotation = Quaternion.identity;
        imageTransform.localScale = Vector3.one;
        image.gameObject.SetActive(true);
    }

    private Image FindSharedImage(string imageId)
    {
        MapImagesHolder mapHolder = mapImagesHolder;
        if (mapHolder != null)
        {
            Image image = FindImage(mapHolder.shopImages, mapHolder.gameObject, imageId);
            if (image != null)
            {
                return image;
            }
        }

        LevelImagesHolder levelHolder = levelImagesHolder;
        if (levelHolder != null)
        {
            return FindImage(levelHolder.levelImages, levelHolder.gameObject, imageId);
        }

        return null;
    }

    /// <summary>
    /// Looks through the holder's list of images (filled in its Start; its children are searched
    /// when the list is still empty), by object name first, then by sprite name. Destroyed images
    /// are skipped.
    /// </summary>
    private static Image FindImage(List<Image> images, GameObject holderObject, string imageId)
    {
        IEnumerable<Image> candidates = images != null && images.Count > 0
            ? (IEnumerable<Image>)images
            : holderObject.GetComponentsInChildren<Image>(true);

        List<Image> alive = candidates.Where(i => i != null).ToList();

        Image byName = alive.FirstOrDefault(i => i.gameObject.name == imageId);
        if (byName != null)
        {
            return byName;
        }

        return alive.FirstOrDefault(i => i.sprite != null && i.sprite.name == imageId);
    }

    #endregion
}
