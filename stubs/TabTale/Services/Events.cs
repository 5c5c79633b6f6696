// Stand-in for the events (tournaments) server: there is none, so there are no events. Registering
// and leaderboard queries are rejected; an event score update is kept locally only. Only a test may
// add to Events, playing the server's part: the events the player then takes part in.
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

		/// <summary>Test switch: the events the player takes part in; none, as there is no server.</summary>
		public List<EventStateData> Events { get; } = new List<EventStateData>();

		public List<EventStateData> GetCurrentEvents() { return new List<EventStateData>(Events); }

		public bool HaveAvailableEvents() { return Events.Count > 0; }

		public void UpdateEventScore(string eventId, int score)
		{
			_scores[eventId] = score;
			foreach (var e in Events) if (e.id == eventId) e.score = score;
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
