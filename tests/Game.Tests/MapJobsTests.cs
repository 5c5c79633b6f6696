/*
 * Drives the start screens, age gate, scene loading, hero choice, corridor doors and level map
 * through their public handlers, signals and animation events, then checks saved prefs, context
 * models and the loaded scenes. Each test begins with Started() and gets the models and signals
 * from the returned context. Time moves only through World.Run, so the seconds each test waits
 * decide which timed steps have finished. Helpers build the screens a test needs, open popups the
 * way the corridor and map do, and replay a gift box opening. Tests that pick a hero set the
 * static GameDefinitions.selectedCheater back to NONE so later tests start with no hero chosen.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static MapScenes;

/// <summary>The jobs of the start screens, the corridor and its doors, and the map of levels.</summary>
public class MapJobsTests
{
	/// <summary>The tap-to-play canvas with the loading bar, as the first scene holds it.</summary>
	static StartingLoader TapToPlay()
	{
		// Each UI field the loader uses is made as a child of one canvas; the loading fill sits
		// under the loading bar.
		var canvas = UI("CanvasTapToPlay");
		var loader = canvas.AddComponent<StartingLoader>();
		loader.loadingTip = UI<Text>("LoadingTip", canvas);
		loader.loadingBar = UI("LoadingBar", canvas);
		loader.loadingFill = UI<Image>("LoadingFill", loader.loadingBar);
		loader.fbButton = UI("FbButton", canvas);
		loader.tapToPlayButton = UI<Button>("TapToPlayButton", canvas);
		loader.underAgeScreen = UI("UnderAgeScreen", canvas);
		// The tap-to-play button starts hidden, so a test can see the loader show it once loading
		// ends.
		loader.tapToPlayButton.gameObject.SetActive(false);
		return loader;
	}

	// ---- 1. Loading and tap-to-play, intro video ----

	[Fact]
	public void TheLoadingBarFillsThenTapToPlayShowsAndLoadsTheCorridor()
	{
		// After 3 simulated seconds loading is still running: the bar is up and the button hidden.
		Started();
		var loader = TapToPlay();
		World.Run(3);
		Assert.True(loader.loadingBar.activeSelf);
		Assert.False(loader.tapToPlayButton.gameObject.activeSelf);

		// Another 2.5 seconds, 5.5 in all, ends loading: the bar hides and the button shows.
		World.Run(2.5f);
		Assert.False(loader.loadingBar.activeSelf);
		Assert.True(loader.tapToPlayButton.gameObject.activeSelf);

		loader.OnClickHandlerLoadLevel("CorridorCT5");
		Assert.Equal("CorridorCT5", RunUntilScene("CorridorCT5"));
	}

	/// <summary>
	/// With FirstTimeStart set, tapping to play skips the corridor. With no stars it starts level 1
	/// of the door with index 1. Once level 1 has 2 stars and another door is unlocked, it opens
	/// the map of that last unlocked door, with MapUI loaded beside it.
	/// </summary>
	[Fact]
	public void AfterTheFirstStartTapToPlayLoadsLevelOneUntilItHasStarsThenTheMapOfTheLastUnlockedDoor()
	{
		var context = Started();
		PlayerPrefs.SetInt("FirstTimeStart", 1);
		TapToPlay().OnClickHandlerLoadLevel("CorridorCT5");
		Assert.Equal("Game", RunUntilScene("Game"));
		Assert.Equal("1", context.Get<MatchStateModel>().GetLevel());
		Assert.Equal(1, LevelLoader.doorConfigData.index);

		Stars(context, "1", 2);
		context.Get<MapStateModel>().AddToUnlockedDoors("CorridorDoor_CelebAward");
		TapToPlay().OnClickHandlerLoadLevel("CorridorCT5");
		Assert.Equal("Map", RunUntilScene("Map"));
		Assert.True(SceneManager.GetSceneByName("MapUI").isLoaded);
		Assert.Equal("CorridorDoor_CelebAward", LevelLoader.doorConfigData.id);
	}

	[Fact]
	public void TheIntroVideoPlaysOnceIsRecordedAndThenTheCorridorLoads()
	{
		// Play video is clicked twice and the loader also plays the intro itself. The intro-shown
		// flag is saved, and the corridor still loads with the sequence-loading signal counted
		// only once.
		var context = Started();
		int loads = 0;
		context.Get<StartScenesSequenceLoading>().AddListener(() => loads++);
		var loader = TapToPlay();
		loader.OnClickHandlerPlayVideo();
		loader.OnClickHandlerPlayVideo();
		LevelLoader.Loader.PlayIntroVideo();

		Assert.True(context.Get<MapStateModel>().IntroVideoIsDisplayed());
		Assert.Equal("CorridorCT5", RunUntilScene("CorridorCT5"));
		Assert.Equal(1, loads);
	}

	[Fact]
	public void TheStoryIntroShowsEachFrameOnceAndThenCloses()
	{
		var context = Started();
		var go = UI("StoryIntro");
		// The object stays inactive while its components are added and set up, because Unity holds
		// back their Awake until it is activated in the step below.
		go.SetActive(false);
		go.AddComponent<Image>();
		go.AddComponent<AppModalView>();
		var intro = go.AddComponent<ModalStoryIntro>();
		intro.frames = new List<Sprite> { Art("intro_1"), Art("intro_2") };
		intro.frameHolder = new List<Image> { UI<Image>("Frame0", go), UI<Image>("Frame1", go) };
		intro.frameHolder.ForEach(holder => holder.gameObject.AddComponent<Animator>());
		// The animators are listed as null even though each frame holder got an Animator above.
		intro.animateHolder = new List<Animator> { null, null };
		go.SetActive(true);
		// A short run lets the popup start before the test listens for its closing signal.
		World.Run(0.1f);
		int finished = 0;
		context.Get<StoryIntroAnimationOutFinished>().AddListener(() => finished++);

		intro.BLAblaOPET();
		// Each frame's sprite must be in its holder before the in-animation signal is sent; 3
		// seconds then pass before the next frame is checked.
		for (int frame = 0; frame < 2; frame++)
		{
			Assert.Same(intro.frames[frame], intro.frameHolder[frame].sprite);
			context.Get<StoryIntroAnimationInFinished>().Dispatch();
			World.Run(3);
		}
		// Skipping sends the out-finished signal once, and after 1.1 seconds the object is
		// destroyed; Unity's overloaded == makes a destroyed object equal null.
		intro.OnSkipButtonClick();
		Assert.Equal(1, finished);
		World.Run(1.1f);
		Assert.True(go == null);
	}

	// ---- 2. Age gate ----

	/// <summary>The age gate with its wheel of ages; the wheel's centre trigger picks the row of that age.</summary>
	static ModalUnderAgeScreenPopup AgeGate(string row)
	{
		// The wheel's scroll view, year row template, anchors and arrows are built under the gate
		// just as the popup expects to find them.
		var gate = UI("UnderAgeScreen").AddComponent<ModalUnderAgeScreenPopup>();
		var wheel = UI("Wheel", gate.gameObject).AddComponent<ModalUnderAgeScrollControl>();
		wheel.scrollView = wheel.gameObject.AddComponent<ScrollRect>();
		wheel.ItemTamplateYear = UI("Year", wheel.gameObject);
		wheel.ItemTamplateYear.AddComponent<BoxCollider2D>();
		UI<Text>("YearNumberText", wheel.ItemTamplateYear);
		wheel.ParentAnch = UI<RectTransform>("Years", wheel.gameObject);
		wheel.UpAnch = UI<RectTransform>("Up", wheel.gameObject);
		wheel.CentarAnch = UI<RectTransform>("Centre", wheel.gameObject);
		wheel.DownAnch = UI<RectTransform>("Down", wheel.gameObject);
		wheel.ArrowUpButton = UI("ArrowUp", wheel.gameObject);
		wheel.ArrowDownButton = UI("ArrowDown", wheel.gameObject);
		var centre = wheel.CentarAnch.gameObject.AddComponent<AnchCenterTriger>();
		// A short run lets the wheel make its year rows under ParentAnch, named "item_" plus the
		// age, so Find can return the row asked for.
		World.Run(0.1f);
		// OnTriggerEnter2D is not public, so the helper calls it by name, passing the row's
		// collider. This stands in for the row scrolling into the centre and picks that age.
		Call(centre, "OnTriggerEnter2D", wheel.ParentAnch.Find(row).GetComponent<Collider2D>());
		return gate;
	}

	[Fact]
	public void TheAgeGateRecordsTheAnswerAllowsSocialFromThirteenAndGivesTheBirthYearToTheAudience()
	{
		var context = Started();
		// Age 20 is at least 13, so the answer is saved, social is allowed, the audience gets age
		// 20, and the gate hides.
		var gate = AgeGate("item_20");
		gate.OnClickAgeOkButton();

		Assert.Equal(1, PlayerPrefs.GetInt("isAgePromptAnswered"));
		Assert.Equal(1, PlayerPrefs.GetInt("isSocialNetworkAllowed"));
		Assert.Equal(20, context.Get<IAudience>().GetAge());
		Assert.False(gate.gameObject.activeSelf);
	}

	[Fact]
	public void UnderThirteenSocialIsNotAllowedAndAnUnsetAgeIsRefused()
	{
		var context = Started();
		// Row 0 counts as no age chosen, so OK saves neither key.
		AgeGate("item_0").OnClickAgeOkButton();
		Assert.False(PlayerPrefs.HasKey("isAgePromptAnswered"));
		Assert.False(PlayerPrefs.HasKey("isSocialNetworkAllowed"));

		// Age 12 is answered but under 13, so isSocialNetworkAllowed is saved as 0.
		AgeGate("item_12").OnClickAgeOkButton();
		Assert.Equal(1, PlayerPrefs.GetInt("isAgePromptAnswered"));
		Assert.Equal(0, PlayerPrefs.GetInt("isSocialNetworkAllowed"));
		Assert.Equal(12, context.Get<IAudience>().GetAge());
	}

	// ---- 3. Scene loading and restart after absence ----

	[Fact]
	public void LoadingTheMapGoesThroughTheMaskedMainAndAdditiveScenesFillingTheBar()
	{
		var context = Started();
		var loaded = new List<string>();
		// Scene names are collected in load order; the handler is removed in finally so a failing
		// assert cannot leave it attached for later tests.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> record = (scene, mode) => loaded.Add(scene.name);
		SceneManager.sceneLoaded += record;
		bool done = false;
		context.Get<LastAdditiveSceneLoaded>().AddListener(() => done = true);
		try
		{
			LevelLoader.LoadMap();
			World.Run(3);
		}
		finally { SceneManager.sceneLoaded -= record; }

		// The map goes through the Load scene first, then Map and the additive MapUI. The last
		// additive load fires LastAdditiveSceneLoaded.
		Assert.Equal(new[] { "Load", "Map", "MapUI" }, loaded);
		Assert.True(done);
		// The fill image ends 672 wide, checked to one decimal place, and the loading panel is
		// hidden.
		Assert.Equal(672f, LevelLoader.Loader.loadingAmountImage.rectTransform.sizeDelta.x, 1);
		Assert.False(LevelLoader.Loader.LevelLoadingPanel.gameObject.activeSelf);
	}

	[Fact]
	public void AnInterstitialIsAskedForOnTheMapAfterEnoughLevelLoads()
	{
		// With max level 5, the first map load asks for no interstitial. After three level loads
		// the next map load asks once, and the play-session count goes back to 0.
		var context = Started();
		int asked = 0;
		context.Get<RequestInterstitialSignal>().AddListener(() => asked++);
		context.Get<ProgressStateModel>().SetMaxLevel(5);
		LevelLoader.LoadMap();
		World.Run(3);
		Assert.Equal(0, asked);

		for (int i = 0; i < 3; i++) { LevelLoader.LoadLevel(); World.Run(3); }
		LevelLoader.LoadMap();
		World.Run(3);
		Assert.Equal(1, asked);
		Assert.Equal(0, context.Get<InterstitialChecker>().PlaySessionCount);
	}

	[Fact]
	public void AfterAnHourAwayTheGameRestartsAndEndsTheMatchButNotOnTapToPlayOrSooner()
	{
		// The match in level 3 shows how leaving for an hour ends a running match.
		var context = Started();
		context.Get<MatchStateModel>().StartMatchInLevel("3");
		var resume = new GameObject("GameResume").AddComponent<GameResume>();
		// OnApplicationFocus is private and takes a bool. false stamps the time focus was lost,
		// which the test then moves two hours back before focus returns.
		Call(resume, "OnApplicationFocus", false);
		Set(resume, "_unfocusedTime", System.DateTime.Now.AddHours(-2));
		Call(resume, "OnApplicationFocus", true);
		World.Run(0.1f);
		// While TapToPlay is the active scene, a return after two hours leaves it active.
		Assert.Equal("TapToPlay", SceneManager.GetActiveScene().name);

		SceneManager.LoadScene("Map");
		World.Run(0.1f);
		resume = new GameObject("GameResume").AddComponent<GameResume>();
		// A new GameResume is made for the Map scene. A 59-minute absence is below the hour, so
		// Map stays active.
		Set(resume, "_unfocusedTime", System.DateTime.Now.AddMinutes(-59));
		Call(resume, "OnApplicationFocus", true);
		World.Run(0.1f);
		Assert.Equal("Map", SceneManager.GetActiveScene().name);

		// At 61 minutes the game loads Restart and the match status goes back to Ready.
		Set(resume, "_unfocusedTime", System.DateTime.Now.AddMinutes(-61));
		Call(resume, "OnApplicationFocus", true);
		World.Run(0.1f);
		Assert.Equal("Restart", SceneManager.GetActiveScene().name);
		Assert.Equal(MatchStatus.Ready, context.Get<MatchStateModel>().MatchStatus);
	}

	// ---- 4. Choose the hero ----

	/// <summary>Opens a popup from its prefab path and starts it, as the corridor and the map do.</summary>
	static T Open<T>(GameContext context, string path, System.Action start) where T : Component
	{
		// The prefab path is queued in the modality manager as a masked popup. The start action
		// then sends the signal the popup waits for. After a short run the first component of type
		// T in the scene is returned.
		context.Get<IModalityManager>().Add(new AppModalHandle(path, IModalMaskType.Masked), true, false);
		start();
		World.Run(0.1f);
		return Object.FindObjectOfType<T>();
	}

	[Fact]
	public void ChoosingTammySelectsHerGrantsAndWearsHerClassicCostumeAndClosesThePopup()
	{
		var context = Started();
		// Passing the started signal's Dispatch as the start action opens the popup the same way
		// the map does.
		var popup = Open<ModalSelectHeroPopup>(context, "Prefabs/Popup/Map/SelectHeroPopup", context.Get<ModalSelectHeroPopupStarted>().Dispatch);
		popup.OnClickHandlerTammy();
		// The popup closes only on its animation's finished event, which the test raises by hand.
		popup.GetComponent<MapUIAnimEvents>().AnimModalSelectHeroPopupFinished();
		World.Run(0.1f);

		var inventory = context.Get<InventoryStateModel>();
		// Choosing TAMMY selects her, marks CostumeTaffyClassic in use, saves that the popup was
		// shown and removes the popup.
		Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
		Assert.True(inventory.ItemInUse("CostumeTaffyClassic"));
		Assert.True(context.Get<MapStateModel>().IsSelectHeroPopupShown());
		Assert.Null(Object.FindObjectOfType<ModalSelectHeroPopup>());
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.NONE;
	}

	[Fact]
	public void ChoosingTomAfterTammyWearsOnlyHisCostumeGrantedOnce()
	{
		var context = Started();
		var inventory = context.Get<InventoryStateModel>();
		var popup = Open<ModalSelectHeroPopup>(context, "Prefabs/Popup/Map/SelectHeroPopup", context.Get<ModalSelectHeroPopupStarted>().Dispatch);
		// Choosing Tom after Tammy swaps the worn costume. Clicking Tom twice still leaves one Tom
		// costume in the inventory.
		popup.OnClickHandlerTammy();
		popup.OnClickHandlerTom();
		popup.OnClickHandlerTom();

		Assert.Equal(GameDefinitions.Cheaters.TOM, GameDefinitions.selectedCheater);
		Assert.True(inventory.ItemInUse("CostumeClassicTom"));
		Assert.False(inventory.ItemInUse("CostumeTaffyClassic"));
		Assert.Equal(1, inventory.GetQuantity("CostumeClassicTom"));
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.NONE;
	}

	// ---- 5. Corridor ----

	[Fact]
	public void TappingAnUnlockedDoorInTheCorridorOpensItsMapAndReportsTheClassEntered()
	{
		var context = Started();
		context.Get<MapStateModel>().AddToUnlockedDoors("CorridorDoor_CelebAward");
		// LogCapture gathers log lines so the test can check the class-entered event and its door
		// id, and that nothing logged an error.
		var corridor = Corridor();
		using (var log = new LogCapture())
		{
			// Door 1 is the unlocked door, so the tap sets its config as
			// LevelLoader.doorConfigData and loads Map. Afterwards FirstTimeStart is saved as 1.
			TapDoor(corridor, 1);
			Assert.Equal("CorridorDoor_CelebAward", LevelLoader.doorConfigData.id);
			Assert.Equal("Map", RunUntilScene("Map"));
			Assert.True(log.Has("classEntered") && log.Has("classID=CorridorDoor_CelebAward"));
			Assert.Empty(log.Errors);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("FirstTimeStart"));
	}

	[Fact]
	public void TheFirstDoorStartsLevelOneUntilItHasStarsThenOpensItsMap()
	{
		var context = Started();
		// Door 0 with no stars on level 1 starts level 1. With one star the same tap opens its
		// map, and the door data has index 1.
		TapDoor(Corridor(), 0);
		Assert.Equal("Game", RunUntilScene("Game"));
		Assert.Equal("1", context.Get<MatchStateModel>().GetLevel());

		Stars(context, "1", 1);
		TapDoor(Corridor(), 0);
		Assert.Equal("Map", RunUntilScene("Map"));
		Assert.Equal(1, LevelLoader.doorConfigData.index);
	}

	[Fact]
	public void OnTheFirstVisitTheCorridorAsksForTheHeroThenRidesToTheFirstDoor()
	{
		var context = Started();
		CorridorController corridor = null;
		// The corridor is built as soon as CorridorCT5 finishes loading, so its controller sees
		// the first visit when it starts.
		UnityEngine.Events.UnityAction<Scene, LoadSceneMode> build = (scene, mode) => { if (scene.name == "CorridorCT5") corridor = Corridor(); };
		bool tutorial = false;
		context.Get<TutorialClickOnFirstDoorInCorridorStart>().AddListener(() => tutorial = true);
		SceneManager.sceneLoaded += build;
		try { TapToPlay().OnClickHandlerLoadLevel("CorridorCT5"); RunUntilScene("CorridorCT5"); }
		finally { SceneManager.sceneLoaded -= build; }
		Assert.True(SceneManager.GetSceneByName("UIMap").isLoaded);
		// On arrival the corridor camera waits at x 50 with UIMap loaded. After 1.1 seconds the
		// hero popup is up.
		Assert.Equal(50, corridor.Camera.transform.position.x);
		World.Run(1.1f);

		var popup = Object.FindObjectOfType<ModalSelectHeroPopup>();
		// Choosing a hero and raising the popup's closing event starts the ride. After 4.5 seconds
		// the camera is at x 0, within two decimals, and the first-door tutorial signal has fired.
		popup.OnClickHandlerTom();
		popup.GetComponent<MapUIAnimEvents>().AnimModalSelectHeroPopupFinished();
		World.Run(4.5f);
		Assert.Equal(0, corridor.Camera.transform.position.x, 2);
		Assert.True(tutorial);
		GameDefinitions.selectedCheater = GameDefinitions.Cheaters.NONE;
	}

	[Fact]
	public void TheDoorsCorridorEntersOnlyADoorThatIsUnlocked()
	{
		var context = Started();
		var corridor = new GameObject("Doors").AddComponent<DoorsController>();
		corridor.DoorsParent = new GameObject("DoorsParent").transform;
		new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>().shopImages = new List<Image>();
		World.Run(0.1f);
		// The doors under DoorsParent are named and ordered as the private _doorsConfigData list.
		// The third sits at x 14.
		var doors = Get<List<ItemConfigData>>(corridor, "_doorsConfigData");
		Assert.Equal(doors.Select(d => d.name), corridor.DoorsParent.Cast<Transform>().Select(d => d.name));
		var door = corridor.DoorsParent.GetChild(2);
		Assert.Equal(14, door.position.x);

		// A tap's raycast hits the door's root collider, whose transform names its row.
		Set(corridor, "_currentDoorConfigData", Get<Dictionary<Transform, ItemConfigData>>(corridor, "_doors")[door]);
		corridor.ClickOnDoor();
		World.Run(1);
		// The door is locked, so the scene stays TapToPlay and the unlock popup opens with taps
		// off. Taps come back only when the popup's out animation ends.
		Assert.Equal("TapToPlay", SceneManager.GetActiveScene().name);
		var unlock = Object.FindObjectOfType<ModalPopupUnlockDoor>();
		Assert.False(Get<bool>(corridor, "_tapEnabled"));
		unlock.OnClickHandlerClose();
		unlock.GetComponent<MapUIAnimEvents>().AnimModalUnlockDoorAnimOutFinished();
		Assert.True(Get<bool>(corridor, "_tapEnabled"));

		// Once the same door is unlocked, the click makes its config the LevelLoader door and
		// loads Map.
		context.Get<MapStateModel>().AddToUnlockedDoors(doors[2].id);
		corridor.ClickOnDoor();
		Assert.Equal(doors[2], LevelLoader.doorConfigData);
		Assert.Equal("Map", RunUntilScene("Map"));
	}

	// ---- 6. Unlock a corridor door ----

	/// <summary>The unlock popup of a door's map, opened as the map opens it for a locked door, online.</summary>
	static ModalPopupUnlockDoor UnlockDoor(GameContext context, string door)
	{
		// The popup is opened online with an empty list of shop images, and its started signal
		// gets the door's config as both arguments.
		context.Get<NetworkCheck>().Online = true;
		new GameObject("MapImagesHolder").AddComponent<MapImagesHolder>().shopImages = new List<Image>();
		var data = context.Get<ItemConfigModel>().GetItem(door);
		return Open<ModalPopupUnlockDoor>(context, "Prefabs/Popup/UnlockDoor", () => context.Get<UnlockDoorModalPopupStarted>().Dispatch(data, data));
	}

	[Fact]
	public void BuyingALockedDoorChargesItsCashAndUnlocksIt()
	{
		var context = Started();
		var currency = context.Get<CurrencyStateModel>();
		// The player starts with 10 hard cash, so adding 15 gives 25. The door costs 20, which
		// leaves 5.
		currency.IncreaseCurrency(Currency.HARD, 15);
		int unlocked = 0;
		context.Get<CorridorDoorUnlocked>().AddListener((door, type) => unlocked++);
		var popup = UnlockDoor(context, "CorridorDoor_CelebAward");
		using (var log = new LogCapture())
		{
			popup.OnClickHandlerBuy();
			// The purchase takes effect with no error logged. CorridorDoorUnlocked fires once and
			// the popup is gone after its out animation.
			popup.GetComponent<MapUIAnimEvents>().AnimModalUnlockDoorAnimOutFinished();
			World.Run(0.1f);
			Assert.Empty(log.Errors);
		}

		Assert.True(context.Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_CelebAward"));
		Assert.Equal(5, currency.GetCurrencyAmount(Currency.HARD));
		Assert.Equal(1, unlocked);
		Assert.Null(Object.FindObjectOfType<ModalPopupUnlockDoor>());
	}

	[Fact]
	public void WithTooLittleCashNothingChangesAndClosingGoesBackToTheCorridor()
	{
		var context = Started();
		// With the starting 10 hard cash the FashionWeek door is not bought: cash stays 10, and
		// the door is neither unlocked nor in the inventory. Closing returns to CorridorCT5.
		var popup = UnlockDoor(context, "CorridorDoor_FashionWeek");
		popup.OnClickHandlerBuy();
		popup.GetComponent<MapUIAnimEvents>().AnimModalUnlockDoorAnimOutFinished();

		Assert.Equal(10, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.HARD));
		Assert.False(context.Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_FashionWeek"));
		Assert.False(context.Get<InventoryStateModel>().HasItem("CorridorDoor_FashionWeek"));
		Assert.Equal("CorridorCT5", RunUntilScene("CorridorCT5"));
	}

	[Fact]
	public void OwningTheFourPaidDoorsGrantsTheFirstAndTheLastDoors()
	{
		var context = Started();
		var inventory = context.Get<InventoryStateModel>();
		// 10 plus 200 is 210. The balance of 10 at the end means the four doors took 200 in all.
		context.Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 200);
		foreach (var door in new[] { "CorridorDoor_CelebAward", "CorridorDoor_FashionWeek", "CorridorDoor_MirrorMall" })
			UnlockDoor(context, door).OnClickHandlerBuy();
		// Three paid doors do not yet grant the last door.
		Assert.False(inventory.HasItem("CorridorDoor_LastComingSoon"));

		// The fourth paid door also grants BarberShop, LastComingSoon and AllClassesUnlockCost.
		UnlockDoor(context, "CorridorDoor_Spikes").OnClickHandlerBuy();
		Assert.True(inventory.HasItem("CorridorDoor_BarberShop"));
		Assert.True(inventory.HasItem("CorridorDoor_LastComingSoon"));
		Assert.True(inventory.HasItem("AllClassesUnlockCost"));
		Assert.Equal(10, context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.HARD));
	}

	[Fact]
	public void BuyingAllDoorsUnlocksEveryDoorOfTheCorridor()
	{
		var context = Started();
		((BillingService)context.Get<IBillingService>()).Paid = true;
		UnlockDoor(context, "CorridorDoor_MirrorMall").OnClickHandlerBuyAll();
		var doors = context.Get<ItemGroupConfigModel>().GetConfig("CorridorDoors").items;
		Assert.All(doors, door => Assert.True(context.Get<MapStateModel>().DoorIsUnlocked(door)));
	}

	// ---- 7. The level map ----

	[Fact]
	public void TheMapShowsEachLevelsStarsUnlocksTheShopAtItsTutorialLevelAndTakesThePinToTheCurrentLevel()
	{
		var context = Started();
		// Stars on levels 2 to 4 leave level 5, station index 4, as the current level.
		Stars(context, "2", 2);
		Stars(context, "3", 1);
		Stars(context, "4", 2);
		using (var log = new LogCapture())
		{
			var map = Map(context, "CorridorDoor_BarberShop");
			World.Run(3);
			Assert.Empty(log.Errors);

			// Station index 1 shows two stars on and one off. Station index 5 shows no stars and
			// cannot be pressed. The current station uses currentLevelSprite and can be pressed.
			var levels = Stations(map);
			Assert.Equal(20, levels.Count);
			Assert.Equal(new[] { map.starOn, map.starOn, map.starOff }, new[] { levels[1].star1.sprite, levels[1].star2.sprite, levels[1].star3.sprite });
			Assert.False(levels[5].stars.activeSelf);
			Assert.Same(map.currentLevelSprite, levels[4].button.image.sprite);
			Assert.True(levels[4].button.interactable);
			Assert.False(levels[5].button.interactable);
			// The pin stops 0.05 to the right of the current station and 0.2 above it.
			Assert.Equal(levels[4].transform.position + new Vector3(0.05f, 0.2f, 0), map.mapPinPointer.transform.position);
			// The shop HUD button is shown here and the character-selection button is hidden.
			Assert.True(map.hudButtons.Single(b => b.enumValue == UIMap.UIMapButtons.SHOP).button.gameObject.activeSelf);
			Assert.False(map.hudButtons.Single(b => b.enumValue == UIMap.UIMapButtons.CHARACTER_SELECTION).button.gameObject.activeSelf);
			// The pin's arrival opens the current level's pre-level popup.
			Assert.True(Object.FindObjectOfType<ModalPopupPreLevel>().gameObject.activeInHierarchy);
		}
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void OnTheDaysFirstVisitTheMapShowsItsDailyRewardAndThePinWaitsUntilThePopupCloses(int levelOneStars)
	{
		var context = Started();
		// LoadingDefinitions is created here as in the other tests that run the map through to a
		// reward or gift box popup.
		new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();
		Stars(context, "1", levelOneStars);
		var currency = context.Get<CurrencyStateModel>();
		int coins = currency.GetCurrencyAmount(Currency.SOFT);
		var map = MapScene(context, "CorridorDoor_BarberShop");
		var home = map.hudButtons.Single(b => b.enumValue == UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR).button.gameObject;
		World.Run(3);
		var reward = Object.FindObjectOfType<ModalPopupDailyReward>();
		// The first visit of the day shows DAY 1 and x50 SOFT and adds 50 soft coins. The home
		// button is hidden and no pre-level popup opens while the reward is up.
		Assert.Equal(new[] { "DAY 1", "x50 SOFT" }, new[] { reward.dayText.text, reward.rewardText.text });
		Assert.Equal(coins + 50, currency.GetCurrencyAmount(Currency.SOFT));
		Assert.False(home.activeSelf);
		Assert.Null(Object.FindObjectOfType<ModalPopupPreLevel>());

		// The back button plays the out animation, whose event closes the popup and lets the pin go on.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		// The back button press is handled, and the popup sets its AnimationOut animator bool; the
		// test then raises the out animation's finished event by hand.
		Assert.True(reward.GetComponent<Animator>().GetBool("AnimationOut"));
		reward.GetComponent<MapUIAnimEvents>().AnimEventDailyRewardAnimationOutFinished();
		World.Run(2.5f);
		Assert.Null(Object.FindObjectOfType<ModalPopupDailyReward>());
		// The pin waits while the popup is open. With 0 stars on level 1 it then goes to station
		// 0, and with 1 star to station 1, 0.2 above the station.
		Assert.Equal(Stations(map)[levelOneStars].transform.position.y + 0.2f, map.mapPinPointer.transform.position.y, 2);
		Assert.True(home.activeSelf);

		// The next visit the same day gives nothing more.
		LevelLoader.LoadMap();
		RunUntilScene("Map");
		MapScene(context, "CorridorDoor_BarberShop");
		World.Run(1);
		Assert.Null(Object.FindObjectOfType<ModalPopupDailyReward>());
		Assert.Equal(coins + 50, currency.GetCurrencyAmount(Currency.SOFT));
	}

	// ---- 8. Pre-level popup and starting a level ----

	/// <summary>The map of the first door with level 1 done and its pin already arrived at level 2, as the first scene leaves it; level 2's gift box opens before its popup.</summary>
	static ModalPopupPreLevel PreLevelOfLevelTwo(GameContext context)
	{
		// Three stars on level 1 and the pin marked as arrived at level 1 put the player on level
		// 2. Opening that station's gift box comes before the pre-level popup, which is then the
		// single active one.
		new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();
		Stars(context, "1", 3);
		context.Get<MapStateModel>().AddLevelWithFinishedPinAnimation(1);
		var map = Map(context, "CorridorDoor_BarberShop");
		OpenGiftBox(Stations(map)[1]);
		World.Run(2.5f);
		return Object.FindObjectsOfType<ModalPopupPreLevel>().Single(p => p.gameObject.activeInHierarchy);
	}

	[Fact]
	public void StartingALevelFromItsPreLevelPopupStartsTheMatchAndLoadsTheLevel()
	{
		var context = Started();
		var popup = PreLevelOfLevelTwo(context);
		Assert.Equal("LEVEL 2", popup.title.text);

		// Start only loads the level after the out animation's event: the match is then Playing in
		// level 2 and Game loads.
		popup.OnClickHandlerStart();
		popup.GetComponent<MapUIAnimEvents>().AnimEventPreLevelAnimationOutFinished();
		Assert.Equal("2", context.Get<MatchStateModel>().GetLevel());
		Assert.Equal(MatchStatus.Playing, context.Get<MatchStateModel>().MatchStatus);
		Assert.Equal("Game", RunUntilScene("Game"));
	}

	[Fact]
	public void TheBoosterAsksForAVideoAndOnlyAWatchedOneGivesTheBoosterAndStarts()
	{
		var context = Started();
		context.Get<NetworkCheck>().Online = true;
		var popup = PreLevelOfLevelTwo(context);
		GameElementData asked = null;
		context.Get<RequestRewardedAdsSignal>().AddListener(reward => asked = reward);
		// The booster asks for a rewarded ad for SummonTom. Before the ad result the match is not
		// yet Playing.
		popup.OnBoosterClicked();
		Assert.Equal("SummonTom", asked.key);
		// Level 2's box gave 3 tokens.
		Assert.Equal(3, context.Get<InventoryStateModel>().GetQuantity("SummonTom"));
		Assert.NotEqual(MatchStatus.Playing, context.Get<MatchStateModel>().MatchStatus);

		// A watched ad adds a fourth token. The out animation's event then starts level 2.
		context.Get<RewardedAdResultSignal>().Dispatch(true, asked);
		Assert.Equal(4, context.Get<InventoryStateModel>().GetQuantity("SummonTom"));
		popup.GetComponent<MapUIAnimEvents>().AnimEventPreLevelAnimationOutFinished();
		Assert.Equal("2", context.Get<MatchStateModel>().GetLevel());
		Assert.Equal("Game", RunUntilScene("Game"));
	}

	// ---- 9. Star gates ----

	[Fact]
	public void AGateOpensWhenTheStarsOfItsLevelsReachItsRequirement()
	{
		var context = Started();
		// With 2 stars on each of levels 2 to 5 the gate reads 11/10. It shows the unlocked
		// sprite, cannot be pressed, and level 6 at index 5 can be pressed.
		foreach (var level in new[] { "2", "3", "4", "5" }) Stars(context, level, 2);
		var map = Map(context, "CorridorDoor_BarberShop", 5);
		var gate = Stations(map, true).Single();
		Assert.Equal("11/10", gate.buttonText.text);
		Assert.Same(map.gateSpriteUnlocked, gate.button.image.sprite);
		Assert.False(gate.button.interactable);
		Assert.Equal(20, Stations(map).Count);
		Assert.True(Stations(map)[5].button.interactable);
	}

	[Fact]
	public void AGateShortOfStarsStaysClosedAndKeepsTheLevelsBehindItLocked()
	{
		var context = Started();
		// With 1 star each the gate reads 7/10. It keeps its closed sprite, can be pressed, and
		// the level behind it stays locked.
		foreach (var level in new[] { "2", "3", "4", "5" }) Stars(context, level, 1);
		var map = Map(context, "CorridorDoor_BarberShop", 5);
		var gate = Stations(map, true).Single();
		Assert.Equal("7/10", gate.buttonText.text);
		Assert.Same(map.gateSprite, gate.button.image.sprite);
		Assert.True(gate.button.interactable);
		Assert.False(Stations(map)[5].button.interactable);
	}

	[Fact]
	public void AClosedGatesPopupShowsItsStarsAndOpensTheGateForItsPriceOnlyWhenThePlayerCanPay()
	{
		var context = Started();
		foreach (var level in new[] { "1", "2", "3", "4", "5" }) Stars(context, level, 1);
		var map = Map(context, "CorridorDoor_BarberShop", 5);
		var behind = Stations(map)[5];
		var cash = context.Get<CurrencyStateModel>();
		// Tapping the closed gate opens its popup, showing 7/10 stars and a price of 20.
		Stations(map, true).Single().OnClickHandlerShowPreLevelPopup();
		var popup = Object.FindObjectOfType<ModalPopupGate>();
		Assert.Equal("7/10", popup.starsText.text);
		Assert.Equal("20", popup.priceText.text);

		// With 10 hard cash the price of 20 cannot be paid, so the gate stays locked and so does
		// the level behind it.
		popup.OnClickHandlerUnlock();
		Assert.Equal(10, cash.GetCurrencyAmount(Currency.HARD));
		Assert.False(context.Get<MapStateModel>().IsGateUnlockedWithCurrency(0));
		Assert.False(behind.button.interactable);

		// 10 plus 15 is 25. Paying 20 leaves 5, marks gate 0 as bought, and makes the level behind
		// it the current, pressable level. The popup is gone after a short run.
		cash.IncreaseCurrency(Currency.HARD, 15);
		popup.OnClickHandlerUnlock();
		Assert.Equal(5, cash.GetCurrencyAmount(Currency.HARD));
		Assert.True(context.Get<MapStateModel>().IsGateUnlockedWithCurrency(0));
		Assert.Same(map.currentLevelSprite, behind.button.image.sprite);
		Assert.True(behind.button.interactable);
		World.Run(0.1f);
		Assert.Null(Object.FindObjectOfType<ModalPopupGate>());
	}

	// ---- 10. Map gift box ----

	/// <summary>Taps the station's gift box and opens it in the unlock popup, taking its reward and playing the box's and the popup's animation events.</summary>
	internal static void OpenGiftBox(LevelStation station)
	{
		// The box's own button opens the unlock popup. After 0.7 seconds a tap and the box
		// animation's finish event open it, 1.7 seconds later a tap takes the reward, and the out
		// animation's event closes the popup.
		station.unlockGiftBox.GetComponent<Button>().onClick.Invoke();
		var popup = Object.FindObjectOfType<ModalUnlockPopup>();
		World.Run(0.7f);
		popup.OnTapHandler();
		popup.giftBox.GetComponent<MysteryBoxAnimatorDispatch>().UnlockGiftBoxAnimFinish();
		World.Run(1.7f);
		popup.OnTapHandler();
		popup.GetComponent<MapUIAnimEvents>().AnimEventUnlockPopupAnimationOutFinished();
		World.Run(0.1f);
	}

	[Fact]
	public void TheGiftBoxOfTheCurrentLevelUnlocksItsPowerupAndAnnouncesIt()
	{
		var context = Started();
		Stars(context, "2", 1);
		// Station 2's box can be tapped once level 2 has a star and the pin has arrived there.
		context.Get<MapStateModel>().AddLevelWithFinishedPinAnimation(2);
		string announced = null;
		context.Get<NewStuffUnlocked>().AddListener(id => announced = id);
		var station = Stations(Map(context, "CorridorDoor_BarberShop"))[2];
		var box = station.unlockGiftBox;
		Assert.True(box.GetComponent<Button>().interactable);

		using (var log = new LogCapture())
		{
			OpenGiftBox(station);
			Assert.Empty(log.Errors);
		}
		// Its powerup Odie is unlocked and announced, the box is hidden and the station records
		// the unlock as seen.
		Assert.True(context.Get<MapStateModel>().ItemIsUnlocked("Odie"));
		Assert.Equal("Odie", announced);
		Assert.False(box.activeSelf);
		Assert.True(station.unlockSeen);
	}

	[Fact]
	public void AnUnlockThatIsNotAnUpgradeGivesItsItemAndAnOpenedBoxIsGoneFromTheMap()
	{
		var context = Started();
		Stars(context, "1", 1);
		context.Get<MapStateModel>().AddLevelWithFinishedPinAnimation(1);
		OpenGiftBox(Stations(Map(context, "CorridorDoor_BarberShop"))[1]);
		// Level 2's box gives 3 SummonTom tokens. After the map reloads, that station has no gift
		// box.
		Assert.Equal(3, context.Get<InventoryStateModel>().GetQuantity("SummonTom"));

		LevelLoader.LoadMap();
		RunUntilScene("Map");
		Assert.Null(Stations(Map(context, "CorridorDoor_BarberShop"))[1].unlockGiftBox);
	}
}
