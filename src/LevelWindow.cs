/*
 * Level details popup. FillContent takes the level name and index from a map station and looks up
 * its config; OnInit then uses that config to fill the title, grade text, earned stars, goal rows,
 * Facebook reward panel and friends leaderboard. FillContent must therefore run before OnInit,
 * because Fill does nothing when no config is stored. Goal rows are instantiated from the
 * "UI_Item_Goal" asset into ObjectivesGroupParent, recorded in _activeOjectivesList, and destroyed
 * when the window loses focus. Pressing Play hides the window, then reports analytics, starts the
 * match for the stored level name and loads the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using TabTale;

public class LevelWindow : BaseWindow
{
    [Inject]
    public GameStorage GameStorage { get; set; }

    [Inject]
    public MapConfigModel MapConfigModel { get; set; }

    [Inject]
    public LevelConfigModel LevelConfigModel { get; set; }

    [Inject]
    public MatchStateModel MatchStateModel { get; set; }

    [Inject]
    public LevelStateModel LevelStateModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel GeneralParameterConfig { get; set; }

    [Inject]
    public SoundManager SoundManager { get; set; }

    [Inject]
    public GeneralServices GeneralServices { get; set; }

    [Inject]
    public ItemServices ItemServices { get; set; }

    [Inject]
    public DeltaDNAEventsService Analitics { get; set; }

    public Sprite ModeBasicSprite;
    public Sprite ModeAngerManagmentSprite;
    public Sprite ModeBellyRumbleSpriteMale;
    public Sprite ModeBellyRumbleSpriteFemale;
    public Sprite ModeFirstToFinishSprite;
    public Sprite ModeNoWhereToRunSprite;
    public Sprite ModeRiotSprite;
    public Sprite CutHairXTimesSprite;

    /// <summary>
    /// Looked up lazily on first init and reused on later inits.
    /// </summary>
    private TogglePanelController _togglePanel;

    public NotConnectedPart NotConnectedPart;
    public LevelFriendsLeaderboardView LevelFriendsLeaderboardView;

    public LevelWindowStarController StarController;
	private LevelConfigData _levelConfigData;
	
	public Text LevelTitle;

	public Text GradeTitle;
	public GameObject GradeRedCircle;

	public Transform ObjectivesGroupParent;
	
	private string _levelName;
	private int _levelIndex;


	/// <summary>
	/// Goal row objects created by Fill or the test button, kept so they can be destroyed later.
	/// </summary>
	private readonly List<GameObject> _activeOjectivesList = new List<GameObject>();

	public override void OnInit()
	{
		
		if (StarController != null)
		{
		    StarController.Initialize();
		}
		if (_togglePanel == null)
		{
            // Passing true lets the search find the panel even when it starts inactive.
            _togglePanel = GetComponentInChildren<TogglePanelController>(true);
		}

		ItemServices.Init();
		// The config comes from an earlier FillContent call; if that has not happened it is null
		// and Fill returns at once.
		Fill(_levelConfigData);
	}

	public override void OnUnfocused() 
	{
		base.OnUnfocused();
		
		// Destroying the rows here means the next time the window opens, its goals are not stacked
		// on top of the old ones.
		foreach(GameObject obj in _activeOjectivesList) 
		{
			Destroy(obj);
		}
	}

	public void OnBackButton()
    {
        Gui.HidePopup("Shop").Then(() => { Debug.Log(GetType().Name + " Hidden"); });
    }

    public void OnCloseButton()
    {
		Gui.HideWindow(Id);

    }

    public void OnPlayButton()
    {
		// The match setup waits until the window has finished hiding: the analytics event goes
		// first, then the match starts for the stored level name, then the level loads.
		Gui.HideWindow(Id).Done(()=>
        {
			Analitics.UIInteractionEvent("PLAY_LEVEL", _levelName);
			MatchStateModel.StartMatchInLevel(_levelName);
			LevelLoader.LoadLevel();
	    });
    }

	/// <summary>
	/// Replaces the current goal rows with a single row for a randomly chosen game mode.
	/// </summary>
	public void OnTestGoalsButton()
	{
		Debug.Log ("On Test Button");
		
		//Destroy old objects
		foreach(GameObject obj in _activeOjectivesList) 
		{
			Destroy(obj);
		}

        GameObject newObject = Instantiate(GameStorage.Get("UI_Item_Goal"), Vector3.zero, new Quaternion(0, 0, 0, 0)) as GameObject;

		if (newObject != null)
		{
			newObject.transform.parent = ObjectivesGroupParent;
			newObject.transform.localScale = new Vector3(1,1,1);
			UIObjectiveController objectiveController = newObject.GetComponent<UIObjectiveController>();

			//get random objective
			Dictionary<GameDefinitions.GameModes, string>.KeyCollection keyColl = GameDefinitions.objectives.Keys;
			// Random.Range with int arguments excludes the upper bound, so the index runs from 0
			// to Count - 1.
			GameDefinitions.GameModes randKey = keyColl.ElementAt(Random.Range(0, keyColl.Count));
		
			objectiveController.SetText = GameDefinitions.objectives[randKey];

			// Maps the mode to its icon. BELLY_RUMBLE picks the male or female sprite from the
			// selected character, ANGER_X_CLIENTS and EVENT_MODE share the riot sprite, and any
			// other mode keeps the prefab's image.
			switch (randKey)
			{
			case GameDefinitions.GameModes.BASIC:
				objectiveController.SetImage = ModeBasicSprite;
				break;
			case GameDefinitions.GameModes.ANGER_MANAGEMENT:
				objectiveController.SetImage = ModeAngerManagmentSprite;
				break;
			case GameDefinitions.GameModes.BELLY_RUMBLE:
				objectiveController.SetImage = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? ModeBellyRumbleSpriteMale : ModeBellyRumbleSpriteFemale;
				break;
			case GameDefinitions.GameModes.FIRST_TO_FINISH:
				objectiveController.SetImage = ModeFirstToFinishSprite;
				break;
			case GameDefinitions.GameModes.NOWHERE_TO_RUN:
				objectiveController.SetImage = ModeNoWhereToRunSprite;
				break;
			case GameDefinitions.GameModes.ANGER_X_CLIENTS:
				objectiveController.SetImage = ModeRiotSprite;
				break;
			case GameDefinitions.GameModes.EVENT_MODE:
				objectiveController.SetImage = ModeRiotSprite;
				break;
			case GameDefinitions.GameModes.COMPLETE_X_GRAFFITI:
				objectiveController.SetImage = CutHairXTimesSprite;
				break;

			}
			
		   _activeOjectivesList.Add(newObject);
		}
	}
	
	public void OnTestStarsButton()
	{
		StarController.Reset();
		// The integer overload gives 0 to 3 stars; Reset runs first because ActivateStars only
		// turns stars on.
		StarController.ActivateStars(Random.Range(0,4));
	}

    public void OnFacebookPanelOpen()
    {
        _togglePanel.Toggle();
    }

    void Update()
    {
    }

    public void FillContent(LevelStation levelStation)
    {
        // levelindex is an index into the level names of the "Default" map config, and the name
        // found there becomes the key for the level config lookup.
        _levelName = MapConfigModel.GetMapConfigById("Default").levelNames[levelStation.levelindex];
        _levelIndex = levelStation.levelindex;
        
        _levelConfigData = LevelConfigModel.GetLevelConfigById(_levelName);
    }

	private void Fill(LevelConfigData levelConfig)
	{
		if(levelConfig == null)
			return;
		
		LevelTitle.text = "Level "+ levelConfig.id;

		//Grade
		GameElementData stars = LevelStateModel.GetLevelProgress (levelConfig.id, Game.LevelProgress.LEVEL_STARS);
		// The saved star count serves both as the index into the grade texts and as the number of
		// stars to show. For example, 2 shows votes[2] and two stars, while 0 hides the grade
		// circle and title.
		int intVote = stars.value;
		GradeTitle.text = GameDefinitions.votes [intVote];
		GradeRedCircle.SetActive (intVote > 0);
		GradeTitle.gameObject.SetActive (intVote > 0);

		//Stars return earned
		StarController.ActivateStars (intVote);

		//Default Goal
		GameObject newObject = Instantiate (GameStorage.Get("UI_Item_Goal"), Vector3.zero, new Quaternion (0, 0, 0, 0)) as GameObject;
		// The first row is always the score goal: event-mode levels get fixed text, and every
		// other mode fills the BASIC objective format with oneStarScore.
		if (newObject != null)
		{
			newObject.transform.parent = ObjectivesGroupParent;
			newObject.transform.localScale = new Vector3 (1,1,1); 
			UIObjectiveController objectiveController = newObject.GetComponent<UIObjectiveController>();
			_activeOjectivesList.Add (newObject);
			if (levelConfig.gameMode == GameDefinitions.GameModes.EVENT_MODE)
			{
				objectiveController.SetText = "Eat ";
			} else {
				objectiveController.SetText = string.Format(GameDefinitions.objectives [GameDefinitions.GameModes.BASIC], levelConfig.oneStarScore);
			}
		}
		
		//Other Goal?
		if (levelConfig.gameMode != GameDefinitions.GameModes.BASIC)
		{	
			//Other Goal
			string text = string.Format(GameDefinitions.objectives [levelConfig.gameMode], (levelConfig.gameMode == GameDefinitions.GameModes.ANGER_X_CLIENTS) ? levelConfig.minAngeredClients : levelConfig.minFinishedPhases);

			// Non-BASIC modes get a second row. Its text fills that mode's objective format with
			// minAngeredClients for ANGER_X_CLIENTS and with minFinishedPhases for every other
			// mode.
			GameObject anotherGoalObject = Instantiate (GameStorage.Get("UI_Item_Goal"), Vector3.zero, new Quaternion (0, 0, 0, 0)) as GameObject;
			if (anotherGoalObject != null)
			{
				anotherGoalObject.transform.parent = ObjectivesGroupParent;
			}
			if (anotherGoalObject != null)
			{
				anotherGoalObject.transform.localScale = new Vector3(1,1,1);
			}
			UIObjectiveController objectiveController = anotherGoalObject.GetComponent<UIObjectiveController>();
			_activeOjectivesList.Add (anotherGoalObject);
			// The basic icon is the default, and the switch below replaces it for the modes it
			// lists.
			objectiveController.SetImage = ModeBasicSprite;
			objectiveController.SetText = text;
			switch (levelConfig.gameMode) 
			{
			case GameDefinitions.GameModes.BASIC:
				objectiveController.SetImage = ModeBasicSprite;
				break;
			case GameDefinitions.GameModes.ANGER_MANAGEMENT:
				objectiveController.SetImage = ModeAngerManagmentSprite;
				break;
			case GameDefinitions.GameModes.BELLY_RUMBLE:
				objectiveController.SetImage = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM) ? ModeBellyRumbleSpriteMale : ModeBellyRumbleSpriteFemale;
				break;
			case GameDefinitions.GameModes.FIRST_TO_FINISH:
				objectiveController.SetImage = ModeFirstToFinishSprite;
				break;
			case GameDefinitions.GameModes.NOWHERE_TO_RUN:
				objectiveController.SetImage = ModeNoWhereToRunSprite;
				break;
			case GameDefinitions.GameModes.ANGER_X_CLIENTS:
				objectiveController.SetImage = ModeRiotSprite;
				break;
			case GameDefinitions.GameModes.EVENT_MODE:
				objectiveController.SetImage = ModeRiotSprite;
				break;
			case GameDefinitions.GameModes.COMPLETE_X_GRAFFITI:
				objectiveController.SetImage = CutHairXTimesSprite;
				break;
			}
		}

		// Hands the not-connected panel's text and image holders to the services, which fill in
		// the Facebook reward display.
		GeneralServices.SetFbRewardsOnNotconnectedPart(
            NotConnectedPart.rewardSoftCurrencyNumberText,
            NotConnectedPart.rewardHardCurrencyNumberText,
            NotConnectedPart.rewardTokenImgHolder,
            NotConnectedPart.rewardTokenNumberText,
            NotConnectedPart.rewardUnlockItemImageHolder,
            NotConnectedPart.rewardUnlockItemText);

        // The leaderboard is keyed by the level's index, not its name.
        LevelFriendsLeaderboardView.CheckLoginAndShowleaderboard(_levelIndex);
	}
}
