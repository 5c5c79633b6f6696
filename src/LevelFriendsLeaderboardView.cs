/*
 * Builds a per-level leaderboard of the player and social-network friends.
 * CheckLoginAndShowleaderboard switches between the connected and not-connected panels. When
 * logged in, it requests fresh friend scores, draws the board at once and redraws it when the
 * score update signal fires. When logged out, it waits for a login signal, which refreshes
 * relationships and reruns the check. ShowFBLeaderboard rebuilds the rows, starts avatar loading,
 * sorts by score and reparents rows in ranked order. Each handler removes its own listener after
 * firing, and OnDestroy removes all three.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;
using TabTale;

public class LevelFriendsLeaderboardView : GameView 
{
	public GameObject parent;
	public GameObject prefab;
	public GameObject connectedPanel;
	public GameObject notConnectedPanel;
	/// <summary>
	/// This stays -1 until CheckLoginAndShowleaderboard stores the requested level.
	/// </summary>
	public int level = -1;
	public Sprite fbEmptyUserImage;
	public List<Sprite> fakeFriendsAvatars;

	[Inject]
	public ISocialSync socialSync { get; set; }
	
	[Inject]
	public RelationshipsScoresUpdateSignal relationshipsScoresUpdateSignal { get; set; }
	
	[Inject]
	public RelationshipsUpdateSignal relationshipsUpdateSignal { get; set; }
	
	[Inject]
	public RelationshipScoreStateModel relationshipScoreStateModel { get; set; }
	
	[Inject]
	public RelationshipStateModel relationshipStateModel { get; set; }

	[Inject]
	public SocialStateModel socialStateModel { get; set; }
	
	[Inject]
	public RemoteImageService remoteImageService { get; set; }
	
	[Inject]
	public ISocialNetworkService socialNetwork { get; set; }

	[Inject]
	public LevelStateModel levelStateModel { get; set; }

	[Inject]
	public MapConfigModel mapConfigModel { get; set; }
	
	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParameters { get; set; }

	[Inject]
	public PictureLoadingManager pictureLoadingManager { get; set; }

	[Inject]
	public RequestsManager requestsManager { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public ISyncService syncService { get; set; }
		
	public void CheckLoginAndShowleaderboard(int level)
	{
		this.level = level;

		if (socialNetwork.IsLoggedIn)
		{
			//Attempt to get updated scores from friends who play the game
			socialSync.RefreshRelationsScores(level.ToString());
			// Removing before adding keeps a single subscription however often this is called.
			relationshipsScoresUpdateSignal.RemoveListener(OnRelationshipsScoresUpdateComplete);
			relationshipsScoresUpdateSignal.AddListener(OnRelationshipsScoresUpdateComplete);				              

			this.connectedPanel.SetActive(true);
			this.notConnectedPanel.SetActive(false);
			// The board is drawn for level + 1, so a stored level of 3 reads levelNames[4] and the
			// score state keyed "4".
			ShowFBLeaderboard(this.level + 1);
		}
		else
		{
			this.connectedPanel.SetActive(false);
			this.notConnectedPanel.SetActive(true);
			socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
			socialLoginCompletedSignal.AddListener(OnSocialLoginCompleted);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
		relationshipsScoresUpdateSignal.RemoveListener(OnRelationshipsScoresUpdateComplete);
		relationshipsUpdateSignal.RemoveListener(OnRelationshipsUpdateComplete);
	}
	
	private void ShowFBLeaderboard(int level)
	{
		//Remove previous items
		foreach (Transform child in parent.transform) 
		{
			// Unity's Destroy is deferred to the end of the frame, so old rows are still children
			// while new rows are built.
			Destroy(child.gameObject);
		}
		
		List<string> ids = new List<string>();
		foreach (RelationshipStateData relation in relationshipStateModel.GetAllSharedState())
		{
			ids.Add(relation.id);
			Debug.Log("MapPlayerLeaderboardView: Getting shared item ID " + relation.id + "");
		}
		
		meAndFriendsItems.Clear();

		Debug.Log("MapPlayerLeaderboardView: Showing FB friends leaderboard panel for level " + level + "");
		string playerName = socialStateModel.GetPlayerName();
		string playerPhoto = socialStateModel.GetProfileImage().value;
		string playerId = socialStateModel.GetPlayerId();

		Debug.Log("MAP LEADERBOARD VIEW" + playerPhoto);

		string levelName = mapConfigModel.GetMapConfigById("Default").levelNames[level];
		//If me not exist in friends leaderboard add my score

		int myScore = levelStateModel.GetLevel(levelName).score;
		// In the Game scene, the live session score replaces the stored level score when it is
		// higher.
		if (Application.loadedLevelName == "Game" && myScore < Game.game.score)
		{
			myScore = Game.game.score;
		}
		
		string levelString = level.ToString();

		imageUrls = new List<string>();
		imageObjects = new List<Image>();

		if (socialNetwork.IsLoggedIn)
		{
			for (int i = 0; i < ids.Count; i++)
			{
				// The same level score state is fetched for every friend; if it is null, no friend
				// rows are added and only the player's row appears.
				RelationshipScoreStateData relationshipState = relationshipScoreStateModel.GetSharedStateItem(levelString);
				if (relationshipState == null)
				{
					continue;
				}

				// A friend gets a row only with a score entry for this level, an ID different from
				// the player's, and a max level of at least this level.
				bool playerInLevel = relationshipState.scores.Exists(x => x.playerId == ids[i]);
				if (playerInLevel && ids[i] != playerId)
				{
					string friendPhoto = relationshipStateModel.GetFriendImage(ids[i]);
					
					string friendName = relationshipStateModel.GetFriendName(ids[i]);
					int maxLevel = relationshipStateModel.GetFriendMaxLevel(ids[i]);
					List<ScoreData> listOfScores = relationshipState.scores;
					int friendScore = listOfScores.FirstOrDefault(x => x.playerId == ids[i]).score;
					
					//Add as part of leaderboard only if we found someone who already played this level
					if (level <= maxLevel)
					{
						// This rank is provisional; the loop after sorting overwrites it.
						int rank = i + 1;
						// imageUrls and imageObjects grow in step, so callback index n finds the
						// avatar of the row whose URL was added nth.
						imageUrls.Add(friendPhoto);
						
						FBFriendListElement newFbUserRow = GetLeaderboardElement();
						
						newFbUserRow.rank.text = rank.ToString();
						newFbUserRow.name.text = friendName;
						imageObjects.Add(newFbUserRow.avatar);
						newFbUserRow.score.text = friendScore.ToString();
						newFbUserRow.scoreNumber = friendScore;
						newFbUserRow.ID = ids[i];
						newFbUserRow.DisableRewardButton();
						
						meAndFriendsItems.Add(newFbUserRow);
					}
				}
			}
		}
		
		// The player's photo and avatar are appended last, keeping both lists aligned.
		imageUrls.Add(playerPhoto);
		
		FBFriendListElement meFBUser = GetLeaderboardElement();
		meFBUser.background.color = new Color32(138, 230, 245, 255);
		meFBUser.score.color = new Color32(25, 111, 126, 255);
		meFBUser.name.color = new Color32(25, 111, 126, 255);
		if (playerName == null || playerName.Length == 0)
			meFBUser.name.text = "Me";
		else
			meFBUser.name.text = playerName;
		imageObjects.Add(meFBUser.avatar);
		meFBUser.score.text = myScore.ToString();
		meFBUser.scoreNumber = myScore;
		meFBUser.ID = playerId;
		meFBUser.DisableRewardButton();
		
		meAndFriendsItems.Add(meFBUser);

		// Loading starts before sorting; this is fine because imageObjects holds Image references,
		// not row positions.
		pictureLoadingManager.LoadImages( imageUrls, PictureLoaderCallback );

		// Sorts by descending score; List.Sort is unstable, so equal scores may appear in either
		// order.
		meAndFriendsItems.Sort((FBFriendListElement x, FBFriendListElement y) => 
		{
			return x.scoreNumber < y.scoreNumber ? 1 : x.scoreNumber > y.scoreNumber ? -1 : 0;
		});

		for (int i = 0; i < meAndFriendsItems.Count; i++) 
		{
			FBFriendListElement fbUser = meAndFriendsItems[i];
			fbUser.transform.SetParent(parent.transform);
			fbUser.transform.localEulerAngles = new Vector3(0, 0, 0);
			fbUser.transform.localPosition = new Vector3(fbUser.transform.localPosition.x, fbUser.transform.localPosition.y, 0);
			fbUser.transform.localScale = new Vector3(1, 1, 1);
			// Ranks follow sorted position: scores 900, 1200 and 500 get ranks 2, 1 and 3.
			fbUser.rank.text = (i+1).ToString();
			fbUser.transform.SetAsLastSibling();
			fbUser.DisableRewardButton();
		}
	}

	public void OnClickHandlerSendLife()
	{
		var receiversIds = new List<string>();
		// Every displayed row adds its ID, the player's row included.
		foreach (var item in meAndFriendsItems)
		{
			receiversIds.Add(item.ID);
		}
		requestsManager.SendRequest(receiversIds, RequestType.gift);
	}

	public void SendEnergyToFriend(string friendId)
	{
		var receiversIds = new List<string>();
		receiversIds.Add(friendId);
		requestsManager.SendRequest(receiversIds, RequestType.gift);
		syncService.SyncData();
	}

	public void PictureLoaderCallback(Sprite loadedSprite, int index)
	{
		// Indexes beyond the current avatar list are ignored.
		if( imageObjects.Count > index )
		{
			imageObjects.ElementAt(index).sprite = loadedSprite;
		}
	}
		
	private FBFriendListElement GetLeaderboardElement()
	{
		GameObject row = Instantiate(prefab) as GameObject;
		row.GetComponent<FBFriendListElement>().leaderboardView = this;
		return row.GetComponent<FBFriendListElement>();
	}

	/// <summary>
	/// A login that arrives while the view is inactive is not handled, because the listener is
	/// removed in either case.
	/// </summary>
	void OnSocialLoginCompleted(bool isLoggedIn, string userId)
	{		
		if(gameObject.activeInHierarchy && socialNetwork.IsLoggedIn)
		{
			socialSync.RefreshRelationships();
			relationshipsUpdateSignal.RemoveListener(OnRelationshipsUpdateComplete);
			relationshipsUpdateSignal.AddListener(OnRelationshipsUpdateComplete);

			// The player is logged in by now, so the check takes the connected branch.
			CheckLoginAndShowleaderboard(level);
		}

		 socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompleted);
	}

	private void OnRelationshipsScoresUpdateComplete(HashSet<string> levels)
	{
		ShowFBLeaderboard(level + 1);
		relationshipsScoresUpdateSignal.RemoveListener(OnRelationshipsScoresUpdateComplete);
	}

	private void OnRelationshipsUpdateComplete()
	{
		CheckLoginAndShowleaderboard(level);
		relationshipsUpdateSignal.RemoveListener(OnRelationshipsUpdateComplete);
	}
	
	/// <summary>
	/// Holds the rows from the most recent ShowFBLeaderboard; the capacity of 30 is only a
	/// preallocation.
	/// </summary>
	private List<FBFriendListElement> meAndFriendsItems = new List<FBFriendListElement>(30);

	private List<string> imageUrls;
	private List<Image> imageObjects;
	
	private void AddFakeFriendsToList()
	{
		// Pads the list to 10 rows; with 3 rows present it adds 7 fake entries keyed
		// fb_fake_friend_1 to fb_fake_friend_7, defaulting to name "Friend" and score 1.
		int itemCount = 10 - meAndFriendsItems.Count;
		if (itemCount <= 0)
			return;

		for (int i = 0; i < itemCount; i++)
		{
			FBFriendListElement newFbUserRow = GetLeaderboardElement();
			string fakeFriendName = "fb_fake_friend_" + (i + 1).ToString(); 
			string friendName = generalParameters.GetString(fakeFriendName, "Friend");
			int friendScore = generalParameters.GetInt(fakeFriendName + "_score", 1);
			
			newFbUserRow.name.text = friendName;
			// i is at most 9 here, so the modulo never wraps, and fakeFriendsAvatars needs at
			// least itemCount sprites.
			newFbUserRow.avatar.sprite = fakeFriendsAvatars[i % 12];
			newFbUserRow.score.text = friendScore.ToString();
			newFbUserRow.scoreNumber = friendScore;

			meAndFriendsItems.Add(newFbUserRow);
		}
	}
}
