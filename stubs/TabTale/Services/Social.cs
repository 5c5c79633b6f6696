// Stand-in for the social plug-ins (game-services sign-in, the social network, friends, requests
// between friends, remote pictures): the player is never signed in and has no friends. A sign-in or
// login answers "failed" at once (onAuthenticateEvent(false), SocialNetworkLoginCompletedSignal(false,
// reason)); requests to friends are not sent; refreshing friends finds nobody; no picture is
// fetched. A test answers a login as succeeded by dispatching SocialNetworkLoginCompletedSignal(true, id).
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale
{
	/// <summary>The platform's game services: sign-in, leaderboards, achievements.</summary>
	public interface ISocialService
	{
		event Action<bool> onAuthenticateEvent;
		bool IsAuthenticated { get; }
		void Init();
		void Authenticate();
		void SetPlayerScore(string leaderboardId, long score);
		void ShowLeaderboard();
		void ShowAchievements();
	}

	/// <summary>The social network the player may log in with.</summary>
	public interface ISocialNetworkService
	{
		bool IsLoggedIn { get; }
		string UserId { get; }
		string UserName { get; }
		string Email { get; }
		string PhotoUrl { get; }
		string UserToken { get; }
		void Login();
	}

	/// <summary>A social network login ended: success, and the user id or the failure reason.</summary>
	public class SocialNetworkLoginCompletedSignal : Signal<bool, string> { }

	public class SocialService : ISocialService
	{
		public event Action<bool> onAuthenticateEvent;

		public bool IsAuthenticated { get { return false; } }

		public void Init() { Debug.Log("Social service: not signed in"); }

		public void Authenticate()
		{
			Debug.Log("Social service sign-in: failed, no game services");
			if (onAuthenticateEvent != null) onAuthenticateEvent(false);
		}

		public void SetPlayerScore(string leaderboardId, long score)
		{
			Debug.Log("Social service: score " + score + " for " + leaderboardId + " not sent, not signed in");
		}

		public void ShowLeaderboard() { Debug.Log("Social service: no leaderboard, not signed in"); }

		public void ShowAchievements() { Debug.Log("Social service: no achievements, not signed in"); }
	}

	public class SocialNetworkService : ISocialNetworkService
	{
		[Inject] public SocialNetworkLoginCompletedSignal loginCompletedSignal { get; set; }

		public bool IsLoggedIn { get { return false; } }
		public string UserId { get { return string.Empty; } }
		public string UserName { get { return string.Empty; } }
		public string Email { get { return string.Empty; } }
		public string PhotoUrl { get { return string.Empty; } }
		public string UserToken { get { return string.Empty; } }

		public void Login()
		{
			Debug.Log("Social network login: failed, no social network");
			loginCompletedSignal.Dispatch(false, "no social network");
		}
	}

	/// <summary>Holds the social service's events; the scripts only inject it.</summary>
	public class SocialServiceEvents { }

	public enum SocialNetwork { PlayServices }

	/// <summary>What a player signed in with, to connect the game's server account to it.</summary>
	public class SocialConnectData
	{
		public SocialNetwork network;
		public string email;
		public string photoUrl;
		public string userName;
		public string userId;
		public string userToken;
		public bool initiatedByUser;
	}

	/// <summary>Friends and their scores, from the game's server.</summary>
	public interface ISocialSync
	{
		void RefreshRelationships();
		void RefreshRelationsScores(string level);
		void ConnectToNetwork(SocialConnectData data);
	}

	public class SocialSync : ISocialSync
	{
		[Inject] public SocialNetworkLoginCompletedSignal loginCompletedSignal { get; set; }

		public void RefreshRelationships() { Debug.Log("Social sync: no friends to refresh, not signed in"); }

		public void RefreshRelationsScores(string level)
		{
			Debug.Log("Social sync: no friends' scores for level " + level + ", not signed in");
		}

		public void ConnectToNetwork(SocialConnectData data)
		{
			Debug.Log("Social sync: connecting to " + data.network + " failed, no server");
			loginCompletedSignal.Dispatch(false, "no server");
		}
	}

	/// <summary>Friends' relationships were refreshed.</summary>
	public class RelationshipsUpdateSignal : Signal { }

	/// <summary>Friends' scores were refreshed for these levels.</summary>
	public class RelationshipsScoresUpdateSignal : Signal<HashSet<string>> { }

	public enum RequestType { askFor, gift }

	/// <summary>The received requests were listed (the list, or null).</summary>
	public class RequestReceivedSignal : Signal<List<RequestStateData>> { }

	/// <summary>Sends requests (ask for a life, give a life) to friends; there are none, so none is sent.</summary>
	public class RequestsManager
	{
		public void SendRequest(List<string> receiverIds, RequestType type)
		{
			Debug.Log("Request " + type + " to " + (receiverIds == null ? 0 : receiverIds.Count) + " receivers not sent: not signed in, no friends");
		}
	}

	/// <summary>Fetches and caches pictures by URL; with no network, none.</summary>
	public class RemoteImageService
	{
		public WWW getCachedWWW(string url)
		{
			Debug.Log("Remote image " + url + " not fetched: no network");
			return null;
		}
	}
}
