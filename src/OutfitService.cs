/*
 * Works out which outfit the hero wears from the inventory items in use, then applies its prefab
 * and effects. GetActiveOutfit must run first because it sets the shared activeOutfit field.
 * WearOutfit and every GetModed method read that field. Until an outfit is found, those calls do
 * nothing or return defaults. Each GetModed method sums or applies the outfit's effects of one
 * kind.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

public class OutfitService
{
    [Inject]
    public OutfitConfigModel outfitConfigModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public GameStorage GameStorage { get; set; }

    /// <summary>
    /// Result of the last GetActiveOutfit call; null until an outfit is found.
    /// </summary>
    OutfitConfigData activeOutfit;

    public OutfitConfigData GetActiveOutfit()
    {
        // Cleared first so that a failed lookup keeps no outfit from an earlier call.
        activeOutfit = null;
        string outfitItemId = null;

        List<ItemData> itemsInuse = inventoryStateModel.GetItemsInUse();

        // If several in-use items carry the isOutfit property, the last one in the list wins.
        foreach (ItemData itemData in itemsInuse)
        {
            if (itemConfigModel.GetProperties(itemData.itemConfigId).FirstOrDefault(x => x.id == "isOutfit") != null)
            {
                outfitItemId = itemData.itemConfigId;
            }
        }

        if(outfitItemId == null)
        {
            return null;
        }

        // Items and outfits are linked by itemConfigId. An in-use outfit item with no matching
        // outfit config is logged as an error, and null is returned.
        List<OutfitConfigData> outfits = outfitConfigModel.GetAllOutfitConfigs();
        activeOutfit = outfits.FirstOrDefault(x => x.itemConfigId == outfitItemId);

        if(activeOutfit == null)
        {
            Debug.LogError("THERE SOULD BE AN OUTFIT BECAUSE ITEM-OUTFIT IS FOUND inUse IN THE INVENTORY "
                + "[[ ItemConfigId : " + outfitItemId + "]]");
        }
        else
            Debug.Log("<color=aqua>" + activeOutfit.id + " on Hero</color>");

        return activeOutfit;
    }

    /// <summary>
    /// Instantiates the outfit's "outfit" asset, places it under visual/Outfit on the hero and
    /// gives its OutfitElements references to the hero.
    /// </summary>
    public void WearOutfit(Hero hero)
    {
        if (activeOutfit == null)
        {
            return;
        }

        AssetData outfitAsset = itemConfigModel.GetAsset(activeOutfit.itemConfigId, "outfit");
        if (outfitAsset != null)
        {
            GameObject outfitInstance = (GameObject)GameObject.Instantiate(GameStorage.Get(outfitAsset.value));
            if(outfitInstance != null)
            {
                Game.game.chosenOutfit = activeOutfit.itemConfigId;
                // Requires the hero to have a child named visual holding a child named Outfit.
                Transform visual = hero.gameObject.transform.Find("visual");

                outfitInstance.transform.parent = visual.Find("Outfit");
                outfitInstance.transform.localPosition = Vector3.zero;
                // Turns the outfit 180 degrees about Y, relative to its current rotation.
                outfitInstance.transform.Rotate(0, 180, 0);

                OutfitElements outfitElements = outfitInstance.GetComponent<OutfitElements>();
                if (outfitElements != null)
                {
                    hero.outfitAnimator = outfitElements.DefaultAnimator;
                    hero.hoverBoardOutfitAnimator = outfitElements.HoverBoardAnimator;
                    hero.outfitWinHeroHolder = outfitElements.winHeroHolder;
                    // Adds to the hero's music-note groups rather than replacing them.
                    hero.allMusicNotesGroup.Add(outfitElements.musicNotesGroup);
                }
                else Debug.LogError("outfitElements is null");
            }
            else
            {
                Debug.LogError("There is no asset for outfit => " + activeOutfit.id + " in Prefabs");
            }
        }
        else
        {
            Debug.LogWarning("There is no asset for outfit => " + activeOutfit.id);
        }
        
    }

    /// <summary>
    /// Sums the values of all effects whose power matches, truncating each to int before adding.
    /// For example, values 2.5 and 3 give 5.
    /// </summary>
    public int GetModedPowerDuration(PowerupConfigData.Type powerType)
    {
        int duration = 0;

        if (activeOutfit == null)
        {
            return duration;
        }

        foreach (OutfitEffect effect in activeOutfit.effects)
        {
            if (effect.power == powerType)
            {
                duration += (int)effect.value;
            }
        }


        return duration;
    }

    /// <summary>
    /// Same summing for GAME_TIME effects; returns 0 with no outfit or no such effect.
    /// </summary>
    public int GetModedGameTime()
    {
        int time = 0;

        if (activeOutfit == null)
        {
            return time;
        }

        foreach (OutfitEffect effect in activeOutfit.effects)
        {
            if (effect.type == OutfitEffect.Effect.GAME_TIME)
            {
                time += (int)effect.value;
            }
        }


        return time;
    }

    /// <summary>
    /// Each GOLD_MODIFIER is a percentage of the running total, so several compound. For example,
    /// 100 with two 10% effects gives 110, then 121.
    /// </summary>
    public int GetModedTotalSoftCurrency(int total)
    {
        int gold = total;

        if (activeOutfit == null)
        {
            return gold;
        }

        foreach (OutfitEffect effect in activeOutfit.effects)
        {
            if(effect.type == OutfitEffect.Effect.GOLD_MODIFIER)
            {
                // The added part is truncated, so 15 with a 10% effect gives 15 + 1 = 16.
                gold += (int)((effect.value / 100f) * gold);
                DevDebug.LogDralara("Total soft currency increased for " + effect.value + "% because outfit has GOLD_MODIFIER old total value: " + total + " new total value: " + gold);
            }
        }

        return gold;
    }

    /// <summary>
    /// Sums HUNGER_TIME effect values, each truncated to int.
    /// </summary>
    public int GetModedHugerTime()
    {
        int time = 0;

        if (activeOutfit == null)
        {
            return time;
        }

        foreach (OutfitEffect effect in activeOutfit.effects)
        {
            if (effect.type == OutfitEffect.Effect.HUNGER_TIME)
            {
                time += (int)effect.value;
            }
        }


        return time;
    }

    /// <summary>
    /// Returns false whether or not an outfit is active.
    /// </summary>
    public bool GetModedRevive()
    {
        bool revive = false;

        if (activeOutfit == null)
        {
            return revive;
        }

        return revive;
    }

    /// <summary>
    /// Returns false in every case.
    /// </summary>
    public bool GetModedDoubleGold()
    {
        bool gold = false;

        if (activeOutfit == null)
        {
            return gold;
        }

        return gold;
    }
}
