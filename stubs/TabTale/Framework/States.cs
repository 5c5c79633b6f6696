// Stand-in for the maker's game framework: the shared state models (game, inventory, currency,
// progress, levels, the current match, settings, social data, rewards, rate-us, friends, requests,
// events) and their data. Every change is saved at once (see StateModel<T>).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	/// <summary>Base of the framework's state data: copied through the engine's JSON rules.</summary>
	[Serializable]
	public abstract class StateData<T> : IStateData where T : StateData<T>
	{
		public abstract string GetStateName();
		public virtual string ToLogString() { return JsonUtility.ToJson(this); }
		public IStateData Clone() { return JsonCopy.Of((T)this); }
	}

	// ---- game ----

	[Serializable]
	public class GameStateData : StateData<GameStateData>
	{
		public int launchCount;
		public string firstLaunchTime = string.Empty;
		public string lastLaunchTime = string.Empty;
		public override string GetStateName() { return "gameState"; }
	}

	public class GameStateModel : StateModel<GameStateData>
	{
		/// <summary>Counts a launch of the game and records its time.</summary>
		public void StartGame()
		{
			var now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			if (_data.launchCount == 0) _data.firstLaunchTime = now;
			_data.launchCount++;
			_data.lastLaunchTime = now;
			Save();
		}
	}

	// ---- inventory ----

	/// <summary>An owned item: its config id, how many and whether it is in use (worn, selected).</summary>
	[Serializable]
	public class ItemData
	{
		public string itemConfigId = string.Empty;
		public int quantity;
		public bool inUse;

		public ItemData Clone() { return new ItemData { itemConfigId = itemConfigId, quantity = quantity, inUse = inUse }; }
		public override string ToString() { return itemConfigId + " x" + quantity + (inUse ? " (in use)" : ""); }
	}

	[Serializable]
	public class InventoryStateData : StateData<InventoryStateData>
	{
		public List<ItemData> items = new List<ItemData>();
		public override string GetStateName() { return "inventoryState"; }
	}

	public class InventoryStateModel : StateModel<InventoryStateData>
	{
		ItemData Find(string id) { return _data.items.FirstOrDefault(i => i.itemConfigId == id); }

		public bool HasItem(string id)
		{
			var item = Find(id);
			return item != null && item.quantity > 0;
		}

		/// <summary>A copy of the owned item, or null.</summary>
		public ItemData GetItem(string id)
		{
			var item = Find(id);
			return item != null ? item.Clone() : null;
		}

		public int GetQuantity(string id)
		{
			var item = Find(id);
			return item != null ? item.quantity : 0;
		}

		public List<ItemData> GetItemsInUse() { return _data.items.Where(i => i.inUse && i.quantity > 0).Select(i => i.Clone()).ToList(); }

		public bool IncreaseQuantity(string id, int amount)
		{
			if (string.IsNullOrEmpty(id) || amount < 0) return false;
			var item = Find(id);
			if (item == null)
			{
				item = new ItemData { itemConfigId = id };
				_data.items.Add(item);
			}
			item.quantity += amount;
			return Save();
		}

		/// <summary>Takes amount away; nothing changes (false) when fewer are owned. An item used up leaves the inventory.</summary>
		public bool DecreaseQuantity(string id, int amount)
		{
			var item = Find(id);
			if (item == null || amount < 0 || item.quantity < amount) return false;
			item.quantity -= amount;
			if (item.quantity == 0) _data.items.Remove(item);
			return Save();
		}

		public bool ItemInUse(string id)
		{
			var item = Find(id);
			return item != null && item.quantity > 0 && item.inUse;
		}

		/// <summary>Marks an owned item in use; false when it is not owned.</summary>
		public bool SetItemInUse(string id)
		{
			var item = Find(id);
			if (item == null || item.quantity <= 0) return false;
			item.inUse = true;
			return Save();
		}

		public bool SetItemUnUsed(string id)
		{
			var item = Find(id);
			if (item == null) return false;
			item.inUse = false;
			return Save();
		}
	}

	// ---- currency ----

	/// <summary>An amount of one currency the player has (its key is the currency name).</summary>
	[Serializable]
	public class PlayerStateCurrency : GameElementData
	{
		public PlayerStateCurrency() { type = GameElementType.Currency; }
		public PlayerStateCurrency(string currency, int amount) : base(GameElementType.Currency, currency, amount) { }
	}

	[Serializable]
	public class CurrencyStateData : StateData<CurrencyStateData>
	{
		/// <summary>One entry per currency name (e.g. SOFT, HARD) with the amount owned.</summary>
		public List<PlayerStateCurrency> currencies = new List<PlayerStateCurrency>();
		public override string GetStateName() { return "currencyState"; }

		public int GetAmount(string currency)
		{
			var c = currencies.FirstOrDefault(x => x.key == currency);
			return c != null ? c.value : 0;
		}
	}

	public class CurrencyStateModel : StateModel<CurrencyStateData>
	{
		/// <summary>Dispatched with a copy of the currencies after every change.</summary>
		public readonly Signal<CurrencyStateData> updateCurrencySignal = new Signal<CurrencyStateData>();

		PlayerStateCurrency Find(string currency, bool create)
		{
			var c = _data.currencies.FirstOrDefault(x => x.key == currency);
			if (c == null && create)
			{
				c = new PlayerStateCurrency(currency, 0);
				_data.currencies.Add(c);
			}
			return c;
		}

		/// <summary>A copy of the currency's amount (0 for one never given).</summary>
		public PlayerStateCurrency GetCurrency(Enum currency) { return GetCurrency(currency.ToString()); }

		public PlayerStateCurrency GetCurrency(string currency)
		{
			var c = Find(currency, false);
			return new PlayerStateCurrency(currency, c != null ? c.value : 0);
		}

		public int GetCurrencyAmount(Enum currency) { return GetCurrencyAmount(currency.ToString()); }

		public int GetCurrencyAmount(string currency) { return _data.GetAmount(currency); }

		public bool IncreaseCurrency(Enum currency, int amount) { return IncreaseCurrency(currency.ToString(), amount); }

		public bool IncreaseCurrency(GameElementData element) { return element != null && IncreaseCurrency(element.key, element.value); }

		public bool IncreaseCurrency(string currency, int amount)
		{
			if (string.IsNullOrEmpty(currency) || amount < 0) return false;
			Find(currency, true).value += amount;
			return Changed();
		}

		public bool DecreaseCurrency(Enum currency, int amount) { return DecreaseCurrency(currency.ToString(), amount); }

		public bool DecreaseCurrency(GameElementData element) { return element != null && DecreaseCurrency(element.key, element.value); }

		/// <summary>Takes amount away; nothing changes (false) when there is not enough.</summary>
		public bool DecreaseCurrency(string currency, int amount)
		{
			if (string.IsNullOrEmpty(currency) || amount < 0) return false;
			var c = Find(currency, false);
			int have = c != null ? c.value : 0;
			if (have < amount) return false;
			if (amount == 0) return true;
			c.value -= amount;
			return Changed();
		}

		/// <summary>Whether every currency cost of the list is covered.</summary>
		public bool CanAfford(IEnumerable<GameElementData> costs)
		{
			return costs.Where(IsCurrency).GroupBy(c => c.key).All(g => GetCurrencyAmount(g.Key) >= g.Sum(c => c.value));
		}

		/// <summary>Takes every currency cost of the list, or nothing at all when one is not covered.</summary>
		public bool Pay(IEnumerable<GameElementData> costs)
		{
			var list = costs.Where(IsCurrency).ToList();
			if (!CanAfford(list)) return false;
			foreach (var c in list) Find(c.key, true).value -= c.value;
			return Changed();
		}

		internal static bool IsCurrency(GameElementData e) { return e != null && (e.type == GameElementType.Currency || e.type == GameElementType.Virtual); }

		bool Changed()
		{
			bool saved = Save();
			updateCurrencySignal.Dispatch((CurrencyStateData)_data.Clone());
			return saved;
		}
	}

	// ---- progress and levels ----

	[Serializable]
	public class ProgressStateData : StateData<ProgressStateData>
	{
		/// <summary>The highest level number won.</summary>
		public int maxLevel;
		/// <summary>Progress values (collectibles and counters) as State elements.</summary>
		public List<GameElementData> progress = new List<GameElementData>();
		public override string GetStateName() { return "progressState"; }
	}

	public class ProgressStateModel : StateModel<ProgressStateData>
	{
		public int GetMaxLevel() { return _data.maxLevel; }

		/// <summary>Raises the highest level won; a lower level changes nothing.</summary>
		public bool SetMaxLevel(int level)
		{
			if (level <= _data.maxLevel) return false;
			_data.maxLevel = level;
			return Save();
		}

		/// <summary>A copy of the progress value of that key (0 when none).</summary>
		public GameElementData GetProgress(string key)
		{
			var p = _data.progress.FirstOrDefault(x => x.key == key);
			return new GameElementData(GameElementType.State, key, p != null ? p.value : 0);
		}

		public bool SetProgress(string key, int value)
		{
			var p = _data.progress.FirstOrDefault(x => x.key == key);
			if (p == null) _data.progress.Add(p = new GameElementData(GameElementType.State, key, 0));
			p.value = value;
			return Save();
		}

		public bool IncreaseProgress(string key, int amount) { return SetProgress(key, GetProgress(key).value + amount); }
	}

	/// <summary>What is kept of a level: its best score, its status and its progress values (stars...).</summary>
	[Serializable]
	public class LevelStateData
	{
		public string id = string.Empty;
		public int score;
		public MatchStatus status = MatchStatus.Ready;
		public List<GameElementData> progress = new List<GameElementData>();

		public LevelStateData Clone()
		{
			return new LevelStateData { id = id, score = score, status = status, progress = progress.Clone() };
		}

		public GameElementData GetProgress(string key)
		{
			var p = progress.FirstOrDefault(x => x.key == key);
			return new GameElementData(GameElementType.State, key, p != null ? p.value : 0);
		}

		public void SetProgress(string key, int value)
		{
			var p = progress.FirstOrDefault(x => x.key == key);
			if (p == null) progress.Add(p = new GameElementData(GameElementType.State, key, 0));
			p.value = value;
		}
	}

	[Serializable]
	public class LevelsStateData : StateData<LevelsStateData>
	{
		public List<LevelStateData> levels = new List<LevelStateData>();
		public override string GetStateName() { return "levelState"; }
	}

	public class LevelStateModel : StateModel<LevelsStateData>
	{
		/// <summary>A copy of the level's state; a level never played has a Ready state with no progress.</summary>
		public LevelStateData GetLevel(string levelId)
		{
			var level = _data.levels.FirstOrDefault(l => l.id == levelId);
			return level != null ? level.Clone() : new LevelStateData { id = levelId };
		}

		public List<LevelStateData> GetAllLevels() { return _data.levels.Select(l => l.Clone()).ToList(); }

		public GameElementData GetLevelProgress(string levelId, Enum key) { return GetLevelProgress(levelId, key.ToString()); }

		public GameElementData GetLevelProgress(string levelId, string key) { return GetLevel(levelId).GetProgress(key); }

		/// <summary>Replaces the level's state with a copy of the given one.</summary>
		public bool SetLevel(LevelStateData level)
		{
			_data.levels.RemoveAll(l => l.id == level.id);
			_data.levels.Add(level.Clone());
			return Save();
		}
	}

	// ---- match ----

	public enum MatchStatus
	{
		Ready,
		Playing,
		Pause,
		Won,
		Lost
	}

	/// <summary>The match being played: its level, status, score, progress values and the currency earned in it.</summary>
	[Serializable]
	public class MatchStateData : StateData<MatchStateData>
	{
		public string levelId = string.Empty;
		public MatchStatus status = MatchStatus.Ready;
		public int score;
		public List<GameElementData> progress = new List<GameElementData>();
		/// <summary>Progress keys whose level value keeps the highest result rather than the last.</summary>
		public List<string> keepHighest = new List<string>();
		public List<GameElementData> currencyEarned = new List<GameElementData>();
		public override string GetStateName() { return "matchState"; }
	}

	/// <summary>Dispatched with the level number the first time that level is won.</summary>
	public class FirstWinInLevelSignal : Signal<int> { }

	public class MatchStateModel : StateModel<MatchStateData>
	{
		[Inject]
		public LevelStateModel levelStateModel { get; set; }

		[Inject]
		public ProgressStateModel progressStateModel { get; set; }

		[Inject]
		public CurrencyStateModel currencyStateModel { get; set; }

		[Inject]
		public FirstWinInLevelSignal firstWinInLevelSignal { get; set; }

		public MatchStatus MatchStatus { get { return _data.status; } }

		/// <summary>The level id of the current (or last) match.</summary>
		public string GetLevel() { return _data.levelId; }

		/// <summary>Starts a new match in the level: a playing match with no score, progress or earnings yet.</summary>
		public void StartMatchInLevel(string levelId)
		{
			_data = new MatchStateData { levelId = levelId, status = MatchStatus.Playing };
			Save();
		}

		/// <summary>Starts a match in the level of that number (level ids are their numbers).</summary>
		public void StartMatchInLevel(int levelNumber) { StartMatchInLevel(levelNumber.ToString(CultureInfo.InvariantCulture)); }

		public void SetScore(int score)
		{
			_data.score = score;
			Save();
		}

		/// <summary>Records a progress value of the match; keepHighest makes the level keep its best value when the match is won.</summary>
		public void SetProgress(Enum key, int value, bool keepHighest)
		{
			var name = key.ToString();
			var p = _data.progress.FirstOrDefault(x => x.key == name);
			if (p == null) _data.progress.Add(p = new GameElementData(GameElementType.State, name, 0));
			p.value = value;
			_data.keepHighest.Remove(name);
			if (keepHighest) _data.keepHighest.Add(name);
			Save();
		}

		/// <summary>Adds currency earned in the match; it is credited when the match is won.</summary>
		public void IncreaseCurrencyEarned(Enum currency, int amount)
		{
			var name = currency.ToString();
			var c = _data.currencyEarned.FirstOrDefault(x => x.key == name);
			if (c == null) _data.currencyEarned.Add(c = new GameElementData(GameElementType.Currency, name, 0));
			c.value += amount;
			Save();
		}

		/// <summary>
		/// Ends the match with that status. A won match is written to its level (best score, progress
		/// values, Won), raises the highest level won, credits the currency earned and, on the level's
		/// first win, dispatches FirstWinInLevelSignal. A lost match marks a level never won as Lost.
		/// Ready only resets the match.
		/// </summary>
		public void EndMatch(MatchStatus status)
		{
			bool wasPlaying = _data.status == MatchStatus.Playing || _data.status == MatchStatus.Pause;
			_data.status = status;
			if (status == MatchStatus.Playing || status == MatchStatus.Pause || !wasPlaying || string.IsNullOrEmpty(_data.levelId))
			{
				Save();
				return;
			}
			if (status == MatchStatus.Won || status == MatchStatus.Lost)
			{
				var level = levelStateModel.GetLevel(_data.levelId);
				bool firstWin = status == MatchStatus.Won && level.status != MatchStatus.Won;
				if (status == MatchStatus.Won)
				{
					level.status = MatchStatus.Won;
					level.score = Math.Max(level.score, _data.score);
					foreach (var p in _data.progress)
					{
						int old = level.GetProgress(p.key).value;
						level.SetProgress(p.key, _data.keepHighest.Contains(p.key) ? Math.Max(old, p.value) : p.value);
					}
					foreach (var c in _data.currencyEarned) currencyStateModel.IncreaseCurrency(c.key, c.value);
				}
				else if (level.status != MatchStatus.Won)
				{
					level.status = MatchStatus.Lost;
				}
				levelStateModel.SetLevel(level);
				int number;
				bool numbered = int.TryParse(_data.levelId, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
				if (status == MatchStatus.Won && numbered) progressStateModel.SetMaxLevel(number);
				Save();
				if (firstWin) firstWinInLevelSignal.Dispatch(numbered ? number : levelStateModel.GetAllLevels().Count(l => l.status == MatchStatus.Won));
				return;
			}
			Save();
		}
	}

	// ---- settings ----

	[Serializable]
	public class SettingsStateData : StateData<SettingsStateData>
	{
		public bool noAds;
		public override string GetStateName() { return "settingsState"; }
	}

	public class SettingsStateModel : StateModel<SettingsStateData>
	{
		public bool IsNoAds() { return _data.noAds; }

		public bool SetNoAds(bool noAds)
		{
			_data.noAds = noAds;
			return Save();
		}
	}

	// ---- social ----

	[Serializable]
	public class SocialStateData : StateData<SocialStateData>
	{
		public string playerId = string.Empty;
		public string playerName = string.Empty;
		public string facebookId = string.Empty;
		public string profileImageUrl = string.Empty;
		public override string GetStateName() { return "socialState"; }
	}

	public class SocialStateModel : StateModel<SocialStateData>
	{
		/// <summary>A copy of the social data.</summary>
		public SocialStateData GetState() { return GetData(); }

		public string GetPlayerId() { return _data.playerId; }
		public string GetPlayerName() { return _data.playerName; }

		/// <summary>The player's picture, as an asset whose value is its url.</summary>
		public AssetData GetProfileImage() { return new AssetData("profileImage", _data.profileImageUrl); }

		public bool SetPlayerName(string name) { _data.playerName = name ?? string.Empty; return Save(); }
	}

	// ---- rewards ----

	/// <summary>How often a reward item of a reward config was claimed, and when last.</summary>
	[Serializable]
	public class ClaimedRewardData
	{
		public string rewardConfigId = string.Empty;
		public string rewardItemId = string.Empty;
		public int count;
		public string lastClaimTime = string.Empty;
	}

	[Serializable]
	public class RewardStateData : StateData<RewardStateData>
	{
		public List<ClaimedRewardData> claimed = new List<ClaimedRewardData>();
		public override string GetStateName() { return "rewardState"; }
	}

	public class RewardStateModel : StateModel<RewardStateData>
	{
		public bool ClaimReward(string rewardConfigId, string rewardItemId)
		{
			var c = _data.claimed.FirstOrDefault(x => x.rewardConfigId == rewardConfigId && x.rewardItemId == rewardItemId);
			if (c == null) _data.claimed.Add(c = new ClaimedRewardData { rewardConfigId = rewardConfigId, rewardItemId = rewardItemId });
			c.count++;
			c.lastClaimTime = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			return Save();
		}
	}

	// ---- rate us ----

	[Serializable]
	public class RateUsStateData : StateData<RateUsStateData>
	{
		public override string GetStateName() { return "rateUsState"; }
	}

	public class RateUsStateModel : StateModel<RateUsStateData>
	{
	}

	// ---- friends, their scores and requests (filled by the social sync) ----

	/// <summary>A friend: player id, name, picture url and highest level reached.</summary>
	[Serializable]
	public class RelationshipStateData
	{
		public string id = string.Empty;
		public string name = string.Empty;
		public string image = string.Empty;
		public int maxLevel;
	}

	[Serializable]
	public class RelationshipsStateData : StateData<RelationshipsStateData>
	{
		public List<RelationshipStateData> relationships = new List<RelationshipStateData>();
		public override string GetStateName() { return "relationshipState"; }
	}

	public class RelationshipStateModel : StateModel<RelationshipsStateData>
	{
		RelationshipStateData Find(string id) { return _data.relationships.FirstOrDefault(r => r.id == id); }

		public List<RelationshipStateData> GetAllSharedState() { return ((RelationshipsStateData)_data.Clone()).relationships; }

		/// <summary>The friend's name; throws for a player who is not a friend.</summary>
		public string GetFriendName(string id) { return Friend(id).name; }
		public string GetFriendImage(string id) { return Friend(id).image; }
		public int GetFriendMaxLevel(string id) { return Friend(id).maxLevel; }

		RelationshipStateData Friend(string id)
		{
			var r = Find(id);
			if (r == null) throw new KeyNotFoundException("No friend with id " + id);
			return r;
		}
	}

	/// <summary>A player's score.</summary>
	[Serializable]
	public class ScoreData
	{
		public string playerId = string.Empty;
		public int score;
	}

	/// <summary>The friends' scores of one level (id is the level number).</summary>
	[Serializable]
	public class RelationshipScoreStateData
	{
		public string id = string.Empty;
		public List<ScoreData> scores = new List<ScoreData>();
	}

	[Serializable]
	public class RelationshipScoresStateData : StateData<RelationshipScoresStateData>
	{
		public List<RelationshipScoreStateData> levels = new List<RelationshipScoreStateData>();
		public override string GetStateName() { return "relationshipScoreState"; }
	}

	public class RelationshipScoreStateModel : StateModel<RelationshipScoresStateData>
	{
		/// <summary>A copy of the friends' scores of the level, or null when none are known.</summary>
		public RelationshipScoreStateData GetSharedStateItem(string levelId)
		{
			var item = _data.levels.FirstOrDefault(l => l.id == levelId);
			return item != null ? JsonCopy.Of(item) : null;
		}
	}

	public enum RequestStatus
	{
		None,
		Received,
		Claimed
	}

	/// <summary>A request between players (a life asked for or sent).</summary>
	[Serializable]
	public class RequestStateData
	{
		public string id = string.Empty;
		public string sender = string.Empty;
		public string receiver = string.Empty;
		public RequestType type;
		public RequestStatus status;
	}

	[Serializable]
	public class RequestsStateData : StateData<RequestsStateData>
	{
		public List<RequestStateData> requests = new List<RequestStateData>();
		public override string GetStateName() { return "requestState"; }
	}

	public class RequestStateModel : StateModel<RequestsStateData>
	{
		public List<RequestStateData> GetAllSharedState() { return ((RequestsStateData)_data.Clone()).requests; }

		/// <summary>Marks a new request as seen.</summary>
		public bool MarkReceivedRequest(string id) { return SetStatus(id, RequestStatus.Received); }

		/// <summary>Marks a request as claimed; it no longer shows among the received ones.</summary>
		public bool ClaimReceivedRequest(string id) { return SetStatus(id, RequestStatus.Claimed); }

		bool SetStatus(string id, RequestStatus status)
		{
			var r = _data.requests.FirstOrDefault(x => x.id == id);
			if (r == null) return false;
			r.status = status;
			return Save();
		}
	}

	// ---- events ----

	/// <summary>An event the player takes part in, with the score made in it.</summary>
	[Serializable]
	public class EventStateData
	{
		public string id = string.Empty;
		public int score;

		public override string ToString() { return "[EventStateData id=" + id + " score=" + score + "]"; }
	}

	[Serializable]
	public class EventsStateData : StateData<EventsStateData>
	{
		public List<EventStateData> events = new List<EventStateData>();
		public override string GetStateName() { return "eventState"; }
	}

	public class EventStateModel : StateModel<EventsStateData>
	{
	}

	// ---- achievements ----

	/// <summary>The progress of one achievement.</summary>
	[Serializable]
	public class AchievementTrackerData
	{
		public string id = string.Empty;
		public int progress;
		public bool isDone;
	}
}
