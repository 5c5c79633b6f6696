// Stand-in for the maker's game framework: the store (buying items and item groups with currency or
// real money), restrictions, collecting game elements into the inventory, currencies and progress,
// rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using RSG;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	/// <summary>What a purchase is paid with.</summary>
	public enum CurrencyType
	{
		/// <summary>The item's currency costs if it has any, else real money if it has an IAP, else free.</summary>
		AutoDetect,
		VirtualCurrency,
		RealMoney
	}

	public enum BuyItemResultCode
	{
		Success,
		Error,
		InsufficientCurrency,
		InAppPurchaseFailed,
		RestrictionsNotMet,
		Ok = Success
	}

	public class BuyItemResult
	{
		public BuyItemResultCode resultCode;
		public string itemId;
		public string groupId;
		/// <summary>What the purchase gave.</summary>
		public List<GameElementData> granted = new List<GameElementData>();
		/// <summary>What the purchase cost in currency.</summary>
		public List<GameElementData> paid = new List<GameElementData>();
		public string message = string.Empty;

		public BuyItemResult() { }

		public BuyItemResult(BuyItemResultCode code, string itemId, string message = "")
		{
			resultCode = code;
			this.itemId = itemId;
			this.message = message;
		}

		public override string ToString()
		{
			return "[BuyItemResult " + resultCode + " item=" + itemId + (groupId != null ? " group=" + groupId : "") + (message != "" ? " " + message : "") + "]";
		}
	}

	public interface IStoreManager
	{
		IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect);
		IPromise<BuyItemResult> BuyItemGroup(string groupId, CurrencyType currencyType = CurrencyType.AutoDetect);
	}

	/// <summary>
	/// Buys items: checks the restrictions and the price, takes the currency (or asks the billing
	/// service for real money) and gives the item; a purchase that fails changes nothing. A pack's
	/// PackCost item paid with real money is given (with its group) by the handler of the store's
	/// PurchasedIAPSignal, not here.
	/// </summary>
	public class StoreManager : IStoreManager
	{
		[Inject] public ItemConfigModel itemConfigModel { get; set; }
		[Inject] public ItemGroupConfigModel itemGroupConfigModel { get; set; }
		[Inject] public CurrencyStateModel currencyStateModel { get; set; }
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }
		[Inject] public RestrictionVerifier restrictionVerifier { get; set; }
		[Inject] public GameElementsCollector collector { get; set; }
		[Inject] public IBillingService billingService { get; set; }

		public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect)
		{
			var item = itemConfigModel.GetItem(itemId);
			if (item == null) return Answer(new BuyItemResult(BuyItemResultCode.Error, itemId, "no such item"));
			return Buy(item, new List<ItemConfigData> { item }, currencyType, null);
		}

		/// <summary>
		/// A pack is bought through its PackCost item (its first item if it has none) and gives every item
		/// of the group; another group sells its items in order: the first one not owned yet (the only one,
		/// again and again, in a group of one).
		/// </summary>
		public IPromise<BuyItemResult> BuyItemGroup(string groupId, CurrencyType currencyType = CurrencyType.AutoDetect)
		{
			var group = itemGroupConfigModel.GetConfig(groupId);
			if (group == null || group.items == null || group.items.Count == 0)
				return Answer(new BuyItemResult(BuyItemResultCode.Error, null, "no such item group " + groupId) { groupId = groupId });
			var items = group.items.Select(id => itemConfigModel.GetItem(id)).ToList();
			if (items.Any(i => i == null))
				return Answer(new BuyItemResult(BuyItemResultCode.Error, null, "item group " + groupId + " lists an unknown item") { groupId = groupId });

			ItemConfigData sold;
			List<ItemConfigData> given;
			if (group.type == ItemGroupType.Pack || group.type == ItemGroupType.PackWithCount)
			{
				sold = items.FirstOrDefault(i => i.itemType == ItemType.PackCost) ?? items[0];
				given = items;
			}
			else
			{
				sold = items.Count == 1 ? items[0] : items.FirstOrDefault(i => !inventoryStateModel.HasItem(i.id));
				if (sold == null)
					return Answer(new BuyItemResult(BuyItemResultCode.Error, items.Last().id, "every item of " + groupId + " is owned") { groupId = groupId });
				given = new List<ItemConfigData> { sold };
			}
			return Buy(sold, given, currencyType, groupId);
		}

		IPromise<BuyItemResult> Buy(ItemConfigData sold, List<ItemConfigData> given, CurrencyType currencyType, string groupId)
		{
			if (!restrictionVerifier.VerifyRestrictions(sold.restrictions))
				return Answer(new BuyItemResult(BuyItemResultCode.RestrictionsNotMet, sold.id) { groupId = groupId });

			var costs = (sold.costs ?? new List<GameElementData>()).Where(CurrencyStateModel.IsCurrency).ToList();
			bool hasIap = !string.IsNullOrEmpty(sold.iapConfigId) && sold.iapConfigId != "Empty";
			bool realMoney = currencyType == CurrencyType.RealMoney || (currencyType == CurrencyType.AutoDetect && costs.Count == 0 && hasIap);

			if (!realMoney)
			{
				if (!currencyStateModel.Pay(costs))
					return Answer(new BuyItemResult(BuyItemResultCode.InsufficientCurrency, sold.id) { groupId = groupId, paid = costs });
				return Answer(Grant(sold, given, groupId, costs));
			}

			if (!hasIap)
				return Answer(new BuyItemResult(BuyItemResultCode.Error, sold.id, "not sold for real money") { groupId = groupId });
			var promise = new Promise<BuyItemResult>();
			IPromise<PurchaseIAPResult> purchase;
			try { purchase = billingService.PurchaseItem(sold.iapConfigId); }
			catch (Exception e) { purchase = Promise<PurchaseIAPResult>.Rejected(e); }
			purchase.Then(res =>
			{
				if (res != null && res.result == PurchaseIAPResultType.PURCHASE)
				{
					// A pack's cost item bought with real money is given, with its group, by whoever handles the
					// store's PurchasedIAPSignal (the game's PurchaseItemGroupCommand); anything else is given here.
					if (sold.itemType == ItemType.PackCost)
						promise.Resolve(new BuyItemResult(BuyItemResultCode.Success, sold.id, "given through PurchasedIAPSignal") { groupId = groupId });
					else
						promise.Resolve(Grant(sold, given, groupId, new List<GameElementData>()));
				}
				else
					promise.Resolve(new BuyItemResult(BuyItemResultCode.InAppPurchaseFailed, sold.id, res != null ? res.result.ToString() : "no answer") { groupId = groupId });
			}).Catch(e =>
			{
				if (promise.CurState == PromiseState.Pending)
					promise.Resolve(new BuyItemResult(BuyItemResultCode.InAppPurchaseFailed, sold.id, e.Message) { groupId = groupId });
			});
			return promise;
		}

		BuyItemResult Grant(ItemConfigData sold, List<ItemConfigData> given, string groupId, List<GameElementData> paid)
		{
			var elements = given.Select(GameElementsCollector.ElementOf).ToList();
			collector.Collect(elements);
			return new BuyItemResult(BuyItemResultCode.Success, sold.id) { groupId = groupId, granted = elements, paid = paid };
		}

		static IPromise<BuyItemResult> Answer(BuyItemResult result)
		{
			if (result.resultCode != BuyItemResultCode.Success) Debug.Log("StoreManager: " + result);
			var promise = new Promise<BuyItemResult>();
			promise.Resolve(result);
			return promise;
		}
	}

	/// <summary>Checks restrictions (minimum amounts of items, currencies or progress values).</summary>
	public class RestrictionVerifier
	{
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }
		[Inject] public CurrencyStateModel currencyStateModel { get; set; }
		[Inject] public ProgressStateModel progressStateModel { get; set; }

		/// <summary>Dispatched with a description of every restriction found not met.</summary>
		public readonly Signal<string> restrictionsNotMetSignal = new Signal<string>();

		public bool VerifyRestrictions(List<GameElementData> restrictions)
		{
			if (restrictions == null) return true;
			bool met = true;
			foreach (var r in restrictions)
			{
				int have = Amount(r);
				if (have >= r.value) continue;
				met = false;
				restrictionsNotMetSignal.Dispatch("Restriction not met: " + r + " (have " + have + ")");
			}
			return met;
		}

		int Amount(GameElementData r)
		{
			switch (r.type)
			{
				case GameElementType.Item: return inventoryStateModel.GetQuantity(r.key);
				case GameElementType.Currency:
				case GameElementType.Virtual: return currencyStateModel.GetCurrencyAmount(r.key);
				default: return progressStateModel.GetProgress(r.key).value;
			}
		}
	}

	/// <summary>Gives game elements: items to the inventory, currencies to the wallet, State values to the progress.</summary>
	public class GameElementsCollector
	{
		[Inject] public ItemConfigModel itemConfigModel { get; set; }
		[Inject] public InventoryStateModel inventoryStateModel { get; set; }
		[Inject] public CurrencyStateModel currencyStateModel { get; set; }
		[Inject] public ProgressStateModel progressStateModel { get; set; }

		/// <summary>The element an item gives: its currency amount for a Currency item, else the item itself.</summary>
		public static GameElementData ElementOf(ItemConfigData item)
		{
			if (item.itemType == ItemType.Currency)
				return new GameElementData(GameElementType.Currency, item.itemTypeKey, item.quantity);
			return new GameElementData(GameElementType.Item, item.id, item.quantity > 0 ? item.quantity : 1);
		}

		public void Collect(IEnumerable<GameElementData> elements)
		{
			if (elements == null) return;
			foreach (var e in elements.ToList()) Collect(e);
		}

		/// <summary>An Item element naming a Currency item gives that currency (its value is the amount).</summary>
		public void Collect(GameElementData e)
		{
			if (e == null || e.value <= 0) return;
			switch (e.type)
			{
				case GameElementType.Currency:
				case GameElementType.Virtual:
					currencyStateModel.IncreaseCurrency(e.key, e.value);
					break;
				case GameElementType.Item:
					var item = itemConfigModel.GetItem(e.key);
					if (item != null && item.itemType == ItemType.Currency) currencyStateModel.IncreaseCurrency(item.itemTypeKey, e.value);
					else inventoryStateModel.IncreaseQuantity(e.key, e.value);
					break;
				case GameElementType.State:
					progressStateModel.IncreaseProgress(e.key, e.value);
					break;
			}
		}
	}

	/// <summary>Dispatched with game elements to give the player; the framework collects them.</summary>
	public class CollectGameElementsSignal : Signal<List<GameElementData>> { }

	public class CollectGameElementsCommand : Command
	{
		[Inject] public List<GameElementData> elements { get; set; }
		[Inject] public GameElementsCollector collector { get; set; }

		public override void Execute() { collector.Collect(elements); }
	}

	/// <summary>Lists and gives the reward items of reward configs.</summary>
	public class RewardService
	{
		[Inject] public RewardConfigModel rewardConfigModel { get; set; }
		[Inject] public RewardItemConfigModel rewardItemConfigModel { get; set; }
		[Inject] public CollectGameElementsSignal collectGameElementsSignal { get; set; }

		static readonly System.Random s_random = new System.Random();

		public List<RewardItemConfigData> RewardsList(string rewardConfigId)
		{
			return rewardItemConfigModel.GetItemsOfReward(rewardConfigId);
		}

		/// <summary>One reward item of the config, picked by weight; null when it has none.</summary>
		public RewardItemConfigData PickRandomReward(string rewardConfigId)
		{
			var items = RewardsList(rewardConfigId);
			if (items.Count == 0) return null;
			int total = items.Sum(i => Math.Max(0, i.weight));
			if (total <= 0) return items[s_random.Next(items.Count)];
			int roll = s_random.Next(total);
			foreach (var item in items)
			{
				roll -= Math.Max(0, item.weight);
				if (roll < 0) return item;
			}
			return items[items.Count - 1];
		}

		/// <summary>Gives the config's rewards (one picked at random for a randomPick config) and answers what was given.</summary>
		public List<RewardItemConfigData> CollectReward(string rewardConfigId)
		{
			var config = rewardConfigModel.GetConfig(rewardConfigId);
			List<RewardItemConfigData> picked;
			if (config != null && config.randomPick)
			{
				var one = PickRandomReward(rewardConfigId);
				picked = one != null ? new List<RewardItemConfigData> { one } : new List<RewardItemConfigData>();
			}
			else picked = RewardsList(rewardConfigId);
			if (picked.Count == 0) Debug.LogWarning("RewardService: reward config " + rewardConfigId + " has no reward items");
			foreach (var reward in picked) CollectRewardItem(reward);
			return picked;
		}

		public void CollectRewardItem(RewardItemConfigData reward)
		{
			if (reward == null || reward.rewards == null || reward.rewards.Count == 0) return;
			collectGameElementsSignal.Dispatch(reward.rewards.Clone());
		}
	}
}
