/*
 * Handles an IAP result. For a successful purchase it maps the store id to an IAP config and then
 * to the item bought with it. If that item is a pack cost, it finds the item group containing it
 * and dispatches one collect signal per item in that group. Currency items are sent as currency
 * elements keyed by their type key, and any other result does nothing.
 */
using System.Collections.Generic;
using RSG;
using TabTale;
using UnityEngine;

namespace TabTale
{
	public class PurchaseItemGroupCommand : GameCommand
	{
		private ItemConfigData purchasedItem;

		private List<ItemGroupConfigData> allGroupConfigDataList;

		[Inject]
		public PurchaseIAPResult purchaseResult { get; set; }

		[Inject]
		public ItemConfigModel itemConfigModel { get; set; } 

		[Inject]
		public ItemGroupConfigModel itemGroupConfigModel { get; set; }

		[Inject]
		public CollectGameElementsSignal collectGameElementsSignal { get; set; }

		[Inject]
		public IAPConfigModel iapConfigModel { get; set; }

		public PurchaseItemGroupCommand()
		{
		}

		override public void Execute()
		{
			Debug.Log("PurchaseItemGroupCommand - Execute");

			string purchasedIapId = purchaseResult.purchasedItem.id;
			logger.Log(Tag, "IAP id: " + purchasedIapId);
 
			// iap is purchased
			if (purchaseResult.result == PurchaseIAPResultType.PURCHASE) 
			{
				IAPConfigData purchasedIap = iapConfigModel.GetIAPByPurchaseId(purchasedIapId);

				//get purchased item
				purchasedItem = itemConfigModel.GetItemByIapConfigId(purchasedIap.id);

				// if its item group
				if (purchasedItem.itemType == ItemType.PackCost) 
				{
					Debug.Log("<<<++ (jdoe log) PurchaseItemGroupCommand costItemId: " + purchasedItem.id);

					// Returns the id of the first group whose item list contains the cost item, or
					// an empty string when no group does.
					string itemGroupId = GetGroupIdForGivenCostItem(purchasedItem.id);

					Debug.Log("<<<++ (jdoe log) PurchaseItemGroupCommand found itemGroupId: " + itemGroupId);

					// go through all items in group
					foreach (string itemId in itemGroupConfigModel.GetItemIds(itemGroupId)) 
					{
						ItemConfigData item = itemConfigModel.GetItem(itemId);
						GameElementData gameElementData = ToGameElementCustom(item);
						var gameElements = new List<GameElementData>();
						gameElements.Add(gameElementData);
						// Each item is sent in its own one-element list with its own signal
						// dispatch.
						collectGameElementsSignal.Dispatch(gameElements);
					}
				}
			}
		}

		private string GetGroupIdForGivenCostItem(string costItemId)
		{
			allGroupConfigDataList = itemGroupConfigModel.GetAllGroups();

			for (int i = 0; i < allGroupConfigDataList.Count; i++) 
			{
				for (int j = 0; j < allGroupConfigDataList[i].items.Count; j++) 
				{
					if (costItemId == allGroupConfigDataList[i].items[j]) 
					{	
						return allGroupConfigDataList[i].id;
					}
				}
			}

			return string.Empty;
		}

		private GameElementData ToGameElementCustom(ItemConfigData item)
		{
			GameElementType type = GameElementType.Item;
			string value = item.id;
			switch (item.itemType)
			{
				case ItemType.Currency:
					type = GameElementType.Currency;
					value = item.itemTypeKey;
					// The currency case sets quantity to 0 on the passed config object itself, so
					// the element is built with quantity 0; other item types keep the item id and
					// their own quantity.
					item.quantity = 0;
					break;
			}

			GameElementData _gameElementData = new GameElementData (type, value, item.quantity);
			return _gameElementData;
		}
	}
}
