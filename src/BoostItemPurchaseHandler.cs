/*
 * One link in a purchase chain: groups in category "Boost" are bought through the injected shop
 * manager, as a pack when the type is PackWithCount and as one item otherwise, while other groups
 * go to the successor.
 */
using System;
using UnityEngine;
using TabTale;


public class BoostItemPurchaseHandler : IPurchaseHandler
{
	public IPurchaseHandler Successor { get; set; }

	[Inject]
	public IShopManager ShopManager { get; set; }

	public void HandleRequest(ItemGroupConfigData itemGroupConfigData)
	{
		Debug.Log(GetType());

		if (itemGroupConfigData.category == "Boost")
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
			Successor.HandleRequest(itemGroupConfigData);
		}
	}

	public void SetSuccessor(IPurchaseHandler successor)
	{
		Successor = successor;
	}
}
