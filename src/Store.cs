/*
 * Wraps item purchases and rewards over the injected config, inventory and currency models. Buy
 * asks ItemServices to upgrade the item and then spends its listed costs. ClaimFree opens a social
 * page for known item ids, then grants the item's cost entries as currency plus one item if it is
 * not owned. GetRewardVideo grants an item's cost entries as currency, and BuyPack calls Buy for
 * each item in a group. Every currency change is followed by a currency-changed dispatch.
 */
using System;
using UnityEngine;
using TabTale;

public class Store
{
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    public bool Buy(ItemGroupConfigData groupData, string itemID)
    {
        ItemConfigData last = itemConfigModel.GetItem(itemID);

        // The upgrade is requested before any cost is paid; its result is what Buy returns once a
        // spend succeeds.
        bool retVal = itemServices.UpgradeToNextLevel(groupData, last);

        bool spendResult = false;

        // The soft balance is read once, before the loop, and is not refreshed between costs.
        int softValue = currencyStateModel.GetCurrency(Currency.SOFT).value;

        //Decrease Currency
        foreach (GameElementData gameElement in last.costs)
        {
            // The cost stays 0 for currencies other than SOFT, so the balance test passes for them
            // and DecreaseCurrency alone decides. With a balance of 50 and costs of SOFT 30 and
            // another currency 5, both are spent, since 50 >= 30 and 50 >= 0.
            int cost = 0;

            // Enum.Parse here is case-sensitive and throws ArgumentException if a cost key names
            // no Currency member.
            Currency element = (Currency)Enum.Parse(typeof(Currency), gameElement.key);

            if (element == Currency.SOFT)
            {
                cost = gameElement.value;
            }

            if (softValue >= cost)
            {
                spendResult = currencyStateModel.DecreaseCurrency(gameElement);
                currencyStateChanged.Dispatch();
            }
        }

        // spendResult reflects only the last spend attempted; if no spend was attempted it stays
        // false, and Buy returns false.
        if (!spendResult)
        {
            return false;
        }
        return retVal;
    }

    public bool BuyAsIAP(string groupID, string itemID)
    {
        return true;
    }

    public bool ClaimFree(string itemID)
    {

        ItemConfigData last = itemConfigModel.GetItem(itemID);

        // Opens a social page for the four follow and like ids; any other id goes straight to
        // granting.
        switch (last.id)
        {
            case "FollowFb":
                {
                    Application.OpenURL("https://www.facebook.com/examplestudio/");
                    break;
                }
            case "FollowInstagram":
                {
                    Application.OpenURL("https://www.instagram.com/examplestudio/");
                    break;
                }
            case "FollowTwitter":
                {
                    Application.OpenURL("https://twitter.com/examplestudio");
                    break;
                }
            case "LikeFb":
                {
                    Application.OpenURL("https://www.facebook.com/examplestudio/");
                    break;
                }
        }

        bool result = false;
        bool result1 = false;

        //Only allow increase if user doesn't "have" the item
        if (!inventoryStateModel.HasItem(itemID))
        {

            // For claims and rewards, the costs list is read as amounts to grant, not to take. An
            // owned item skips this block, so ClaimFree returns false after the page has still
            // been opened.
            foreach (GameElementData gameElement in last.costs)
            {
                result = currencyStateModel.IncreaseCurrency(gameElement);
                currencyStateChanged.Dispatch();
            }

            result1 = inventoryStateModel.IncreaseQuantity(itemID, 1);
            inventoryStateModel.SetItemInUse(itemID);
        }

        // Returns the inventory result only if the last currency grant succeeded; an item with no
        // costs returns false.
        if (!result)
        {
            return false;
        }
        return result1;

    }

    public bool GetRewardVideo(string itemID)
    {
        bool result = false;
        bool result1 = false;

        ItemConfigData last = itemConfigModel.GetItem(itemID);

        foreach (GameElementData gameElement in last.costs)
        {
            result = currencyStateModel.IncreaseCurrency(gameElement);
            currencyStateChanged.Dispatch();
        }

        // Only the last grant's result is returned; an item with no costs returns false.
        return result;
    }

    public void BuyPack(string groupID)
    {
        ItemGroupConfigData lastpack = itemGroupConfigModel.GetConfig(groupID);
        foreach (string itemID in lastpack.items)
        {
            // Each Buy result is discarded, so a failed item does not stop the rest of the pack.
            Buy(lastpack, itemID);
        }
    }
}
