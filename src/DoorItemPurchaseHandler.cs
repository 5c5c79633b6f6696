/*
 * One link in a purchase chain: groups in category "CorridorDoors" are bought through the shop
 * manager, as a pack for PackWithCount and otherwise as a single item.
 */
using System;
using UnityEngine;
using TabTale;


public class DoorItemPurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }

	[Inject]
	public IShopManager ShopManager { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());

		if (itemGroupConfigData.category == "CorridorDoors")
		{
			if (itemGroupConfigData.type == ItemGroupConfigData.Type.PackWithCount)
			{
				ShopManager.BuyPack(itemGroupConfigData);
			}
			else
			{
				ShopManager.BuyItem(itemGroupConfigData);
			}
		}
		else if (Successor != null)
		{
			// Unmatched groups move down the chain and are dropped when no successor is set.
			Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
