// Stand-in for the events (tournaments) server: there is none, so there are no events. Registering
// and leaderboard queries are rejected; an event score update is kept locally only.
using System;
using System.Collections.Generic;
using RSG;
using UnityEngine;

namespace TabTale
{
	public class EventLeaderboardData
	{
		public int rank;
		public List<ScoreData> leaderboardData = new List<ScoreData>();
	}

	public class EventSystemService
	{
		readonly Dictionary<string, int> _scores = new Dictionary<string, int>();

		public List<EventStateData> GetCurrentEvents() { return new List<EventStateData>(); }

		public bool HaveAvailableEvents() { return false; }

		public void UpdateEventScore(string eventId, int score)
		{
			_scores[eventId] = score;
			Debug.Log("Event " + eventId + " score " + score + " kept locally, no server");
		}

		public IPromise<EventStateData> RegisterToEvent(string eventId)
		{
			return Promise<EventStateData>.Rejected(new Exception("No events server: cannot register to " + eventId));
		}

		public IPromise<EventLeaderboardData> GetTopLeaderboard(string eventId)
		{
			return Promise<EventLeaderboardData>.Rejected(new Exception("No events server: no leaderboard for " + eventId));
		}

		public IPromise<EventLeaderboardData> GetRankAndNeighbours(string eventId)
		{
			return Promise<EventLeaderboardData>.Rejected(new Exception("No events server: no rank for " + eventId));
		}
	}

	public static class EnumerableStringExtensions
	{
		/// <summary>The items as text, comma separated in brackets.</summary>
		public static string ArrayString<T>(this IEnumerable<T> items)
		{
			return items == null ? "null" : "[" + string.Join(", ", items) + "]";
		}
	}
}
