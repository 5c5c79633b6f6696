/*
 * Drives the end-of-level popup for both wins and losses. When the modal-started signal arrives,
 * the popup fills in its texts, images and objective checkmarks and plays its in animation. After
 * a win, once that animation finishes, a per-frame delegate chain runs in order: a score delay,
 * then the stars one by one, then the coin count-up. Each button stores an ActionAfterAnimOut and
 * plays the out animation. Only when the out-finished signal arrives does the popup close, reset
 * and dispatch the signal for the stored action.
 */
using System;
using System.Collections.Generic;
using Common;
using static Game;
using UnityEngine;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using TabTale;
using System.Linq;

public class ModalPopupEndScreen : BaseModalView, IBackButtonListener
{	
	/// <summary>
	/// Chosen by the button and back-button handlers and read only in
	/// OnEndScreenAnimationOutFinished, so the chosen navigation waits until the out animation has
	/// ended.
	/// </summary>
	public enum ActionAfterAnimOut
	{
		NONE,
		NEXT_LEVEL,
		RESTART,
		RETRY,
		EXIT,
		CLOSE_BUTTON
	}

	public GameObject winTopPart;
	public Image winStar1;
	public ParticleSystem fxStar1;
	public Image winStar2;
	public ParticleSystem fxStar2;
	public Image winStar3;
	public ParticleSystem fxStar3;
	public Image winLights;
	public Text winScore;
	public Sprite starOn;
	public Sprite starOff;

	public GameObject loseTopPart;
	public GameObject loseTitle;
	public Text loseObjective1Text;
	public Image loseObjective1CheckmarkImage;
	public Text loseObjective2Text;
	public Image loseObjective2CheckmarkImage;
	public Sprite yesCheckmark;
	public Sprite noCheckmark;

	public Text earnedCoinsText;

	public Image mainWinImage;
	public GameObject tomWinImage;
	public GameObject tammyWinImage;

	public Image mainLoseImage;
	public GameObject tomLoseImage;
	public GameObject tammyLoseImage;

	public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
	public NotConnectedPart notConnectedPart;

	public RectTransform bottomPart;

	public Text winGrade;

	/// <summary>
	/// Fetched lazily in OnEndScreenModalStarted, because that signal is subscribed in Awake and
	/// may arrive before Start runs.
	/// </summary>
	private Animator       animator;

	private delegate void  Updater();
	private ActionAfterAnimOut   action;
	/// <summary>
	/// Multicast per-frame chain called from Update. Start seeds it with Empty, and later removals
	/// never take Empty out, so the delegate is never null.
	/// </summary>
	private Updater        updater;

	private int            localScore;
	private int            scoreCounter;
	/// <summary>
	/// Elapsed time of the score delay, compared against scoreCounterDuration (1 second).
	/// </summary>
	private float          scoreCounterCurrentTime = 0f;
	private float          currentScoreCounter     = 1f;
	private float          scoreCounterDuration    = 1f;
	private int 			bonusWinCoinsByStars;
	private int            coinsCounter;
	/// <summary>
	/// Elapsed time of the coin count-up, also measured against scoreCounterDuration, so both
	/// phases last about one second.
	/// </summary>
	private float          currentCoinsCounter     = 0f;
	/// <summary>
	/// Countdown before the next star is revealed: 0.1 s before the first star, then 0.2 s between
	/// stars.
	/// </summary>
	private float          dealyBetweenEnablinStar = 1f;
	[HideInInspector]
	public float totalSoftCurrencyCollected = 0;

	private int totalEarnedStars; 
	private int counterEnabledStars;

	private Vector3 scaleUpFiftyPct = new Vector3(1.25f, 1.25f, 1.25f);
	private Vector3 localDefaultScale = new Vector3(1.5f, 1.5f, 1.5f);

	private List<ItemConfigData> _doorsConfigData = new List<ItemConfigData> ();

	private bool isWin;
	private float popupHeight;
	private bool isTomSelected;

	[Inject] public DeltaDNAEventsService 			 analytics { get; set; }
	[Inject] public EndScreenAnimationOutFinished 	 endScreenAnimationOutFinished { get; set; }
	[Inject] public EndScreenAnimationInFinished  endScreenAnimationInFinished { get; set; }
	[Inject] public EndScreenModalStarted 			 endScreenModalStarted { get; set; }
	[Inject] public GoToMap                      goToMap { get; set; }
	[Inject] public LevelRestart                 levelRestart { get; set; }
	[Inject] public LevelRetry                   levelRetry { get; set; }
	[Inject] public GeneralParameterConfigModel  generalParameterConfigModel { get; set; }
	[Inject] public ItemGroupConfigModel         ItemGroupConfigModel { get; set; }
	[Inject] public LevelStateModel              levelStateModel { get; set; }
	[Inject] public MatchStateModel              matchStateModel { get; set; }
	[Inject] public MapConfigModel               mapConfigModel {get; set;}
	[Inject] public EnergySystemService          energySystemService { get; set; }
	[Inject] public IModalityManager             modalityManager { get; set; }
	[Inject] public OutOfLivesPopupModalStarted  outOfLivesPopupModalStarted { get; set; }
	[Inject] public InventoryStateModel			 inventoryStateModel { get; set; }
	[Inject] public SoundManager                 soundManager { get; set; }
	[Inject] public ModelSyncCompletedSignal           completeModalSyncSignal { get; set; }
	[Inject] public GeneralServices              generalServices { get; set; }
	[Inject] public ItemServices               itemServices { get; set; }
	[Inject] public ISocialService 				 socialService { get; set; }
	[Inject] public ProgressStateModel 			 progressState { get; set; }
	[Inject] public LeaderboardConfigModel 		 leaderboardConfigModel { get; set; }
	[Inject] public LevelTogglePause			 levelTogglePause { get; set; }
	[Inject] public MapStateModel                mapStateModel { get; set; }
	[Inject] public OutfitService outfitService { get; set; }


	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake rather than Start so the popup catches the start signal even if it
		// is dispatched right after the object is created.
		endScreenModalStarted.AddListener(OnEndScreenModalStarted);
	}

	protected override void Start()
	{
		base.Start();

		updater = Empty;

		endScreenAnimationInFinished.AddListener(OnEndScreenSlideInFinished);
		endScreenAnimationOutFinished.AddListener(OnEndScreenAnimationOutFinished);
		completeModalSyncSignal.AddListener(OnCompleteModalSyncSignal);

		// GetInt returns 0 when the key is missing, so the social bottom part is also hidden when
		// the preference was never set.
		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
		{
			bottomPart.gameObject.SetActive(false);
			popupHeight = gameObject.GetComponent<RectTransform>().GetHeight();
			gameObject.GetComponent<RectTransform>().SetHeight(popupHeight);
		}
	}
		
	protected override void OnDestroy()
	{
		// Stops the looping coin sound in case the popup is destroyed during the coin count-up.
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		endScreenAnimationInFinished.RemoveListener(OnEndScreenSlideInFinished);
		endScreenModalStarted.RemoveListener(OnEndScreenModalStarted);
		endScreenAnimationOutFinished.RemoveListener(OnEndScreenAnimationOutFinished);
		completeModalSyncSignal.RemoveListener(OnCompleteModalSyncSignal);
		base.OnDestroy();
	}

	public void SubscribeToBackButtonEvent() 
	{
	}


	public void UnSubscribeFromBackButtonEvent() 
	{
	}

	public bool HandleBackButtonPress() 
	{
		// Back press acts as Next Level after a win and as Exit after a loss, then plays the same
		// out animation the buttons use.
		if (isWin)
		{
			action = ActionAfterAnimOut.NEXT_LEVEL;
		} 
		else
		{
			action = ActionAfterAnimOut.EXIT;
		}
		animator.SetTrigger("AnimationOut");
		// Returning true reports the back press as handled by this popup.
		return true;
	}

	// * * * * * * * *
	// Event handlers
	//
	private void PrepareEndScreenForSlide(LevelEndCause levelEndCause)
	{
		// Sets the shared isWin flag that later drives the slide-in count-up, the victory reset
		// and the close-button route.
		isWin = LevelEndCause.WIN == levelEndCause;
		Sprite headImage = null;


		MapConfigData mapConfig = mapConfigModel.GetMapConfigById("Default");

		switch (levelEndCause)
		{
		// Each failure cause gets its own title and a head image picked at random from the
		// matching config list. The int overload of Random.Range excludes the upper bound, so the
		// index stays below Count.
		case LevelEndCause.FAIL_CAUGHT:
			loseTitle.GetComponent<Text>().text = "Try Again!";
			headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.loseOnBustedImageNames[(int)UnityEngine.Random.Range (0, mapConfig.loseOnBustedImageNames.Count)]);
			break;
		case LevelEndCause.FAIL_TIME_OUT:
			loseTitle.GetComponent<Text>().text = "Time out!";
			headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.loseOnTimeOutImageNames[(int)UnityEngine.Random.Range (0, mapConfig.loseOnTimeOutImageNames.Count)]);
			break;
		case LevelEndCause.FAIL_ALL_PATRONS_LEFT:
			loseTitle.GetComponent<Text>().text = "All Clients Left!";
			headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.loseOnAllPatronsLeftImageNames[(int)UnityEngine.Random.Range (0, mapConfig.loseOnAllPatronsLeftImageNames.Count)]);
			break;
		case LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
			loseTitle.GetComponent<Text>().text = "Level Failed!";
			headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.loseOnObjectiveFailedImageNames[(int)UnityEngine.Random.Range (0, mapConfig.loseOnObjectiveFailedImageNames.Count)]);
			break;
		// Quitting sets only the title, so headImage stays null unless a win overrides it below.
		case LevelEndCause.QUIT:
			loseTitle.GetComponent<Text> ().text = "Level quit!";
			break;
		}
	

		LevelData levelData = Game.game.levelData;
		LevelConfigData levelConfig = Game.game.level;
		GameElementData stars = levelStateModel.GetLevelProgress(levelConfig.id, LevelProgress.LEVEL_STARS);
		// Stars stored for this level before this run, used to pay only the coin difference for
		// new stars.
		int oldEarnedStars = stars.value;

		if (isWin) 
		{
			// A win replaces any head image chosen above: a three-star list when currentStarIndex
			// is 3, otherwise the list for fewer stars.
			if (levelData.currentStarIndex == 3) 
			{
				headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.threeStarWinsImageNames[(int)UnityEngine.Random.Range (0, mapConfig.threeStarWinsImageNames.Count)]);
			} 
			else 
			{
				headImage = Resources.Load<Sprite> ("Sprites/" + mapConfig.lessThanThreeStarWinsImageNames[(int)UnityEngine.Random.Range (0, mapConfig.lessThanThreeStarWinsImageNames.Count)]);
			}
		}

		// Objective 1 always shows the one-star target score. Its checkmark is on when mealsEaten
		// has reached that score.
		loseObjective1Text.text = string.Format (GameDefinitions.objectives [GameDefinitions.GameModes.BASIC], levelConfig.oneStarScore);
		loseObjective1CheckmarkImage.sprite = Game.game.mealsEaten >= levelConfig.oneStarScore ? yesCheckmark : noCheckmark;
		if (Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE) 
		{
			loseObjective1Text.transform.parent.gameObject.SetActive (false);
		}
		string objective = string.Empty;
		// Objective 2 comes from the level's game mode. Graffiti mode formats in
		// minFinishedPhases. Anger mode uses the config string only for more than one client, so a
		// target of 1 gets a singular sentence. Other modes use the string unchanged.
		if (GameDefinitions.objectives.TryGetValue (levelConfig.gameMode, out objective)) 
		{
			if (Game.game.level.gameMode == GameDefinitions.GameModes.COMPLETE_X_GRAFFITI) 
			{
				loseObjective2Text.text = string.Format (objective, levelConfig.minFinishedPhases);
			} 
			else if (Game.game.level.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS) 
			{
				loseObjective2Text.text = string.Format (levelConfig.minAngeredClients > 1 ? objective : "Spray to activate {0} alarm", levelConfig.minAngeredClients);
			} 
			else 
			{
				loseObjective2Text.text = objective;
			}

			loseObjective2CheckmarkImage.sprite = Game.game.levelRequirementsMet() ? yesCheckmark : noCheckmark;
			// The second objective row is hidden for BASIC mode, which has only the score
			// objective.
			loseObjective2Text.gameObject.transform.parent.gameObject.SetActive (levelConfig.gameMode != GameDefinitions.GameModes.BASIC);
		}
		else
		{
			// Without a string for the mode, objective 2 keeps whatever text and checkmark it had
			// before.
			Debug.LogError ("Objective string for given enum is not found!");
		}

		isTomSelected = GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM;

		if (isWin) 
		{
			winTopPart.SetActive (true);
			loseTopPart.SetActive (false);
			// The coins row stays hidden on a win until the last star has been revealed in
			// WaitToEnableStar.
			earnedCoinsText.gameObject.transform.parent.gameObject.SetActive (false);
			totalEarnedStars = levelData.currentStarIndex;

			localScore = Game.game.score + Game.game.colectedBonusScore;

			int oldSoftCurrencyCollected = Game.game.CalculateEarnedSoftCurrency(oldEarnedStars);
			int newSoftCurrencyCollected = Game.game.CalculateEarnedSoftCurrency(totalEarnedStars);

			winGrade.text = GameDefinitions.votes[totalEarnedStars];

			// Bonus coins pay only for improvement, computed as CalculateEarnedSoftCurrency of the
			// new stars minus that of the old stars. Replaying with fewer stars would give a
			// negative value, so it is clamped to 0 below.
			bonusWinCoinsByStars = (newSoftCurrencyCollected - oldSoftCurrencyCollected);

			if(bonusWinCoinsByStars<0)
			{
				bonusWinCoinsByStars = 0;
			}

			mainWinImage.sprite = headImage;
			tomWinImage.SetActive (isTomSelected);
			tammyWinImage.SetActive (!isTomSelected);

		} 
		else 
		{
			winTopPart.SetActive (false);
			loseTopPart.SetActive (true);

			mainLoseImage.sprite = headImage;
			tomLoseImage.SetActive (isTomSelected);
			tammyLoseImage.SetActive (!isTomSelected);
		}
	}

	public void OnClickHandlerNextLevel()
	{
		// Tutorial-step analytics fire only for level ids listed in
		// AnalyticAllowedLevelsEndScreen. IndexOf returns -1 for any other id.
		if (Array.IndexOf(Game.game.AnalyticAllowedLevelsEndScreen, Game.game.level.id) > -1) {
			analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_end_popup_clicked_next");
		}

		analytics.UIInteractionEvent("NEXT_LEVEL", Game.game.level.id);
	
		StartAnimationOut(ActionAfterAnimOut.NEXT_LEVEL);

		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}

	public void OnClickHandlerRestart()
	{
		if (Array.IndexOf(Game.game.AnalyticAllowedLevelsEndScreen, Game.game.level.id) > -1) {
			analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_end_popup_clicked_restart_after_success");
		}

		StartAnimationOut (ActionAfterAnimOut.RESTART);

		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		// The leaderboard score is reported on Restart and Exit only, not on Next Level, Retry or
		// Close.
		ReportProgressToSocialService();
	}


	public void OnClickHandlerRetry()
	{
		if (Array.IndexOf(Game.game.AnalyticAllowedLevelsEndScreen, Game.game.level.id) > -1) {
			analytics.TutorialStepCompleteEvent("level_" + Game.game.level.id + "_end_popup_clicked_restart_after_fail");
		}

		StartAnimationOut (ActionAfterAnimOut.RETRY);

		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}

	public void OnClickHandlerExit()
	{
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		StartAnimationOut(ActionAfterAnimOut.EXIT);

		ReportProgressToSocialService();
	}

	public void OnClickHandlerCloseButton()
	{
		// If the game is still frozen, normal time speed is restored before the out animation
		// starts.
		if (Time.timeScale == 0) {
			Debug.Log ("<<<++ Time.timeScale = 0f in OnClickHandlerCloseButton");
			Time.timeScale = 1;
		}
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		StartAnimationOut(ActionAfterAnimOut.CLOSE_BUTTON);
	}

	/// <summary>
	/// Navigation is only stored here. It is carried out in OnEndScreenAnimationOutFinished once
	/// the out animation signals its end.
	/// </summary>
	private void StartAnimationOut(ActionAfterAnimOut action)
	{	
		animator.SetTrigger("AnimationOut");
		this.action = action;
	}
		
	private void OnEndScreenModalStarted(LevelEndCause levelEndCause)
	{
		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator>();
		}
		// itemServices is initialised before the screen is prepared and before the reward images
		// below are placed.
		itemServices.Init ();
		PrepareEndScreenForSlide(levelEndCause);

		// save the current popup name to reopen it after modal sync
		LevelLoader.Loader.onScreenPanelName = levelEndCause == LevelEndCause.WIN ? "WinScreenPopUp" : "LoseScreenPopUp";

		// isWin is set on the animator before AnimationIn fires, so the in animation can pick the
		// win or the lose variant.
		animator.SetBool("isWin", levelEndCause == LevelEndCause.WIN);
		animator.SetTrigger("AnimationIn");

		MapConfigData mapConfig = mapConfigModel.GetMapConfigById("Default");

		// Map position of the current level, passed to the friends leaderboard. IndexOf gives -1
		// for an id not in levelNames.
		int levelIndex = mapConfig.levelNames.IndexOf(Game.game.level.id);

		generalServices.SetFbRewardsOnNotconnectedPart(notConnectedPart.rewardSoftCurrencyNumberText,notConnectedPart.rewardHardCurrencyNumberText,notConnectedPart.rewardTokenImgHolder,notConnectedPart.rewardTokenNumberText,notConnectedPart.rewardUnlockItemImageHolder,notConnectedPart.rewardUnlockItemText);
		levelFriendsLeaderboardView.CheckLoginAndShowleaderboard (levelIndex);
	}

	private void OnEndScreenSlideInFinished()
	{
		if (isWin) 
		{
			// Removing before adding keeps QuicklyCountUpScore in the chain only once, even if the
			// slide-in signal fires again.
			updater -= QuicklyCountUpScore;
			updater += QuicklyCountUpScore;
		}
	}

	private void OnEndScreenAnimationOutFinished()
	{
		// Reward images lent to the not-connected part are handed back to their return points
		// before the popup closes.
		itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint (notConnectedPart.rewardTokenImgHolder);
		itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint (notConnectedPart.rewardUnlockItemImageHolder);

		gameObject.GetComponent<AppModalView>().Close();
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);

		// Only a win runs the count-up, so only a win needs the stars, effects and counters put
		// back for the next showing.
		if (isWin) 
		{
			ResetVictoryScreen();
		} 

		switch (action)
		{
		case ActionAfterAnimOut.NEXT_LEVEL:
			LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen = false;
			// When the corridor follows the win, the next door is unlocked first.
			// LevelLoader.doorConfigData is then swapped for the entry at the same index in the
			// ascending-sorted door list. UnlockNextMap must run before the swap because it reads
			// the old entry's index.
			if (LevelLoader.Loader.LoadCorridorAfterWinOnLevel ()) {
				UnlockNextMap();
				ItemConfigData nextCorridorItemConfig = LevelLoader.doorConfigData;
				ItemGroupConfigData groupConfig = ItemGroupConfigModel.GetConfig ("CorridorDoors");
				_doorsConfigData = itemServices.GetSortedListItem (groupConfig, ItemServices.SortOrder.ASC);
				ItemConfigData _curItemConfig =  _doorsConfigData [nextCorridorItemConfig.index];
				LevelLoader.doorConfigData = _curItemConfig;
				goToMap.Dispatch (GoToMap.ReasonForLeavingLevel.NEXT_LEVEL);
			} else {
				goToMap.Dispatch (GoToMap.ReasonForLeavingLevel.NEXT_LEVEL);
			}
			break;
		case ActionAfterAnimOut.RETRY:
			// Pause is toggled on before a retry or restart is dispatched.
			levelTogglePause.Dispatch (true);
			levelRetry.Dispatch();
			break;
		case ActionAfterAnimOut.RESTART:
			levelTogglePause.Dispatch (true);
			levelRestart.Dispatch();
			break;
		case ActionAfterAnimOut.EXIT:
			goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.EXIT_FROM_FAIL);
			break;
		case ActionAfterAnimOut.CLOSE_BUTTON:
			// Closing after a win leaves like Next Level but sets
			// isClickedOnCloseButtonOnEndScreen, which the NEXT_LEVEL branch clears.
			if (isWin) {
				LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen = true;
				goToMap.Dispatch (GoToMap.ReasonForLeavingLevel.NEXT_LEVEL);
			} else {
				goToMap.Dispatch (GoToMap.ReasonForLeavingLevel.EXIT_FROM_FAIL);
			}
			break;
		}
	}

	/// <summary>
	/// After a model sync the popup closes, and the saved panel name is cleared so the popup is not
	/// reopened.
	/// </summary>
	void OnCompleteModalSyncSignal() {
		gameObject.GetComponent<AppModalView>().Close();
		// remove popup name because user has taken certain decision
		LevelLoader.Loader.onScreenPanelName = string.Empty;
	}
		
	private void UnlockNextMap() 
	{
		// Index taken from the current door entry and used to find a door id in the CorridorDoors
		// group. The Count check keeps out-of-range indexes from unlocking anything.
		int newLevelIndex = LevelLoader.doorConfigData.index;
		ItemGroupConfigData groupConfig = ItemGroupConfigModel.GetConfig("CorridorDoors");
		if (groupConfig.items.Count > newLevelIndex) {
			string nextDoorItemID = groupConfig.items [newLevelIndex];
			if (nextDoorItemID != null) {
				// A door is added only when it is not already unlocked, so repeated wins add no
				// duplicates.
				if (!mapStateModel.DoorIsUnlocked(nextDoorItemID)) {
					mapStateModel.AddToUnlockedDoors(nextDoorItemID);
				}
			}
		}
	}

	// * * * * * * * *
	// Count up screen
	//
	private void Empty()
	{
	}

	private void Update() 
	{
		updater();
	}

	/// <summary>
	/// Puts the counters back to their field defaults, turns every star off, stops the effects and
	/// restores the 1.5 scale. A second win on the same popup then replays the full sequence.
	/// </summary>
	private void ResetVictoryScreen()
	{
		currentScoreCounter = 1f;
		scoreCounterCurrentTime = 0f;

		counterEnabledStars = 0;
		currentCoinsCounter = 0f;
		totalSoftCurrencyCollected = 0;
		bonusWinCoinsByStars = 0;

		winStar1.sprite = starOff;
		winStar2.sprite = starOff;
		winStar3.sprite = starOff;

		fxStar1.Stop ();
		fxStar2.Stop ();
		fxStar3.Stop ();
		
		winStar1.gameObject.transform.localScale = localDefaultScale;
		winStar2.gameObject.transform.localScale = localDefaultScale;
		winStar3.gameObject.transform.localScale = localDefaultScale;
	}

	/// <summary>
	/// Runs every frame after the score delay. Example with 2 stars: after 0.1 s star 1 lights and
	/// the delay becomes 0.2 s. After that star 2 lights, and since 2 is not below 2, the coin
	/// count-up starts. With 0 stars, one step reveals star 1 as off and the coins start at once.
	/// </summary>
	private void WaitToEnableStar() {
		// Level "1" and BELLY_RUMBLE modes always show three stars, whatever was earned.
		if (Game.game.level.id == "1" || Game.game.level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE) {
			totalEarnedStars = 3;
		}
		dealyBetweenEnablinStar -= Time.deltaTime;
		if (dealyBetweenEnablinStar <= 0) {
			counterEnabledStars++;
			switch (counterEnabledStars) {
			case 1:
				winStar1.sprite = (totalEarnedStars < 1 ? starOff : starOn);
				// Earned stars switch to the starOn sprite and the 1.25 scale with a particle
				// burst. Unearned ones keep starOff at 1.5.
				winStar1.gameObject.transform.localScale = (totalEarnedStars < 1 ? localDefaultScale : scaleUpFiftyPct);
				if (totalEarnedStars >= 1) {
					fxStar1.Play();
					fxStar1.startLifetime = fxStar1.startLifetime;
				}
				break;
			case 2:
				winStar2.sprite = (totalEarnedStars < 2 ? starOff : starOn);
				winStar2.gameObject.transform.localScale = (totalEarnedStars < 2 ? localDefaultScale : scaleUpFiftyPct);
				if (totalEarnedStars >= 2) {
					fxStar2.Play();
					fxStar2.startLifetime = fxStar2.startLifetime;
				}
				break;
			case 3:
				winStar3.sprite = (totalEarnedStars < 3 ? starOff : starOn);
				winStar3.gameObject.transform.localScale = (totalEarnedStars < 3 ? localDefaultScale : scaleUpFiftyPct);
				// The lights behind the stars appear only for a full three-star result.
				winLights.gameObject.SetActive (totalEarnedStars == 3);
				if (totalEarnedStars >= 3) {
					fxStar3.Play ();
					fxStar3.startLifetime = fxStar3.startLifetime;
				}
				break;
			}

			if (counterEnabledStars < totalEarnedStars) {
				dealyBetweenEnablinStar = 0.2f;
			} else {
				earnedCoinsText.gameObject.transform.parent.gameObject.SetActive (true);

				totalSoftCurrencyCollected = Game.game.softCurrencyCollectedInLevel + bonusWinCoinsByStars;

				if(Game.game.activeOutfit != null)
				{
					// With an active outfit, the outfit service recomputes the total from its
					// integer value before any doubling.
					totalSoftCurrencyCollected = outfitService.GetModedTotalSoftCurrency((int)totalSoftCurrencyCollected);
				}

				if (inventoryStateModel.HasItem("CoinDoubler")) {
					totalSoftCurrencyCollected *= 2;
					Debug.Log ("Double coins collected! " + totalSoftCurrencyCollected);
				}

				// Coin counting is added once and the star step removes itself, so the chain moves
				// on to the next phase.
				updater -= QuicklyCountUpCoins;
				updater += QuicklyCountUpCoins;
				updater -= WaitToEnableStar;

				soundManager.PlaySound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main, true);
			}
		}
	}

	/// <summary>
	/// Does not update any text. It only waits scoreCounterDuration, then plays the star sound for
	/// 1 to 3 stars (none for 0) and hands over to WaitToEnableStar with a 0.1 s delay.
	/// </summary>
	private void QuicklyCountUpScore()
	{
		if (scoreCounterCurrentTime < scoreCounterDuration)
		{
			scoreCounterCurrentTime += Time.deltaTime;
		} 
		else 
		{
			updater -= QuicklyCountUpScore;

			dealyBetweenEnablinStar = 0.1f;

			if (totalEarnedStars == 1) {
				soundManager.PlaySound(CustomSoundMapping.Map.Star1, SoundLayer.Main, false);
			} else if (totalEarnedStars == 2) {
				soundManager.PlaySound(CustomSoundMapping.Map.Star2, SoundLayer.Main, false);
			} else if (totalEarnedStars == 3) {
				soundManager.PlaySound (CustomSoundMapping.Map.Star3, SoundLayer.Main, false);
			}

			updater -= WaitToEnableStar;
			updater += WaitToEnableStar;
		}
	}

	/// <summary>
	/// Counts the coin text up linearly over scoreCounterDuration. For example, with a total of 40,
	/// the text reads 20 at 0.5 s. The last step writes the exact total and removes itself from the
	/// chain.
	/// </summary>
	private void QuicklyCountUpCoins()
	{
		if (currentCoinsCounter < scoreCounterDuration)
		{
			currentCoinsCounter += Time.deltaTime;
			float t = currentCoinsCounter / scoreCounterDuration;

			earnedCoinsText.text = Mathf.RoundToInt(totalSoftCurrencyCollected*t).ToString();
		} 
		else 
		{
			soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);

			// The "N00" format shows the total with no decimals and with group separators.
			earnedCoinsText.text = totalSoftCurrencyCollected.ToString("N00");
			updater -= QuicklyCountUpCoins;

			if (Game.game.level.id == "1")
			{
				analytics.TutorialStepCompleteEvent("level_1_coins_collected");
			}
		}
	}

	private void OpenOutOfLivesPopup()
	{
		// The out-of-lives modal is queued masked first, then the started signal is dispatched.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, true);
		outOfLivesPopupModalStarted.Dispatch();
	}

	void ReportProgressToSocialService()
	{
		string levelLeaderboardId = leaderboardConfigModel.GetLeaderboardId("Cheating Tom 5");
		// Falls back to 0 when no LEVEL_SCORE progress entry exists.
		long playerLevelScore = progressState.GetProgress("LEVEL_SCORE") != null ? progressState.GetProgress("LEVEL_SCORE").value : 0L;

		socialService.SetPlayerScore (levelLeaderboardId, playerLevelScore);
	}
}
