// Stand-in for the maker's game framework: the shared config data (items, item groups, rewards,
// collectibles, IAPs, leaderboards, events, achievements, general parameters), their game elements
// and the config models over their tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	/// <summary>What a game element (a cost, a reward, a restriction, a progress value) counts.</summary>
	public enum GameElementType
	{
		Item,
		Currency,
		State,
		Virtual,
		CURRENCY = Currency
	}

	/// <summary>A typed amount: an item id, a currency name or a progress key, with its value.</summary>
	[Serializable]
	public class GameElementData : ICloneable
	{
		public GameElementType type;
		public string key = string.Empty;
		public int value;

		public GameElementData() { }

		public GameElementData(GameElementType type, string key, int value)
		{
			this.type = type;
			this.key = key;
			this.value = value;
		}

		public GameElementData Clone() { return new GameElementData(type, key, value); }
		object ICloneable.Clone() { return Clone(); }

		public override string ToString() { return type + ":" + key + "=" + value; }
	}

	/// <summary>What the text value of a property stands for.</summary>
	public enum PropertyType
	{
		Text,
		Number,
		Bool,
		Image
	}

	[Serializable]
	public class GenericPropertyData : ICloneable
	{
		public string id = string.Empty;
		public PropertyType type;
		public string value = string.Empty;

		public GenericPropertyData() { }
		public GenericPropertyData(string id, string value, PropertyType type = PropertyType.Text) { this.id = id; this.value = value; this.type = type; }

		public GenericPropertyData Clone() { return new GenericPropertyData(id, value, type); }
		object ICloneable.Clone() { return Clone(); }

		public override string ToString() { return id + "=" + value; }
	}

	/// <summary>A named asset reference (a sprite, a prefab, an image url...).</summary>
	[Serializable]
	public class AssetData : ICloneable
	{
		public string id = string.Empty;
		public string value = string.Empty;

		public AssetData() { }
		public AssetData(string id, string value) { this.id = id; this.value = value; }

		public AssetData Clone() { return new AssetData(id, value); }
		object ICloneable.Clone() { return Clone(); }

		public override string ToString() { return id + "=" + value; }
	}

	public static class CloneListExtensions
	{
		/// <summary>Copies of every element of the list.</summary>
		public static List<T> Clone<T>(this List<T> list) where T : ICloneable
		{
			return list == null ? new List<T>() : list.Select(x => x == null ? x : (T)x.Clone()).ToList();
		}
	}

	static class ConfigCopy
	{
		internal static string Join<T>(IEnumerable<T> items) { return items == null ? "[]" : "[" + string.Join(", ", items) + "]"; }
	}

	/// <summary>An item given or taken, as reported to analytics.</summary>
	[Serializable]
	public class TransactionItemData
	{
		public int itemAmount;
		public string itemName = string.Empty;
		public string itemType = string.Empty;

		public TransactionItemData() { }

		public TransactionItemData(int itemAmount, string itemName, string itemType)
		{
			this.itemAmount = itemAmount;
			this.itemName = itemName;
			this.itemType = itemType;
		}

		public override string ToString() { return itemName + " x" + itemAmount + " (" + itemType + ")"; }
	}

	/// <summary>A virtual currency given or taken, as reported to analytics.</summary>
	[Serializable]
	public class VirtualCurrencyData
	{
		public int virtualCurrencyAmount;
		public string virtualCurrencyName = string.Empty;
		public string virtualCurrencyType = string.Empty;

		public VirtualCurrencyData() { }

		public VirtualCurrencyData(int virtualCurrencyAmount, string virtualCurrencyName, string virtualCurrencyType)
		{
			this.virtualCurrencyAmount = virtualCurrencyAmount;
			this.virtualCurrencyName = virtualCurrencyName;
			this.virtualCurrencyType = virtualCurrencyType;
		}

		public override string ToString() { return virtualCurrencyName + " x" + virtualCurrencyAmount + " (" + virtualCurrencyType + ")"; }
	}

	public enum ItemType
	{
		Item,
		Currency,
		PackCost,
		Powerup,
		Reward
	}

	/// <summary>A row of item_config: something the player can own, buy or be given.</summary>
	[Serializable]
	public class ItemConfigData : IConfigData
	{
		/// <summary>Purchasing options, as the cost element types they are paid in.</summary>
		public static class PurchasingOption
		{
			public const GameElementType SOFT = GameElementType.Currency;
			public const GameElementType HARD = GameElementType.Currency;
		}

		public string id = string.Empty;
		public string name = string.Empty;
		public int index;
		public string category = string.Empty;
		public ItemType itemType;
		/// <summary>The currency name of a Currency item, the reward item id of a Reward item.</summary>
		public string itemTypeKey = string.Empty;
		/// <summary>How many the item gives when it is bought or collected (currency amount for a Currency item).</summary>
		public int quantity = 1;
		/// <summary>The currency cost; an item without one and with an iapConfigId is paid with real money.</summary>
		public List<GameElementData> costs = new List<GameElementData>();
		public List<GameElementData> restrictions = new List<GameElementData>();
		public List<GenericPropertyData> properties = new List<GenericPropertyData>();
		public List<AssetData> assets = new List<AssetData>();
		public string iapConfigId = string.Empty;

		public string GetTableName() { return "item_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }

		public string ToLogString()
		{
			return string.Format("[ItemConfigData id={0} type={1} key={2} quantity={3} costs={4} iap={5}]", id, itemType, itemTypeKey, quantity, ConfigCopy.Join(costs), iapConfigId);
		}

		public IConfigData Clone()
		{
			var c = (ItemConfigData)MemberwiseClone();
			c.costs = costs.Clone();
			c.restrictions = restrictions.Clone();
			c.properties = properties.Clone();
			c.assets = assets.Clone();
			return c;
		}
	}

	public enum ItemGroupType
	{
		/// <summary>Items bought one after another (levels of an upgrade, or one repeatable item).</summary>
		Group,
		/// <summary>Bought at once through its PackCost item; every item of the group is given.</summary>
		Pack,
		/// <summary>A pack whose items are given with their quantities.</summary>
		PackWithCount,
		PACK = Pack
	}

	/// <summary>A row of item_group_config: a shop entry made of items.</summary>
	[Serializable]
	public class ItemGroupConfigData : IConfigData
	{
		public static class Type
		{
			public const ItemGroupType Group = ItemGroupType.Group;
			public const ItemGroupType Pack = ItemGroupType.Pack;
			public const ItemGroupType PackWithCount = ItemGroupType.PackWithCount;
		}

		public string id = string.Empty;
		public string name = string.Empty;
		public int index;
		public string category = string.Empty;
		public ItemGroupType type;
		public List<string> items = new List<string>();
		public List<GenericPropertyData> properties = new List<GenericPropertyData>();
		public List<AssetData> assets = new List<AssetData>();

		public string GetTableName() { return "item_group_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }

		public string ToLogString()
		{
			return string.Format("[ItemGroupConfigData id={0} type={1} category={2} items={3}]", id, type, category, ConfigCopy.Join(items));
		}

		public IConfigData Clone()
		{
			var c = (ItemGroupConfigData)MemberwiseClone();
			c.items = items == null ? new List<string>() : new List<string>(items);
			c.properties = properties.Clone();
			c.assets = assets.Clone();
			return c;
		}
	}

	/// <summary>A row of reward_item_config: one reward of a reward config (e.g. one prize of a mystery box).</summary>
	[Serializable]
	public class RewardItemConfigData : IConfigData
	{
		public string id = string.Empty;
		public string rewardConfigId = string.Empty;
		public List<GameElementData> rewards = new List<GameElementData>();
		/// <summary>Relative chance of this reward when its config gives one reward at random.</summary>
		public int weight = 1;

		public string GetTableName() { return "reward_item_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[RewardItemConfigData id={0} config={1} rewards={2}]", id, rewardConfigId, ConfigCopy.Join(rewards)); }

		public IConfigData Clone()
		{
			var c = (RewardItemConfigData)MemberwiseClone();
			c.rewards = rewards.Clone();
			return c;
		}
	}

	/// <summary>A row of reward_config: a set of reward items, given all at once or one at random.</summary>
	[Serializable]
	public class RewardConfigData : IConfigData
	{
		public string id = string.Empty;
		/// <summary>True: collecting gives one of its reward items, picked by weight; false: all of them.</summary>
		public bool randomPick;

		public string GetTableName() { return "reward_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[RewardConfigData id={0} randomPick={1}]", id, randomPick); }
		public IConfigData Clone() { return (RewardConfigData)MemberwiseClone(); }
	}

	/// <summary>A row of collectible_config: something collected as a progress value (a State game element).</summary>
	[Serializable]
	public class CollectibleConfigData : IConfigData
	{
		public string id = string.Empty;
		public string name = string.Empty;
		public List<GenericPropertyData> properties = new List<GenericPropertyData>();
		public List<AssetData> assets = new List<AssetData>();

		public string GetTableName() { return "collectible_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[CollectibleConfigData id={0} name={1}]", id, name); }

		public IConfigData Clone()
		{
			var c = (CollectibleConfigData)MemberwiseClone();
			c.properties = properties.Clone();
			c.assets = assets.Clone();
			return c;
		}
	}

	/// <summary>A row of iap_config: a real-money product, by its store purchase id.</summary>
	[Serializable]
	public class IAPConfigData : IConfigData
	{
		public string id = string.Empty;
		/// <summary>The product id the store knows the purchase by.</summary>
		public string purchaseId = string.Empty;
		/// <summary>The price the store shows for it.</summary>
		public string price = string.Empty;

		public string GetTableName() { return "iap_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[IAPConfigData id={0} purchaseId={1}]", id, purchaseId); }
		public IConfigData Clone() { return (IAPConfigData)MemberwiseClone(); }
	}

	/// <summary>A row of leaderboard_config: the platform id of a leaderboard, by its name.</summary>
	[Serializable]
	public class LeaderboardConfigData : IConfigData
	{
		public string id = string.Empty;
		public string name = string.Empty;
		public string leaderboardId = string.Empty;

		public string GetTableName() { return "leaderboard_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[LeaderboardConfigData id={0} name={1} leaderboardId={2}]", id, name, leaderboardId); }
		public IConfigData Clone() { return (LeaderboardConfigData)MemberwiseClone(); }
	}

	/// <summary>A prize of an event, reached at an event score of value.</summary>
	[Serializable]
	public class EventPrizeData : ICloneable
	{
		public int value;

		public EventPrizeData Clone() { return new EventPrizeData { value = value }; }
		object ICloneable.Clone() { return Clone(); }
		public override string ToString() { return value.ToString(); }
	}

	/// <summary>A row of event_config: a timed event and its score prizes.</summary>
	[Serializable]
	public class EventConfigData : IConfigData
	{
		public string id = string.Empty;
		public List<EventPrizeData> progressionPrizes = new List<EventPrizeData>();

		public string GetTableName() { return "event_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[EventConfigData id={0} prizes={1}]", id, ConfigCopy.Join(progressionPrizes)); }

		public IConfigData Clone()
		{
			var c = (EventConfigData)MemberwiseClone();
			c.progressionPrizes = progressionPrizes == null ? new List<EventPrizeData>() : progressionPrizes.Clone();
			return c;
		}
	}

	/// <summary>A row of achievements_config: an achievement done when its progress reaches target.</summary>
	[Serializable]
	public class AchievementConfigData : IConfigData
	{
		public string id = string.Empty;
		public int target = 1;
		public List<GameElementData> rewards = new List<GameElementData>();

		public string GetTableName() { return "achievements_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return true; }
		public string ToLogString() { return string.Format("[AchievementConfigData id={0} target={1}]", id, target); }

		public IConfigData Clone()
		{
			var c = (AchievementConfigData)MemberwiseClone();
			c.rewards = rewards.Clone();
			return c;
		}
	}

	/// <summary>A row of general_parameter_config: a named tuning value, kept as text.</summary>
	[Serializable]
	public class GeneralParameterConfigData : IConfigData
	{
		public string id = string.Empty;
		public string value = string.Empty;

		public string GetTableName() { return "general_parameter_config"; }
		public string GetId() { return id; }
		public bool IsBlob() { return false; }
		public string ToLogString() { return id + "=" + value; }
		public IConfigData Clone() { return (GeneralParameterConfigData)MemberwiseClone(); }
	}

	public class ItemConfigModel : ConfigModel<ItemConfigData>
	{
		public ItemConfigData GetItem(string id) { return GetConfig(id); }

		public List<ItemConfigData> GetAllItems() { return _configs.ToList(); }

		public ItemConfigData GetItemByIapConfigId(string iapConfigId)
		{
			return _configs.FirstOrDefault(x => !string.IsNullOrEmpty(x.iapConfigId) && x.iapConfigId == iapConfigId);
		}

		public string GetItemTypeKey(string id)
		{
			var item = GetItem(id);
			return item != null ? item.itemTypeKey : null;
		}

		public int GetQuantity(string id)
		{
			var item = GetItem(id);
			return item != null ? item.quantity : 0;
		}

		public List<GenericPropertyData> GetProperties(string id)
		{
			var item = GetItem(id);
			return item != null && item.properties != null ? item.properties : new List<GenericPropertyData>();
		}

		public List<AssetData> GetAssets(string id)
		{
			var item = GetItem(id);
			return item != null && item.assets != null ? item.assets : new List<AssetData>();
		}

		public AssetData GetAsset(string id, string assetId)
		{
			return GetAssets(id).FirstOrDefault(a => a.id == assetId);
		}

		public List<GameElementData> GetRestrictions(string id)
		{
			var item = GetItem(id);
			return item != null && item.restrictions != null ? item.restrictions : new List<GameElementData>();
		}
	}

	public class ItemGroupConfigModel : ConfigModel<ItemGroupConfigData>
	{
		public ItemGroupConfigData GetGroup(string id) { return GetConfig(id); }

		public List<ItemGroupConfigData> GetAllGroups() { return _configs.ToList(); }

		public List<string> GetItemIds(string groupId)
		{
			var group = GetConfig(groupId);
			return group != null && group.items != null ? new List<string>(group.items) : new List<string>();
		}
	}

	public class RewardItemConfigModel : ConfigModel<RewardItemConfigData>
	{
		public RewardItemConfigData GetItemById(string id) { return GetConfig(id); }

		public List<RewardItemConfigData> GetItemsOfReward(string rewardConfigId)
		{
			return _configs.Where(r => r.rewardConfigId == rewardConfigId).ToList();
		}
	}

	public class RewardConfigModel : ConfigModel<RewardConfigData>
	{
	}

	public class CollectibleConfigModel : ConfigModel<CollectibleConfigData>
	{
		public List<AssetData> GetAssets(string id)
		{
			var c = GetConfig(id);
			return c != null && c.assets != null ? c.assets : new List<AssetData>();
		}

		public List<GenericPropertyData> GetProperies(string id)
		{
			var c = GetConfig(id);
			return c != null && c.properties != null ? c.properties : new List<GenericPropertyData>();
		}
	}

	public class IAPConfigModel : ConfigModel<IAPConfigData>
	{
		public IAPConfigData GetIAPByPurchaseId(string purchaseId)
		{
			return _configs.FirstOrDefault(x => x.purchaseId == purchaseId);
		}
	}

	public class LeaderboardConfigModel : ConfigModel<LeaderboardConfigData>
	{
		/// <summary>The platform id of the leaderboard with that name (or config id); null when there is none.</summary>
		public string GetLeaderboardId(string name)
		{
			var config = _configs.FirstOrDefault(x => x.name == name) ?? GetConfig(name);
			return config != null ? config.leaderboardId : null;
		}
	}

	public class EventConfigModel : ConfigModel<EventConfigData>
	{
		/// <summary>Copies of the event's prizes (empty for an unknown event).</summary>
		public List<EventPrizeData> GetProgressionPrizes(string eventId)
		{
			var config = GetConfig(eventId);
			return config != null && config.progressionPrizes != null ? config.progressionPrizes.Clone() : new List<EventPrizeData>();
		}
	}

	public class AchievementsConfigModel : ConfigModel<AchievementConfigData>
	{
		public AchievementConfigData GetAchievement(string id) { return GetConfig(id); }
	}

	/// <summary>Named tuning values of general_parameter_config, read as the type asked for.</summary>
	public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
	{
		public string GetString(string key, string defaultValue = "")
		{
			var p = GetConfig(key);
			return p != null && p.value != null ? p.value : defaultValue;
		}

		public float GetFloat(string key, float defaultValue = 0f)
		{
			float v;
			var p = GetConfig(key);
			return p != null && float.TryParse(p.value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public int GetInt(string key, int defaultValue = 0)
		{
			int v;
			var p = GetConfig(key);
			if (p == null) return defaultValue;
			if (int.TryParse(p.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
			float f;
			return float.TryParse(p.value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (int)f : defaultValue;
		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			var p = GetConfig(key);
			if (p == null || string.IsNullOrEmpty(p.value)) return defaultValue;
			bool b;
			if (bool.TryParse(p.value, out b)) return b;
			int i;
			return int.TryParse(p.value, out i) ? i != 0 : defaultValue;
		}
	}
}
