/*
 * Gathers account and progress services for the game, built on injected models. It checks the
 * social login, grants the social-connect rewards once, and fills reward text and images on prompt
 * and shop screens from the same reward config. It also syncs owned corridor doors into the map
 * state and finds the level from which the distraction token is allowed. It grants the
 * all-costumes and all-worlds offer items when the player owns every other entry of the matching
 * item group.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine;
using UnityEngine.Events;

using System;
using System.Linq;

using TabTale;
using TabTale.Publishing;

public class GeneralServices
{
	[Inject]
	public ISocialNetworkService facebookService { get; set; }

	[Inject]
	public SocialStateModel socialStateModel { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }


	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }
	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }
	[Inject]
	public RewardItemConfigModel rewardItemConfigModel { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }
	
	[Inject]
	public ItemServices itemServices { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

	[Inject]
	public MapConfigModel mapConfigModel { get; set; }

	[Inject]
	public LevelConfigModel levelConfigModel { get; set; }
	
	
	/// <summary>
	/// True only when logged in and the stored facebookId equals the service's current user id, so
	/// a different account on the device counts as not verified.
	/// </summary>
	public bool FacebookIsLoggedInAndVerified()
	{
		return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
	}

	public bool FacebookIsLogged()
	{
		return facebookService.IsLoggedIn;
	}

	public void GiveTheFbRewardsToPlayer()
	{
		// Owning the FbConnect item marks the rewards as given, so they are granted only once. The
		// item is added before the rewards are paid out.
		if (!inventoryStateModel.HasItem("FbConnect"))
		{
			inventoryStateModel.IncreaseQuantity("FbConnect", 1);
			inventoryStateModel.SetItemInUse("FbConnect");
			// assign rewards
			ItemConfigData itemFbConnect = itemConfigModel.GetItem("FbConnect");
			RewardItemConfigData rewards = rewardItemConfigModel.GetItemById(itemFbConnect.itemTypeKey);
			foreach (GameElementData e in rewards.rewards)
			{
				if (e.type == GameElementType.Currency)
				{
					// Enum.Parse throws on a key that names no Currency. Only SOFT rewards are
					// credited, and other currencies are skipped.
					Currency c = (Currency)Enum.Parse(typeof(Currency), e.key);
					if (c == Currency.SOFT)
					{
						currencyStateModel.IncreaseCurrency(Currency.SOFT, e.value);
					}
				}
				else if (e.type == GameElementType.Item)
				{
					ItemConfigData item = itemConfigModel.GetItem(e.key);
					// Costume rewards are added only when not already owned, while any other
					// item's quantity is increased by the reward value.
					if (item.category == "TaffyCostumes" || item.category == "TomCostumes")
					{
						if (!inventoryStateModel.HasItem(e.key))
						{
							inventoryStateModel.IncreaseQuantity(e.key, e.value);
						}
					}
					else
					{
						inventoryStateModel.IncreaseQuantity(e.key, e.value);
					}
				}
			}
			// reset shop available offer button visibility
			currencyStateChanged.Dispatch();		
		}
	}
	
	/// <summary>
	/// Fills the reward UI from the FbConnect reward list without granting anything.
	/// costumeImageName and singleUseImg name the item properties that hold the images, and the two
	/// wrappers below swap in their own property names.
	/// </summary>
	public void SetFbRewardsOnPromptScreen(Text rewardSoftCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText, string costumeImageName = "promptImage", string singleUseImg = "image")
	{
		ItemConfigData itemFbConnect = itemConfigModel.GetItem("FbConnect");
		RewardItemConfigData rewards = rewardItemConfigModel.GetItemById(itemFbConnect.itemTypeKey);
		foreach (GameElementData e in rewards.rewards)
		{
			if (e.type == GameElementType.Currency)
			{
				Currency c = (Currency)Enum.Parse(typeof(Currency), e.key);
				if (c == Currency.SOFT)
				{
					// PadLeft makes at least two digits: 5 shows as x05 and 120 as x120.
					rewardSoftCurrencyNumberText.text = "x" + e.value.ToString().PadLeft(2, '0');

				}
			}
			else if (e.type == GameElementType.Item)
			{
				ItemConfigData item = itemConfigModel.GetItem(e.key);
				if (item.category == "Single Use")
				{
					// check singleUseImg
					itemServices.SetImageOnItemHolder(rewardTokenImgHolder, itemServices.GetPropertyFromItemDataById(item, singleUseImg));
					rewardTokenNumberText.text = "x" + e.value.ToString();
				}
				else if (item.category == "Costumes" || item.category == "TaffyCostumes" || item.category == "TomCostumes")
				{
					// check costumeImageName
					itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder, itemServices.GetPropertyFromItemDataById(item, costumeImageName));
					// Each matching item overwrites the same holders, so with several costume or
					// single-use rewards the last one processed is what shows.
					rewardUnlockItemText.text = itemServices.GetPropertyFromItemDataById(item, "title");
				}
			}
		}
	}
	
	public void SetFbRewardsOnNotconnectedPart(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
	{
		SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "notConnectedImage", "notConnectedSummonTom");
	}
	
	public void SetFbRewardsInShopItem(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
	{
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "shopFbRewardItemCostumImage", "shopFbRewardItemSummonImage");
	}


    //Corridor Doors*******************
    private void UnlockDoorIfNotUnlocked(string doorItemID)
    {
        // Marks a door unlocked in the map state only when the inventory owns it and it is not yet
        // recorded, so repeated calls add nothing twice.
        if (inventoryStateModel.HasItem(doorItemID) && !mapStateModel.DoorIsUnlocked(doorItemID))
        {
            Debug.Log("<<<++ GeneralServices UnlockDoorIfNotUnlocked doorItemID: " + doorItemID);
            mapStateModel.AddToUnlockedDoors(doorItemID);
        }
    }

    public void RefreshCorridorDoors()
    {
        Debug.Log("<<<++ GeneralServices RefreshCorridorDoors");
        ItemGroupConfigData corridorDoors = itemGroupConfigModel.GetConfig("CorridorDoors");
        for (int i = 0; i < corridorDoors.items.Count; i++)
        {
            ItemConfigData item = itemConfigModel.GetConfig(corridorDoors.items[i]);
            // Only doors with a non-empty iapConfigId whose type is not PackCost are synced. Owned
            // doors among them become unlocked in the map state.
            if (item.iapConfigId != null && item.iapConfigId != string.Empty && item.itemType != ItemType.PackCost)
            {
                UnlockDoorIfNotUnlocked(corridorDoors.items[i]);
            }
        }
    }

	public int GetDistractionTokenLevelIndex()
	{
		MapConfigData map = mapConfigModel.GetMapConfigById("Default");
		if (map != null)
		{
			// Stays 0 when no level of the default map is a SUMMON_TOM tutorial, which allows the
			// token on every listed level.
			int distractionTokenLevelIndex = 0; // default

			foreach (string levelId in map.levelNames)
			{
				// Check if levelId = distarction level
				LevelConfigData lvl = levelConfigModel.GetLevelConfigById(levelId);
				if (lvl != null && lvl.tutorialType == TutorialLevel.TutorialLevelType.SUMMON_TOM)
				{
					// Found levelId
					distractionTokenLevelIndex = map.levelNames.IndexOf(levelId);
					break;
				}
			}

			return distractionTokenLevelIndex;
		}
		// Returned when no Default map config exists.
		return -1;	// BAD (indication of an error)
	}

	public bool IsDistractionTokenAllowed (string levelId)
	{
		MapConfigData map = mapConfigModel.GetMapConfigById("Default");
		if (map != null)
		{
			int levelIndex = map.levelNames.IndexOf(levelId);
			// Example: with the threshold at 2, the level at index 3 is allowed and the one at
			// index 1 is not. An id missing from the map gives -1 and is refused.
			return (levelIndex >= GetDistractionTokenLevelIndex());
		}
		return false;
	}
	//Corridor Doors End*******************


	//Costumes Update 1 **********************
	//This method checks if the player gets all costumes and unlocks the All Costumes offer accordingly
	public void CheckAllCostumes()
	{
		// Owning either pack grants the AllCostumesUnlockCost item directly, once.
		if (inventoryStateModel.HasItem("FullPackCost")
			|| inventoryStateModel.HasItem("StarterPackCost"))
		{
			if (!inventoryStateModel.HasItem("AllCostumesUnlockCost"))
			{
				inventoryStateModel.IncreaseQuantity("AllCostumesUnlockCost", 1);
			}
		}
		else
		{
			ItemGroupConfigData allCostumesUnlock = itemGroupConfigModel.GetConfig("AllCostumesUnlock");
			int costumeCounter = 0;
			for (int i = 0; i < allCostumesUnlock.items.Count; i++)
			{
				// Counts owned group entries, skipping any whose id contains CostumesUnlockCost.
				if (!allCostumesUnlock.items[i].Contains("CostumesUnlockCost") && inventoryStateModel.HasItem(allCostumesUnlock.items[i]))
				{
					costumeCounter++;
				}
			}
			// The target is group size minus one, so exactly one entry must be a cost item. With 6
			// entries and 5 costumes owned, 5 equals 5 and the offer item is granted.
			if (costumeCounter == allCostumesUnlock.items.Count-1 && !inventoryStateModel.HasItem("AllCostumesUnlockCost"))//-1 indicates the cost item
			{
				inventoryStateModel.IncreaseQuantity("AllCostumesUnlockCost", 1);
			}
		}
	}
	//Costumes Update 1 End**********************
	
    //This method checks if the player gets all worlds and unlocks the All Worlds offer accordingly
    public void CheckAllWorlds()
    {
		// Same check for corridor doors, but only FullPackCost grants the item directly here;
		// StarterPackCost does not.
		if (inventoryStateModel.HasItem("FullPackCost"))
		{
			if (!inventoryStateModel.HasItem("AllClassesUnlockCost"))
			{
				inventoryStateModel.IncreaseQuantity("AllClassesUnlockCost", 1);
			}
		}
		else
		{
	        ItemGroupConfigData corridorDoors = itemGroupConfigModel.GetConfig("CorridorDoors");
	        int worldCounter = 0;
	        for (int i = 0; i < corridorDoors.items.Count; i++)
	        {
	            if (!corridorDoors.items[i].Contains("ClassesUnlockCost") && inventoryStateModel.HasItem(corridorDoors.items[i]))
	            {
	                worldCounter++;
	            }
	        }
	        // As with costumes, exactly one entry containing ClassesUnlockCost is assumed, so 8
	        // doors plus the cost item need all 8 doors owned.
	        if (worldCounter == corridorDoors.items.Count-1 && !inventoryStateModel.HasItem("AllClassesUnlockCost"))//-1 indicates the cost item
	        {
	            inventoryStateModel.IncreaseQuantity("AllClassesUnlockCost", 1);
	        }
		}
    }
    //This method checks if the player gets all worlds and unlocks the All Worlds offer accordingly End
}
