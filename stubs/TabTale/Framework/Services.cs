// Stand-in for the maker's game framework: sound layers, the network check, local time, energy
// (lives) charged over time, the daily reward and achievements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public enum SoundLayer
	{
		Main,
		Music
	}

	/// <summary>
	/// Plays clips (Resources/Sounds/&lt;name&gt;) on layers of audio sources. A layer's mute setting is
	/// kept in PlayerPrefs; muting all layers for a while (during an ad) leaves the settings alone.
	/// </summary>
	public class SoundManager : MonoBehaviour
	{
		public const string ObjectName = "SoundManagerPlayer";
		public const string MutePrefix = "SoundManager.Muted.";
		public string clipFolder = "Sounds";

		readonly Dictionary<SoundLayer, List<AudioSource>> _sources = new Dictionary<SoundLayer, List<AudioSource>>();
		readonly HashSet<SoundLayer> _paused = new HashSet<SoundLayer>();
		bool _allMuted;
		static readonly System.Random s_random = new System.Random();

		static IEnumerable<SoundLayer> Layers { get { return Enum.GetValues(typeof(SoundLayer)).Cast<SoundLayer>(); } }

		/// <summary>Plays the clip; a Music clip replaces the music playing.</summary>
		public AudioSource PlaySound(string clipName, SoundLayer layer = SoundLayer.Main, bool loop = false)
		{
			if (string.IsNullOrEmpty(clipName)) return null;
			if (layer == SoundLayer.Music) StopSoundLayer(SoundLayer.Music);
			var clip = Resources.Load<AudioClip>(clipFolder + "/" + clipName);
			if (clip == null)
			{
				Debug.LogWarning("SoundManager: no clip " + clipName);
				return null;
			}
			var source = FreeSource(layer);
			source.clip = clip;
			source.loop = loop;
			source.mute = IsMutedNow(layer);
			source.Play();
			if (_paused.Contains(layer)) source.Pause();
			return source;
		}

		/// <summary>Plays one of the clips, picked at random.</summary>
		public AudioSource PlaySound(IList<string> clipNames, SoundLayer layer = SoundLayer.Main, bool loop = false)
		{
			if (clipNames == null || clipNames.Count == 0) return null;
			return PlaySound(clipNames[s_random.Next(clipNames.Count)], layer, loop);
		}

		public void StopSound(string clipName, SoundLayer layer = SoundLayer.Main)
		{
			foreach (var s in Sources(layer).Where(s => s.clip != null && s.clip.name == clipName)) s.Stop();
		}

		/// <summary>Stops whichever of the clips plays.</summary>
		public void StopSound(IList<string> clipNames, SoundLayer layer = SoundLayer.Main)
		{
			if (clipNames == null) return;
			foreach (var name in clipNames) StopSound(name, layer);
		}

		public bool IsClipPlaying(string clipName, SoundLayer layer = SoundLayer.Main)
		{
			return Sources(layer).Any(s => s.isPlaying && s.clip != null && s.clip.name == clipName);
		}

		public void StopSoundLayer(SoundLayer layer)
		{
			foreach (var s in Sources(layer)) s.Stop();
			_paused.Remove(layer);
		}

		public void PauseSoundLayer(SoundLayer layer)
		{
			_paused.Add(layer);
			foreach (var s in Sources(layer).Where(s => s.isPlaying)) s.Pause();
		}

		public void UnPauseSoundLayer(SoundLayer layer)
		{
			if (!_paused.Remove(layer)) return;
			foreach (var s in Sources(layer).Where(s => s.clip != null)) s.UnPause();
		}

		/// <summary>Whether the player muted the layer (a setting kept across runs).</summary>
		public bool IsLayerMuted(SoundLayer layer) { return PlayerPrefs.GetInt(MutePrefix + layer, 0) != 0; }

		public void MuteSoundLayer(SoundLayer layer) { SetLayerMuted(layer, true); }

		public void UnMuteSoundLayer(SoundLayer layer) { SetLayerMuted(layer, false); }

		/// <summary>Silences every layer until UnMuteAllLayers; save makes it the players' setting of each layer.</summary>
		public void MuteAllLayers(bool save = false)
		{
			if (save) foreach (var layer in Layers) SetLayerMuted(layer, true);
			_allMuted = true;
			Apply();
		}

		/// <summary>Lifts MuteAllLayers; keepSettings leaves muted the layers the player muted, else every layer is unmuted and saved so.</summary>
		public void UnMuteAllLayers(bool keepSettings = false)
		{
			_allMuted = false;
			if (!keepSettings) foreach (var layer in Layers) SetLayerMuted(layer, false);
			Apply();
		}

		void SetLayerMuted(SoundLayer layer, bool muted)
		{
			PlayerPrefs.SetInt(MutePrefix + layer, muted ? 1 : 0);
			PlayerPrefs.Save();
			Apply();
		}

		bool IsMutedNow(SoundLayer layer) { return _allMuted || IsLayerMuted(layer); }

		void Apply()
		{
			foreach (var layer in Layers)
				foreach (var s in Sources(layer)) s.mute = IsMutedNow(layer);
		}

		List<AudioSource> Sources(SoundLayer layer)
		{
			List<AudioSource> list;
			if (!_sources.TryGetValue(layer, out list)) _sources[layer] = list = new List<AudioSource>();
			list.RemoveAll(s => s == null);
			return list;
		}

		/// <summary>A source of the layer not playing a loop (a one-shot clip is replaced), else a new one.</summary>
		AudioSource FreeSource(SoundLayer layer)
		{
			var list = Sources(layer);
			var free = list.FirstOrDefault(s => !s.isPlaying) ?? list.FirstOrDefault(s => !s.loop);
			if (free != null)
			{
				free.Stop();
				return free;
			}
			var source = gameObject.AddComponent<AudioSource>();
			source.playOnAwake = false;
			list.Add(source);
			return source;
		}
	}

	/// <summary>Whether the device is online (from the engine's reachability) and the no-connection message.</summary>
	public class NetworkCheck
	{
		[Inject]
		public IGeneralDialogService generalDialogService { get; set; }

		/// <summary>Test switch: this machine has no network, so only a test may set it online.</summary>
		public bool Online { get; set; }

		public bool HasInternetConnection()
		{
			return Online || Application.internetReachability != NetworkReachability.NotReachable;
		}

		public void ShowNoConnectionPopup()
		{
			generalDialogService.ShowDialog("No Internet Connection", "Please check your internet connection and try again.", "OK");
		}
	}

	/// <summary>The time used for daily and timed features: the device's clock.</summary>
	public class ServerTime
	{
		public DateTime GetLocalTime() { return DateTime.Now; }
	}

	// ---- energy ----

	[Serializable]
	public class EnergyStateData : StateData<EnergyStateData>
	{
		/// <summary>-1 until the first use, which fills the energy.</summary>
		public int energy = -1;
		/// <summary>When the charge in progress started (UTC, round-trip format).</summary>
		public string chargeStartTime = string.Empty;
		public override string GetStateName() { return "energyState"; }
	}

	public class EnergyStateModel : StateModel<EnergyStateData>
	{
		public int Energy { get { return _data.energy; } }

		public DateTime ChargeStart
		{
			get
			{
				DateTime t;
				return DateTime.TryParse(_data.chargeStartTime, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out t) ? t : DateTime.UtcNow;
			}
		}

		public bool Set(int energy, DateTime chargeStart)
		{
			_data.energy = energy;
			_data.chargeStartTime = chargeStart.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
			return Save();
		}
	}

	/// <summary>Dispatched when the energy gets full.</summary>
	public class EnergyChargeCompleteSignal : Signal { }

	/// <summary>
	/// Lives: consumed by play, one charged back every EnergyChargeSeconds (general parameters
	/// "maxEnergy", default 5, and "energyChargeSeconds", default 1800) up to MaxEnergy.
	/// </summary>
	public class EnergySystemService
	{
		[Inject] public EnergyStateModel energyStateModel { get; set; }
		[Inject] public GeneralParameterConfigModel generalParameterConfigModel { get; set; }
		[Inject] public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

		static EnergySystemService s_current;
		static bool s_ticking;

		[PostConstruct]
		public void Initialize()
		{
			s_current = this;
			Refresh();
			if (!s_ticking)
			{
				s_ticking = true;
				GameApplication.Instance.RoutineRunner.StartCoroutine(Tick());
			}
		}

		public int MaxEnergy { get { return Math.Max(1, generalParameterConfigModel.GetInt("maxEnergy", 5)); } }

		public float EnergyChargeSeconds { get { return Math.Max(1f, generalParameterConfigModel.GetFloat("energyChargeSeconds", 1800f)); } }

		public int Energy { get { Refresh(); return energyStateModel.Energy; } }

		public bool IsEnergyFull { get { return Energy >= MaxEnergy; } }

		/// <summary>Takes energy; nothing changes (false) when there is not enough.</summary>
		public bool ConsumeEnergy(int amount = 1)
		{
			int energy = Energy;
			if (amount < 0 || energy < amount) return false;
			// Charging starts when the energy drops below full.
			var start = energy >= MaxEnergy ? DateTime.UtcNow : energyStateModel.ChargeStart;
			return energyStateModel.Set(energy - amount, start);
		}

		/// <summary>Adds energy up to MaxEnergy; notify dispatches EnergyChargeCompleteSignal when that fills it.</summary>
		public bool ChargeEnergy(int amount, bool notify = true)
		{
			int energy = Energy;
			if (amount <= 0) return false;
			int charged = Math.Min(MaxEnergy, energy + amount);
			bool full = charged >= MaxEnergy && energy < MaxEnergy;
			bool saved = energyStateModel.Set(Math.Max(charged, energy), full ? DateTime.UtcNow : energyStateModel.ChargeStart);
			if (full && notify) energyChargeCompleteSignal.Dispatch();
			return saved;
		}

		/// <summary>Adds the charges due since the charge in progress started.</summary>
		public void Refresh()
		{
			if (energyStateModel.Energy < 0)
			{
				energyStateModel.Set(MaxEnergy, DateTime.UtcNow);
				return;
			}
			int energy = energyStateModel.Energy;
			if (energy >= MaxEnergy) return;
			var elapsed = (DateTime.UtcNow - energyStateModel.ChargeStart).TotalSeconds;
			int due = (int)Math.Floor(elapsed / EnergyChargeSeconds);
			if (due <= 0) return;
			int charged = Math.Min(MaxEnergy, energy + due);
			var start = charged >= MaxEnergy ? DateTime.UtcNow : energyStateModel.ChargeStart.AddSeconds(due * EnergyChargeSeconds);
			energyStateModel.Set(charged, start);
			if (charged >= MaxEnergy) energyChargeCompleteSignal.Dispatch();
		}

		static IEnumerator Tick()
		{
			while (true)
			{
				yield return new WaitForSecondsRealtime(1f);
				if (s_current != null) s_current.Refresh();
			}
		}
	}

	// ---- daily reward ----

	[Serializable]
	public class DailyRewardStateData : StateData<DailyRewardStateData>
	{
		/// <summary>The local date of the last reward given (yyyy-MM-dd).</summary>
		public string lastRewardDate = string.Empty;
		/// <summary>Days in a row a reward was given.</summary>
		public int streak;
		public override string GetStateName() { return "dailyRewardState"; }
	}

	public class DailyRewardStateModel : StateModel<DailyRewardStateData>
	{
		public string LastRewardDate { get { return _data.lastRewardDate; } }
		public int Streak { get { return _data.streak; } }

		public bool SetReward(string date, int streak)
		{
			_data.lastRewardDate = date;
			_data.streak = streak;
			return Save();
		}
	}

	/// <summary>The reward given today: which day in a row it is and what it gave.</summary>
	public class DailyRewardData
	{
		public int day;
		public RewardItemConfigData reward;
	}

	/// <summary>
	/// Gives one reward a day: the reward items of rewardConfigId are the rewards of the days in a row
	/// (the first again after the last); the popup at popupPath is opened with a DailyRewardData.
	/// </summary>
	public class DailyRewardManager : GameView
	{
		public string rewardConfigId = "DailyReward";
		public string popupPath = "Prefabs/Popup/Map/DailyRewardPopUp";

		[Inject] public DailyRewardStateModel dailyRewardStateModel { get; set; }
		[Inject] public RewardService rewardService { get; set; }
		[Inject] public ServerTime serverTime { get; set; }
		[Inject] public IModalityManager modalityManager { get; set; }

		string Today { get { return serverTime.GetLocalTime().ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); } }

		public bool IsAvailable()
		{
			return dailyRewardStateModel.LastRewardDate != Today && rewardService.RewardsList(rewardConfigId).Count > 0;
		}

		/// <summary>Gives today's reward and shows it, when it was not given yet today.</summary>
		public DailyRewardData ShowRewardIfAvailable()
		{
			if (!IsAvailable()) return null;
			var rewards = rewardService.RewardsList(rewardConfigId);
			string yesterday = serverTime.GetLocalTime().AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			int day = dailyRewardStateModel.LastRewardDate == yesterday ? dailyRewardStateModel.Streak + 1 : 1;
			var data = new DailyRewardData { day = day, reward = rewards[(day - 1) % rewards.Count] };
			dailyRewardStateModel.SetReward(Today, day);
			rewardService.CollectRewardItem(data.reward);
			modalityManager.Add(new AppModalHandle<DailyRewardData>(popupPath, data, IModalMaskType.NonMasked), true, true);
			return data;
		}
	}

	// ---- achievements ----

	/// <summary>The game's achievement state, by achievement id.</summary>
	public interface IAchievementStateModel
	{
		AchievementTrackerData GetAchievementTrackerData(string achievementConfigId);
		bool SaveAchievementProgress();
		int GetAchievementProgress(string achievementConfigId);
		bool GetAchievementStatus(string achievementConfigId);
	}

	/// <summary>Moves achievements on: progress towards the config's target, done once it is reached.</summary>
	public class AchievementTracker
	{
		[Inject] public IInjectionBinder injectionBinder { get; set; }
		[Inject] public AchievementsConfigModel achievementsConfigModel { get; set; }

		static List<Type> s_candidates;
		IAchievementStateModel _model;

		/// <summary>
		/// The achievement state model the context binds: the bound type that implements
		/// IAchievementStateModel, else the one with its methods (GetAchievementTrackerData...).
		/// </summary>
		public IAchievementStateModel Model
		{
			get
			{
				if (_model != null) return _model;
				if (injectionBinder.GetBinding(typeof(IAchievementStateModel)) != null)
					return _model = (IAchievementStateModel)injectionBinder.GetInstance(typeof(IAchievementStateModel));
				if (s_candidates == null) s_candidates = FindModelTypes();
				var type = s_candidates.FirstOrDefault(t => injectionBinder.GetBinding(t) != null);
				if (type == null)
				{
					Debug.LogError("AchievementTracker: the context binds no achievement state model");
					return null;
				}
				var model = injectionBinder.GetInstance(type);
				return _model = model as IAchievementStateModel ?? new AchievementStateModelAdapter(model);
			}
		}

		static List<Type> FindModelTypes()
		{
			var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
				.Where(t => t.IsClass && !t.IsAbstract && t != typeof(AchievementStateModelAdapter)).ToList();
			return types.Where(t => typeof(IAchievementStateModel).IsAssignableFrom(t))
				.Concat(types.Where(t => { var m = t.GetMethod("GetAchievementTrackerData", new[] { typeof(string) }); return m != null && m.ReturnType == typeof(AchievementTrackerData); }))
				.Distinct().ToList();
		}

		/// <summary>Calls a model's achievement methods by their names, for a model that does not declare the interface.</summary>
		class AchievementStateModelAdapter : IAchievementStateModel
		{
			readonly object _target;
			public AchievementStateModelAdapter(object target) { _target = target; }
			object Call(string name, params object[] args) { return _target.GetType().GetMethod(name, args.Select(a => a.GetType()).ToArray()).Invoke(_target, args); }
			public AchievementTrackerData GetAchievementTrackerData(string id) { return (AchievementTrackerData)Call("GetAchievementTrackerData", id); }
			public bool SaveAchievementProgress() { return (bool)Call("SaveAchievementProgress"); }
			public int GetAchievementProgress(string id) { return (int)Call("GetAchievementProgress", id); }
			public bool GetAchievementStatus(string id) { return (bool)Call("GetAchievementStatus", id); }
		}

		/// <summary>Adds progress; answers true when this completes the achievement.</summary>
		public bool Track(string id, int amount)
		{
			var model = Model;
			if (model == null) return false;
			var data = model.GetAchievementTrackerData(id);
			if (data.isDone) return false;
			data.progress += amount;
			var config = achievementsConfigModel.GetAchievement(id);
			if (config != null && data.progress >= config.target) data.isDone = true;
			model.SaveAchievementProgress();
			return data.isDone;
		}

		/// <summary>Completes the achievement; answers true when it was not done before.</summary>
		public bool Complete(string id)
		{
			var model = Model;
			if (model == null) return false;
			var data = model.GetAchievementTrackerData(id);
			if (data.isDone) return false;
			var config = achievementsConfigModel.GetAchievement(id);
			if (config != null) data.progress = Math.Max(data.progress, config.target);
			data.isDone = true;
			model.SaveAchievementProgress();
			return true;
		}

		static IEnumerable<Type> Types(Assembly a)
		{
			try { return a.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}
	}

	/// <summary>The game's entry to achievements: progress, completion and the rewards of the config.</summary>
	public class AchievementManager
	{
		[Inject] public AchievementTracker tracker { get; set; }
		[Inject] public AchievementsConfigModel achievementsConfigModel { get; set; }
		[Inject] public CollectGameElementsSignal collectGameElementsSignal { get; set; }

		public void IncreaseProgress(string id, int amount)
		{
			if (tracker.Track(id, amount)) Completed(id);
		}

		public void Complete(string id)
		{
			if (tracker.Complete(id)) Completed(id);
		}

		void Completed(string id)
		{
			Debug.Log("Achievement done: " + id);
			var config = achievementsConfigModel.GetAchievement(id);
			if (config != null && config.rewards != null && config.rewards.Count > 0) collectGameElementsSignal.Dispatch(config.rewards.Clone());
		}
	}
}
