/*
 * Shows the pre-level popup for a level chosen by index: title, stars and grade, goal text, an
 * objective panel sized per game mode, a leaderboard area, and a button that offers a SummonTom
 * booster for a rewarded video. The preLevelPopupModalStarted signal resolves the level through
 * the "Default" map config, fills the view with FillPopup and plays the in animation; the
 * in-finished signal enables the buttons. Start, close and a successful video each report to
 * analytics and play the out animation. The out-finished signal closes the modal and, only when
 * needStartMatch was set, starts the match and loads the level.
 */
using System;
using UnityEngine;
using TabTale;
using Object = UnityEngine.Object;

public class ModalPopupPreLevel : TabTale.GameView
{
	/// <summary>
	/// Its parent row is shown per level in FillPopup; the button is made interactable after the in
	/// animation when an ad is ready and the device is online.
	/// </summary>
	public UnityEngine.UI.Button			BoosterButton;

	/* 1-Star */
	[UnityEngine.Header("Stars")]
	public UnityEngine.GameObject Hard;
	public UnityEngine.GameObject Medium;
	public UnityEngine.UI.Image star1;
	public UnityEngine.UI.Image star2;
	public UnityEngine.UI.Image star3;
	public UnityEngine.UI.Image lights;

	/* 2-2 Trophie prefix */
	[UnityEngine.Header("Trophy prefix")]
	public UnityEngine.UI.Text	goalScorePrefix;

	/* 2-2 Trophie suffix */
	[UnityEngine.Header("Trophy suffix")]
	public UnityEngine.UI.Text	goalScore;

	/* 3-1 Objective1 */
	[UnityEngine.Header("Objectives")]
	public UnityEngine.UI.Text 		objective1Text;
	public UnityEngine.UI.Image		objective1Image;
	public UnityEngine.UI.Image		objective1Background;
	public UnityEngine.Sprite		modeBasicSprite;
	public UnityEngine.Sprite		modeAngerManagmentSprite;
	public UnityEngine.GameObject	dontAngerCrossedLine;
	public UnityEngine.Sprite		modeBellyRumbleSpriteMale;
	public UnityEngine.Sprite		modeBellyRumbleSpriteFemale;
	public UnityEngine.Sprite		modeFirstToFinishSprite;
	public UnityEngine.Sprite		modeNoWhereToRunSprite;
	public UnityEngine.Sprite		modeRiotSprite;    

    public UnityEngine.Sprite starOn;	
    public UnityEngine.Sprite starOff;

    [UnityEngine.Space(1.0f)]
    public UnityEngine.UI.Text title;	
    public UnityEngine.Animator animator;	
    public UnityEngine.UI.Button startButton;	
    public UnityEngine.UI.Button closeButton;

	public UnityEngine.RectTransform bottomPart;

	public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
	public NotConnectedPart notConnectedPart;

	public UnityEngine.GameObject redCircleGrade;
	public UnityEngine.UI.Text gradeText;
	
	private MapConfigData mapConfigData;
	private LevelConfigData levelConfigData;
	/// <summary>
	/// Set by start and cleared by close; it is read only in OnPopupAnimationOutFinished to decide
	/// whether to load the level.
	/// </summary>
	private bool needStartMatch;
	private int levelIndex;
	/// <summary>
	/// Level key taken from the map's levelNames; it is used to fetch the config and later to start
	/// the match.
	/// </summary>
	private string levelName;

	[Inject]
	public PreLevelPopupModalStarted preLevelPopupModalStarted		{ get; set; }
	[Inject]
	public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished		{ get; set; }
	[Inject]
	public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished		{ get; set; }	
	[Inject]
	public MapConfigModel mapConfigModel							{get;set;}
	[Inject]
	public LevelConfigModel levelConfigModel						{get;set;}
	[Inject]
	public TabTale.MatchStateModel matchStateModel					{get;set;}
	[Inject]
	public TabTale.LevelStateModel levelStateModel					{get;set;}
	[Inject]
	public TabTale.SoundManager SoundManager						{ get; set; }
	[Inject]
	public TabTale.NetworkCheck NetworkCheck						{ get; set; }
	[Inject]
	public TabTale.Publishing.IRewardedAds RewardedAds					{ get; set; }
	[Inject]
	public TabTale.RequestRewardedAdsSignal RequestRewardedAdsSignal	{ get; set; }
	[Inject]
	public TabTale.InventoryStateModel InventoryStateModel				{ get; set; }
	[Inject]
	public TabTale.RewardedAdResultSignal RewardedAdResultSignal		{ get; set; }
	[Inject]
	public TabTale.GeneralParameterConfigModel generalParameterConfig	{ get; set; }
	[Inject]
	public TabTale.SoundManager soundManager							{ get; set; }

	[Inject]
	public GeneralServices generalServices		{ get; set; }
	[Inject]
	public ItemServices itemServices			{ get; set; }
	[Inject]
	public DeltaDNAEventsService analitics					{ get; set; }

	private float popupHeight;
	private float _startingHeight;
	private float _goalAreaHeight;

	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake and removed only in OnDestroy, so the popup can be started even
		// before Start has run.
		preLevelPopupModalStarted.AddListener(OnPreLevelPopupModalStarted);
	}

	// Use this for initialization
	protected override  void Start()
	{
		needStartMatch = false;
		preLevelPopupAnimationInFinished.AddListener(OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		preLevelPopupAnimationInFinished.RemoveListener(OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);
		preLevelPopupModalStarted.RemoveListener(OnPreLevelPopupModalStarted);
	}

	protected override void AddListeners()
	{
		base.AddListeners();
		// The rewarded-ad listener follows the base view's listener lifecycle, unlike the
		// animation signals registered in Start.
		RewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		RewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
	}

	/// <summary>
	/// Null level data only logs an error and leaves the view as it was.
	/// </summary>
	private void FillPopup(LevelConfigData levelData)
	{
		if (levelData != null)
		{
			// The whole booster row is hidden when generalServices does not allow the token for
			// this level id.
			BoosterButton.transform.parent.gameObject.SetActive((generalServices.IsDistractionTokenAllowed(levelData.id)));
			// *** Title
			title.text = "LEVEL " + levelData.id;

			// *** Grading votes
			GameElementData level_stars = levelStateModel.GetLevelProgress(levelData.id, Game.LevelProgress.LEVEL_STARS);
			int levelGrade = level_stars.value;
			// The star count indexes the votes table, so it must stay within that table's range.
			gradeText.text = GameDefinitions.votes[(int)levelGrade];

			// *** Default *** Stars - Filling the starts views according to current level score
			star1.sprite = (levelGrade < 1) ? starOff : starOn;
			star2.sprite = (levelGrade < 2) ? starOff : starOn;
			star3.sprite = (levelGrade < 3) ? starOff : starOn;

			// *** Default *** Target
			string objectiveText = string.Empty;

			if (levelData.gameMode == GameDefinitions.GameModes.EVENT_MODE)
			{
				goalScore.text = "Eat !";
			}
			else
			{
				// Non-event levels format the BASIC objective text with the one-star score; level
				// "1" replaces it with fixed text below.
				GameDefinitions.objectives.TryGetValue(GameDefinitions.GameModes.BASIC, out objectiveText);
				objectiveText = string.Format(objectiveText, levelData.oneStarScore);
				
				Debug.Log("level data: "+ levelData.id);
				if (levelData.id == "1")
				{
					goalScore.text = "Complete your first graffiti!";
				}
				else
				{
					goalScore.text = objectiveText;
				}
			}

			GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveText);

			// *** Default *** Objective1
			if (levelData.gameMode != GameDefinitions.GameModes.BASIC)
			{
				if (GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveText))
				{
					switch (levelData.gameMode)
					{
						case GameDefinitions.GameModes.BASIC:
							objective1Image.sprite = modeBasicSprite;
							break;
						case GameDefinitions.GameModes.FIRST_TO_FINISH:
							objective1Image.sprite = modeFirstToFinishSprite;
							break;
						case GameDefinitions.GameModes.ANGER_MANAGEMENT:
							objective1Image.sprite = modeAngerManagmentSprite;
							break;
						case GameDefinitions.GameModes.BELLY_RUMBLE:
							
							if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
							{
								objective1Image.sprite = modeBellyRumbleSpriteMale;
							}
							else
							{
								objective1Image.sprite = modeBellyRumbleSpriteFemale;
							}
							break;
						case GameDefinitions.GameModes.NOWHERE_TO_RUN:
							objective1Image.sprite = modeNoWhereToRunSprite;
							break;
						case GameDefinitions.GameModes.ANGER_X_CLIENTS:
							// One or fewer clients uses the singular text. For example, 1 gives
							// "Spray to activate 1 alarm", while 3 formats the mode's own text
							// with 3.
							objectiveText = levelData.minAngeredClients <= 1 ? "Spray to activate {0} alarm" : objectiveText;
							objectiveText = string.Format(objectiveText, levelData.minAngeredClients);
							DevDebug.LogDralara("objectiveText " + objectiveText);
							objective1Image.sprite = modeRiotSprite;
							break;
						case GameDefinitions.GameModes.COMPLETE_X_GRAFFITI:
							objectiveText = string.Format(objectiveText, levelData.minFinishedPhases);
							objective1Image.sprite = modeNoWhereToRunSprite;
							DevDebug.LogDralara("objectiveText " + objectiveText);
							break;
						case GameDefinitions.GameModes.EVENT_MODE:
							objective1Image.sprite = modeRiotSprite;
							break;
					}
					
					// The crossed line overlays the image only in ANGER_MANAGEMENT mode.
					dontAngerCrossedLine.SetActive(levelData.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT);

					objective1Text.text = objectiveText;
					// The height is 1860 or 1444 depending on the social-network pref. Compared
					// with the BASIC heights of 1710 and 1330, that is 150 or 114 extra for the
					// objective panel. A missing pref reads as 0 and takes the smaller height.
					_startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") != 0 ? _startingHeight = 1860 : _startingHeight = 1444;
					
					objective1Text.gameObject.SetActive(true);
					objective1Image.gameObject.SetActive(true);
					objective1Background.gameObject.SetActive(true);
					
					gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);

				}
				else
				{
					Debug.LogError("Objective string for given enum is not found!");
				}
			}
			else
			{
				_startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") != 0 ? _startingHeight = 1710 : _startingHeight = 1330;
				objective1Text.gameObject.SetActive(false);
				objective1Image.gameObject.SetActive(false);
				objective1Background.gameObject.SetActive(false);
				gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);
			}
		}
		else
		{
			Debug.LogError("Not exist level data for current id !");
		}
	}

	private string addPlural(int numMeals)
	{
		// Gives "s" for more than one and an empty string for 0 or 1.
		return numMeals > 1 ? "s":string.Empty;
	}

    public void OnClickHandlerStart()
    {
		// The match is not started here; OnPopupAnimationOutFinished starts it after the out
		// animation, based on this flag.
		needStartMatch = true;
		ReportAnalyticsBoosterScreen();
		animator.SetTrigger("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap , TabTale.SoundLayer.Main, false );
    }

    public void OnClickHandlerClosePreLevel()
    {
		needStartMatch = false;
		ReportAnalyticsBoosterScreen();
		animator.SetTrigger("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main, false);
    }

	/// <summary>
	/// The buttons become usable only after the in animation, and the booster button also needs a
	/// ready ad and a connection.
	/// </summary>
	private void OnPopupAnimationInFinished()
	{
		startButton.interactable = true;
		closeButton.interactable = true;

		if (RewardedAds.IsAdReady()  && NetworkCheck.HasInternetConnection())
		{
			BoosterButton.interactable = true;
		}
		else
		{
			BoosterButton.interactable = false;
		}
	}      

	private void OnPopupAnimationOutFinished()
	{
		// The modal is closed before the match starts, so the level loads with the popup already
		// dismissed.
		gameObject.GetComponent<TabTale.AppModalView>().Close();
		
		if(needStartMatch)
		{
			analitics.UIInteractionEvent("PLAY_LEVEL",levelName);
			matchStateModel.StartMatchInLevel(levelName);
			LevelLoader.LoadLevel();
			// Clears the panel name that OnPreLevelPopupModalStarted set to "PreLevelPopUp".
			LevelLoader.Loader.onScreenPanelName = string.Empty;
		}
	}

	private void ReportAnalyticsBoosterScreen()
	{
		// RV availability is 1 only when the row is active, the button itself is active and it is
		// interactable; otherwise it is 0.
		int rvAvialable = ((BoosterButton.transform.parent.gameObject.activeSelf) && BoosterButton.gameObject.activeSelf && BoosterButton.interactable)? 1: 0;

		LevelLoader.Loader.rvAvailableCountAnalytic = rvAvialable;
		// Videos watched count both as the total and as the RV count, with 0 coin boosters. The
		// goal is the objective text when that panel is visible and the goalScore text otherwise.
		analitics.BoosterScreenEvent(
			boosterReceived,
			0,
			boosterReceived,
			levelConfigData.id,
			levelConfigData.id,

			!objective1Text.gameObject.activeSelf? goalScore.text : objective1Text.text,

			levelConfigData.oneStarScore,
			levelConfigData.twoStarsScore,
			levelConfigData.threeStarsScore,
			0,
			LevelLoader.Loader.rvAvailableCountAnalytic);
	}

	private void OnPreLevelPopupModalStarted(int levelIndex)
	{
		itemServices.Init();

		mapConfigData = mapConfigModel.GetMapConfigById("Default");
		// The index must be within the map's levelNames.
		levelName		= mapConfigData.levelNames[levelIndex];
		levelConfigData		 = levelConfigModel.GetLevelConfigById(levelName);
		// Resets the video-booster count for this showing, before FillPopup and any analytics
		// report.
		boosterReceived = 0;

		FillPopup(levelConfigData);

		levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);

		bottomPart.gameObject.SetActive(true);

		// The bottom part is shown first and then hidden when the social-network pref is 0 or
		// missing.
		if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
		{
			bottomPart.gameObject.SetActive(false);
		}
		
		LevelLoader.Loader.onScreenPanelName = "PreLevelPopUp";
		animator.SetTrigger("AnimationIn");
	}

	public void OnBoosterClicked()
	{
		Debug.Log("OnBoosterClicked!");
		SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap , TabTale.SoundLayer.Main, false );

		// When offline, a popup is shown and no ad is requested; otherwise the result arrives in
		// OnRewardedAdResultSignal.
		if (!NetworkCheck.HasInternetConnection())
		{
			NetworkCheck.ShowNoConnectionPopup();
			return;
		}

		GameElementData dataInput = new GameElementData (TabTale.GameElementType.Item, "SummonTom", 1);
		RequestRewardedAdsSignal.Dispatch(dataInput);
	}

	private int boosterReceived;

	private void OnRewardedAdResultSignal(bool success, GameElementData gameElementData)
	{
		// Results are ignored while the popup is inactive in the hierarchy, so ads requested
		// elsewhere do not affect it.
		if(success && gameObject.activeInHierarchy)
		{
			Debug.Log("OnRewardedAdResultSignal " + success + " | " + gameElementData.key);
			if(gameElementData.type == GameElementType.Item)
			{
				// Only SummonTom is granted and counted, but any successful Item result still
				// starts the level.
				if(gameElementData.key == "SummonTom")
				{
					InventoryStateModel.IncreaseQuantity("SummonTom" , 1);
					analitics.RVWatchedEvent("FREE BOOSTER");
					boosterReceived++;
				}

				OnClickHandlerStart();
			}
		}
	}

	private void ToggleDifficulty(string difficulty){
		// "Easy" hides both markers, "Medium" shows only Medium, "Hard" shows only Hard; any other
		// string changes nothing.
		switch(difficulty){
			
		case "Easy":
			Debug.Log("Easy");
			Medium.SetActive(false);
			Hard.SetActive(false);
		break;
		
		case "Medium":
			Debug.Log("Medium");
			Medium.SetActive(true);
			Hard.SetActive(false);
		break;
		
		case "Hard":
			Debug.Log("Hard");
			Medium.SetActive(false);
			Hard.SetActive(true);
		break;
		
		default:break;
		}
	}
	
	private void Update(){
		// Each Space press swaps the Hard and Medium markers; when Hard is not active in the
		// hierarchy, Hard is shown and Medium hidden.
		if(Input.GetKeyDown(KeyCode.Space)){
			if(Hard.activeInHierarchy == true){
			Hard.SetActive(false);
			Medium.SetActive(true);
			}
			else{
				Hard.SetActive(true);
				Medium.SetActive(false);
			}
		}
	}
	
	 private UnityEngine.Vector3 scaleUpVectorStars = new UnityEngine.Vector3(1.7f,1.7f,1.7f);
	private UnityEngine.Vector3 scaleUpVectorStarsGrey = new UnityEngine.Vector3(1.8f,1.8f,1.8f);

	private UnityEngine.Vector3 _startButtonOffst		= UnityEngine.Vector3.zero;

}
