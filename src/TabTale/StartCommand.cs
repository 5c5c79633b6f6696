/*
 * Runs at startup. It marks the game state as started, records a first-run flag in TTPlayerPrefs,
 * preloads one instance each of three popup prefabs into the object pool, and initializes the
 * social service only when the isSocialNetworkAllowed preference is stored as 1. The game state
 * model comes in through the constructor, while the services are property-injected. The EventsTest
 * methods send registration and leaderboard requests for a test event and log the results; Execute
 * does not call them.
 */
using System;
using TabTale;
using RSG;
using UnityEngine;

namespace TabTale
{
	public class StartCommand : GameCommand
	{
		private GameStateModel _gameStateModel;

		[Inject]
		public SocialServiceEvents socialServiceEvents { get; set; }

		[Inject]
		public ISocialNetworkService socialNetworkService { get; set; }

		[Inject]
		public SocialSync socialSync { get; set; }

		[Inject]
		public ObjectPool objectPool { get; set; }

		[Inject]
		public IGeneralDialogService generalDialog { get; set; }

		[Inject]
		public EventSystemService eventSystemService { get; set; }

		[Inject]
		public SocialStateModel socialStateModel { get; set; }

		[Inject]
		public SaveGameChecker saveGameChecker { get; set; }

		[Inject]
		public ISocialService socialService { get; set; }

		public StartCommand (GameStateModel gameStateModel)
		{
			_gameStateModel = gameStateModel;
		}


		override public void Execute ()
		{
			logger.Log (Tag, "Execute");

			IGameApplication app = GameApplication.Instance;

			_gameStateModel.StartGame ();

			// The flag defaults to false when absent, so the first run sets it to true and every
			// later run takes the else branch.
			bool gameAlreadyStarted = TTPlayerPrefs.GetValue ("GAME_ALREADY_STARTED", false);
			if (!gameAlreadyStarted) {
				UnityEngine.Debug.Log ("First run!");

				TTPlayerPrefs.SetValue ("GAME_ALREADY_STARTED", true);
			} else {
				Debug.Log ("Game already started");
			}

			// One instance of each popup is pooled up front.
			objectPool.AddToPool("Prefabs/Popup/Map/UnlockPopup", 1);
			objectPool.AddToPool("Prefabs/Popup/Map/ShopNotificationPopup", 1);
			objectPool.AddToPool("Prefabs/Popup/Map/QuitAppPopup", 1);




			// PREPARE SOCIAL SERVICE
			if (PlayerPrefs.HasKey("isSocialNetworkAllowed") && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) 
			{
				// A missing key, or any stored value other than 1, skips social initialization.
				UnityEngine.Debug.Log("StartCommand socialService.Init");
				socialService.Init();
			}
			// END PREPARE SOCIAL SERVICE
		}

		void EventsTestSuite ()
		{
			logger.Log (Tag, "Events Test Suite - initiating tests.... ");
		}

		void EventsTestRegisterPreCondition ()
		{
			// Sets a placeholder name when none is stored, so the registration test has a player
			// name to use.
			if (String.IsNullOrEmpty (this.socialStateModel.GetPlayerName ())) {
				this.socialStateModel.SetPlayerName ("TestPlayer");
			}
		}

		void EventsTestRegister ()
		{
			if (String.IsNullOrEmpty (this.socialStateModel.GetPlayerName ())) {
				logger.LogError (Tag, "Cannot register to an event without a player name defined");
				return;
			}
			// Catch logs the failure message, and Done logs the event state returned on success.
			this.eventSystemService.RegisterToEvent ("testEvent").Catch ((Exception e) => {
				logger.LogError (Tag, "Error on registration for event :" + e.Message);
			}).Done ((EventStateData d) => {
				logger.Log (Tag, "Registered to event and got event data: " + d);
			});
		}

		void EventsTestGetTopLeaderboard ()
		{
			this.eventSystemService.GetTopLeaderboard ("testEvent").Catch ((Exception e) => {
				logger.LogError (Tag, "Error getting top leaderboard for event :" + e.Message);
			}).Done ((EventLeaderboardData leaderboard) => {
				// Logs the player's rank and the leaderboard entries together in one formatted
				// message.
				logger.Log (Tag, string.Format ("{0}\n{1}:{2}\n{3}:{4}", "Got Top leaderboard:", "Player Rank:", leaderboard.rank, "Leaderboard data:", leaderboard.leaderboardData.ArrayString ()));
			});
		}

		void EventsTestGetNeigbors ()
		{
			this.eventSystemService.GetRankAndNeighbours ("testEvent").Catch ((Exception e) => {
				logger.LogError (Tag, "Error getting neighbors leaderboard for event :" + e.Message);
			}).Done ((EventLeaderboardData leaderboard) => {
				logger.Log (Tag, string.Format ("{0}\n{1}:{2}\n{3}:{4}", "Got Neighbors leaderboard:", "Player Rank:", leaderboard.rank, "Leaderboard data:", leaderboard.leaderboardData.ArrayString ()));
			});
		}
	}
}
