/*
 * Stores per-achievement progress as two parallel lists that are serialized, plus a JSON-ignored
 * dictionary rebuilt from them for lookup. The model reads and creates entries through that
 * dictionary. It appends every new entry to all three collections so they stay aligned, then saves
 * immediately.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TabTale
{
    public class AchievementStateData : IStateData
    {
        /// <summary>
        /// Lookup cache only; because it is not serialized, it stays empty after loading until
        /// Initialize runs.
        /// </summary>
        [JsonIgnore] public Dictionary<String, AchievementTrackerData> achievements = new Dictionary<string, AchievementTrackerData>();
        public List<string> achievementKeys = new List<string>();
        public List<AchievementTrackerData> achievementValues = new List<AchievementTrackerData>();

        public AchievementStateData()
        {
        }

        /// <summary>
        /// Rebuilds the dictionary by pairing achievementKeys[i] with achievementValues[i];
        /// achievementValues must be at least as long as the keys, and a repeated key keeps its
        /// last value.
        /// </summary>
        public void Initialize()
        {
            achievements.Clear();
			for(int i = 0, cnt = achievementKeys.Count; i < cnt; i++)
			{
				string key = achievementKeys[i];
				AchievementTrackerData value = achievementValues[i];
				achievements[key] = value;
			}
        }

        public string GetStateName()
        {
            return "achievementState";
        }

        public string ToLogString()
        {
            return string.Format("[achievements={0}]", achievements);
        }

        /// <summary>
        /// Refreshes the dictionary first, then copies each collection; the copy holds the same
        /// AchievementTrackerData objects, so a change to an entry shows in both.
        /// </summary>
        public IStateData Clone()
        {
            Initialize();
            var res = new AchievementStateData();
            res.achievementKeys = new List<string>(this.achievementKeys);
            res.achievementValues = new List<AchievementTrackerData>(this.achievementValues);
            res.achievements = new Dictionary<string, AchievementTrackerData>(this.achievements);
            return res;
        }
    }

    public class AchievementStateModel : StateModel<AchievementStateData>
    {

        /// <summary>
        /// Returns the stored entry, or creates and saves a zero-progress, not-done entry on first
        /// request. The returned object is the one kept in _data, so changes to it are written by
        /// the next Save.
        /// </summary>
        public AchievementTrackerData GetAchievementTrackerData(string achievementConfigId)
        {
            AchievementTrackerData data = null;
            if (_data.achievements.TryGetValue(achievementConfigId, out data))
            {
                return data;
            }

            data = new AchievementTrackerData();
            data.id = achievementConfigId;
            data.progress = 0;
            data.isDone = false;

            _data.achievements.Add(achievementConfigId, data);
            _data.achievementKeys.Add(achievementConfigId);
            _data.achievementValues.Add(data);
            Save();
            return data;
        }

        public bool SaveAchievementProgress()
        {
            return Save();
        }

        /// <summary>
        /// Unlike GetAchievementTrackerData, these lookups never create an entry; an unknown id
        /// reads as 0 here and as false in GetAchievementStatus.
        /// </summary>
        public int GetAchievementProgress(string achievementConfigId)
        {
            AchievementTrackerData data = null;
            if (_data.achievements.TryGetValue(achievementConfigId, out data))
            {
                return data.progress;
            }

            return 0;
        }

        public bool GetAchievementStatus(string achievementConfigId)
        {
            AchievementTrackerData data = null;
            if (_data.achievements.TryGetValue(achievementConfigId, out data))
            {
                return data.isDone;
            }

            return false;
        }
    }
}
