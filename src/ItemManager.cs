/*
 * Keeps a cached list of item groups, loaded and sorted by index in Initialize, and filters it by
 * the category lists from ItemManagerConfig to serve shop tabs. Item lookups turn a group's item
 * ids into configs through itemConfigModel and sort them by index. They use inventoryStateModel
 * ownership to work out a group's upgrade level and which item it currently shows. Initialize must
 * run before the category queries, because the category lists stay null until then. Pack helpers
 * look at the group's last item type and at named group properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using TabTale;
using UnityEngine;
using Random = UnityEngine.Random;

public class ItemManager : IItemManager
{
    /// <summary>
    /// Holds every group sorted ascending by index once Initialize has run. The four category
    /// queries filter this list and never read the model directly.
    /// </summary>
    private List<ItemGroupConfigData> _itemGroupConfigData = new List<ItemGroupConfigData>();
    private List<ItemGroupConfigData> _itemGroupPowerupsData = new List<ItemGroupConfigData>();
    private List<ItemConfigData> _itemPowerupsData = new List<ItemConfigData>();
    /// <summary>
    /// Category name lists assigned in Initialize. Until then a category query dereferences null
    /// and throws NullReferenceException.
    /// </summary>
    private List<string> _upgrades;
    private List<string> _special;
    private List<string> _coins;
    private List<string> _costumes;

    public enum SortOrder
    {
        ASCENDING,
        DESCENDING
    }
    
    [Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

    
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    
    [Inject]
    public ItemManagerConfig ItemManagerConfig { get; set; }

    /// <summary>
    /// All work is synchronous, so the returned promise is already resolved when callers chain on
    /// it.
    /// </summary>
    public IPromise Initialize()
    {
        IPromise promise = new Promise();
        _itemGroupConfigData = itemGroupConfigModel.GetAllGroups();
        _itemGroupConfigData = SortItemGroupList(_itemGroupConfigData, ItemManager.SortOrder.ASCENDING);
        _upgrades = ItemManagerConfig.Upgrades;
        _special = new List<string>{"Boost"};
        _special = ItemManagerConfig.Specials;
        _coins = ItemManagerConfig.Coins;
        _costumes = ItemManagerConfig.Costumes;
        
        promise.Resolve();
        return promise;
    }
    
    /// <summary>
    /// Sorts in place and returns the same list instance. sortFactor flips the comparison: indices
    /// 3,1,2 become 1,2,3 ascending and 3,2,1 descending. List.Sort is unstable, so groups with
    /// equal index may swap.
    /// </summary>
    public List<ItemGroupConfigData> SortItemGroupList(List<ItemGroupConfigData> groupConfigDataList, SortOrder sortOrder = SortOrder.ASCENDING)
    {
        int sortFactor = (sortOrder == SortOrder.ASCENDING) ? 1 : -1;

        groupConfigDataList.Sort(delegate(ItemGroupConfigData x, ItemGroupConfigData y)
        {
            if (x.index > y.index)
                return sortFactor;
            else if (x.index < y.index)
                return -sortFactor;

            return 0;
        });

        return groupConfigDataList;
    }
    
    /// <summary>
    /// Keeps the group's own id order and adds whatever GetItem returns for each id, unfiltered.
    /// The result has one entry per id, duplicates included.
    /// </summary>
    public List<ItemConfigData> GetItemsFromGroup(ItemGroupConfigData groupData)
    {
        var result = new List<ItemConfigData>();
        
        for (var i = 0; i < groupData.items.Count; i++)
        {
            var itemId = groupData.items[i];
            var item = itemConfigModel.GetItem(itemId);
            result.Add(item);
        }
        
        return result;
    }
    
    /// <summary>
    /// Builds the same list as GetItemsFromGroup, then orders it by item index instead of by id
    /// order.
    /// </summary>
    public List<ItemConfigData> GetSortedItemConfigsFromGroup(ItemGroupConfigData groupData, SortOrder sortOrder = SortOrder.ASCENDING)
    {
        var result = new List<ItemConfigData>();
        
        for (var i = 0; i < groupData.items.Count; i++)
        {
            var itemId = groupData.items[i];
            var item = itemConfigModel.GetItem(itemId);
            result.Add(item);
        }
        
        int sortFactor = (sortOrder == SortOrder.ASCENDING) ? 1 : -1;

        result.Sort(delegate(ItemConfigData x, ItemConfigData y)
        {
            if (x.index > y.index)
                return sortFactor;
            else if (x.index < y.index)
                return -sortFactor;

            return 0;
        });
        
        return result;
    }
    
    /// <summary>
    /// A non-upgradeable group yields its lowest-index item. An upgradeable group uses the owned
    /// count as an index. With 5 items and 2 owned it picks itemsInGroup[2], the third item. With
    /// all 5 owned it clamps to itemsInGroup[4]. An empty group throws on the index.
    /// </summary>
    public ItemConfigData GetItemConfigData(ItemGroupConfigData groupData)
    {
        var itemsInGroup = GetSortedItemConfigsFromGroup(groupData, ItemManager.SortOrder.ASCENDING);
        bool isUpgradabable = IsItemUpgradebale(groupData);
        ItemConfigData result = null;

        if (!isUpgradabable)
        {
            result = itemsInGroup[0];
        }
        else
        {
            int upgradeLevel = GetItemUpgradeLevel(groupData);
            ItemConfigData selectedItem;

            if (upgradeLevel < groupData.items.Count)
            {
                selectedItem = itemsInGroup[upgradeLevel];
            }
            else
            {
                selectedItem = itemsInGroup[upgradeLevel-1];
            }
            
            result = selectedItem;
        }

        // Fallback when the list slot held null: take the first unowned item, or the last one.
        if (isUpgradabable && result == null)
            result = GetItemConfigNextLevelPowerup(groupData);

        return result;
    }
    
    public List<ItemGroupConfigData> GetItemGroupConfigPowerups()
    {
        return _itemGroupConfigData.Where(g => _upgrades.Contains(g.category)).ToList();
    }
    
    public List<ItemGroupConfigData> GetItemGroupConfigsSpecial()
    {
        return _itemGroupConfigData.Where(g => _special.Contains(g.category)).ToList();
    }
    
    public List<ItemGroupConfigData> GetItemGroupConfigCoins()
    {
        return _itemGroupConfigData.Where(g => _coins.Contains(g.category)).ToList();
    }
    
    public List<ItemGroupConfigData> GetItemGroupConfigCostumes()
    {
        return _itemGroupConfigData.Where(g => _costumes.Contains(g.category)).ToList();
    }
    
    /// <summary>
    /// Any tabId other than the three names, costumes included, returns an empty list.
    /// </summary>
    public List<ItemGroupConfigData> GetItemGroupConfigForTab(string tabId)
    {
        var result = new List<ItemGroupConfigData>();
        switch (tabId)
        {
            case "Upgrades":
                result = GetItemGroupConfigPowerups();
                break;
            case "Special":
                result = GetItemGroupConfigsSpecial();
                break;
            case "Coins":
                result = GetItemGroupConfigCoins();
                break;
        }
        
        return result;
    }

    /// <summary>
    /// For an upgradeable group, returns the lowest-index item not in the inventory, or the
    /// highest-index item once all are owned. For a non-upgradeable group the loop runs to the end,
    /// so it returns the highest-index item. An empty upgradeable group throws
    /// ArgumentOutOfRangeException at Count - 1.
    /// </summary>
    public ItemConfigData GetItemConfigNextLevelPowerup(ItemGroupConfigData groupData)
    {
        var itemsInGroup = GetSortedItemConfigsFromGroup(groupData, ItemManager.SortOrder.ASCENDING);
        bool isGroupUpgrablee = IsItemUpgradebale(groupData);
        ItemConfigData result = null;

        for (int i = 0; i < itemsInGroup.Count; i++)
        {
            ItemConfigData item = itemsInGroup[i];
            if (isGroupUpgrablee)
            {
                if (!inventoryStateModel.HasItem(item.id))
                {
                    result = item;
                    break;
                }    
            }
            else
            {
                result = item;
            }
        }

        if (isGroupUpgrablee && result == null)
	        result = itemsInGroup[itemsInGroup.Count - 1];


        return result;
    }

    /// <summary>
    /// Counts owned ids regardless of position. Owning only the third item still gives level 1, and
    /// a duplicated owned id counts once per occurrence. Non-upgradeable groups always report 0.
    /// </summary>
    public int GetItemUpgradeLevel(ItemGroupConfigData groupData)
    {
        var result = 0;
        if (IsItemUpgradebale(groupData))
        {
            for (int i = 0; i < groupData.items.Count; i++)
            {
                string itemId = groupData.items[i];
                if (inventoryStateModel.HasItem(itemId))
                {
                    result++;
                }
            }
        }

        return result;
    }
    
    /// <summary>
    /// The presence of a property with id "upgradeable" is enough; its value is never read.
    /// </summary>
    public bool IsItemUpgradebale(ItemGroupConfigData groupData)
    {
        return groupData.properties.Any(property => property.id == "upgradeable");
    }
    
    /// <summary>
    /// Uses the last id in the group's own list, not the index-sorted order. Last() throws
    /// InvalidOperationException on an empty item list.
    /// </summary>
    public bool IsGroupAPack (ItemGroupConfigData itemGroup)
    {
        ItemConfigData lastItem = itemConfigModel.GetItem(itemGroup.items.Last());
        return (lastItem.itemType == ItemType.PackCost);
    }

    public ItemConfigData GetPackCostItemForPack(ItemGroupConfigData itemGroup)
    {
        return itemConfigModel.GetItem(itemGroup.items.Last());
    }

    /// <summary>
    /// The flag is read only for packs. If the property appears more than once the last one wins.
    /// bool.Parse throws FormatException on anything but true or false, case-insensitive.
    /// </summary>
    public bool IsGroupAFullPack (ItemGroupConfigData itemGroup)
    {
        bool isFullPack = false;

        if (IsGroupAPack(itemGroup))
        {
            for (int i = 0; i < itemGroup.properties.Count; i++)
            {
                if (itemGroup.properties[i].id == PropertyID.IS_FULL_PACK)
                {
                    isFullPack = bool.Parse(itemGroup.properties[i].value); 
                }
            } 
        }

        return isFullPack;
    }

    /// <summary>
    /// Unlike IsGroupAFullPack, this does not require the group to be a pack.
    /// </summary>
    public bool IsPackWithThumbnails(ItemGroupConfigData itemGroup)
    {
        bool useThumbnailsAsSelector = false;

        for (int i = 0; i < itemGroup.properties.Count; i++)
        {
            if (itemGroup.properties[i].id == PropertyID.USE_THUMBNAILS)
            {
                useThumbnailsAsSelector = bool.Parse(itemGroup.properties[i].value); 
            }
        }
        
        return useThumbnailsAsSelector;
    }

    /// <summary>
    /// Soft-currency items are skipped. The result is true only if at least one other item exists
    /// and every such item is owned. A group holding only soft currency returns false.
    /// </summary>
    public bool IsPackBought(ItemGroupConfigData itemGroup)
    {
	    var flag = false;
	    var items = GetItemsFromGroup(itemGroup);
	    for (var i = 0; i < items.Count; i++)
	    {
		    Debug.Log("Method IsPackBought: [item.id " + items[i].id + "]");
		    if (!IsItemOfCurrencyType(items[i]))
		    {
			    if (inventoryStateModel.HasItem(items[i].id))
			    {
				    Debug.Log("Is of currency type and it's in inventory: " + items[i].id);
				    flag = true;
			    }
			    else
			    {
				    Debug.Log("Is of currency type and it's not in inventory: " + items[i].id);
				    flag = false;
				    break;
			    }
		    }
	    }

	    return flag;
    }
    
    /// <summary>
    /// Enum.Parse throws ArgumentException when itemTypeKey is not a Currency name. Only SOFT
    /// counts, so other currencies return false.
    /// </summary>
    public bool IsItemOfCurrencyType(ItemConfigData itemConfigData)
    {
	    var itemType = itemConfigData.itemType;
	    if (itemType == ItemType.Currency)
	    {
		    var currency = (Currency) Enum.Parse(typeof(Currency), itemConfigData.itemTypeKey);
		    if (currency == Currency.SOFT)
		    {
			    return true;
		    }
	    }

	    return false;
    }
    
    /// <summary>
    /// Case-sensitive exact match on the restriction keys; stops at the first hit.
    /// </summary>
    public bool HasRestriction(ItemConfigData item, string restriction)
    {
        bool result = false;

        foreach(GameElementData gameElementData in itemConfigModel.GetRestrictions(item.id))
        {
            if(gameElementData.key == restriction)
            {
                result = true;
                break;
            }
        }

        return result;
    }
    
    /// <summary>
    /// Same scan as HasRestriction, fixed to the exact, case-sensitive key "FbConnect".
    /// </summary>
    public bool HasFbConnectedRestriction(ItemConfigData itemData)
    {
        bool result = false;

        foreach (GameElementData gameElementData in itemConfigModel.GetRestrictions(itemData.id))
        {
            if (gameElementData.key == "FbConnect")
            {
                result = true;
                break;
            }
        }

        return result;
    }
}
