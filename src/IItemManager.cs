/*
 * Declares the item manager's contract: Initialize returns a promise that callers wait on, and the
 * other members are look-ups and tests on ItemGroupConfigData and ItemConfigData.
 */
using System.Collections.Generic;
using RSG;
using TabTale;

/// <summary>
/// Reads the shop's item groups and items: tabs, costumes, packs and upgrade levels.
/// </summary>
public interface IItemManager
{
    IPromise Initialize();
    List<ItemConfigData> GetItemsFromGroup(ItemGroupConfigData groupData);
    ItemConfigData GetItemConfigData(ItemGroupConfigData groupData);
    List<ItemGroupConfigData> GetItemGroupConfigCostumes();
    List<ItemGroupConfigData> GetItemGroupConfigForTab(string tabId);
    int GetItemUpgradeLevel(ItemGroupConfigData groupData);
    bool IsItemUpgradebale(ItemGroupConfigData groupData);
    bool IsGroupAPack(ItemGroupConfigData itemGroup);
    ItemConfigData GetPackCostItemForPack(ItemGroupConfigData itemGroup);
    bool IsGroupAFullPack(ItemGroupConfigData itemGroup);
    bool IsPackWithThumbnails(ItemGroupConfigData itemGroup);
    bool IsPackBought(ItemGroupConfigData itemGroup);
    /// <summary>
    /// Takes a single item, unlike the group-based tests above it.
    /// </summary>
    bool HasFbConnectedRestriction(ItemConfigData itemData);
}
