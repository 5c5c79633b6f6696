/*
 * One link in a purchase chain: groups in category "Store_Coins" are bought through the injected
 * shop manager, as a pack for PackWithCount and as one item otherwise.
 */
using System;
using UnityEngine;
using TabTale;


public class CoinItemPurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }

	[Inject]
	public IShopManager ShopManager { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log (GetType ());

		if (itemGroupConfigData.category == "Store_Coins") 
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
			// Any other category is passed along; with no successor set, the group is silently
			// ignored.
			Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
