using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of settings, prompts, tutorials, achievements, events, analytics and tools.</summary>
public class SettingsTutorialsAndToolsTests
{
	/// <summary>The corridor scene's UI (with the level loader the first scene keeps).</summary>
	internal static UIMap Corridor()
	{
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		var go = new GameObject("UIMap");
		// The object stays inactive until every field below is set; activating it then wakes the
		// UIMap with them in place.
		go.SetActive(false);
		var ui = go.AddComponent<UIMap>();
		ui.UIRoot = new GameObject("UIRoot");
		// A child named Shop under the root is what a later test looks up to see whether the shop
		// is shown.
		new GameObject("Shop").transform.SetParent(ui.UIRoot.transform);
		// The tutorial's hand is under the root's "TutorialMap", which the corridor's tutorials leave shown.
		var tutorial = Fill(go.AddComponent<TutorialMapUI>(), typeof(Pulsar), typeof(Button));
		tutorial.tutorialHand.transform.SetParent(new GameObject("TutorialMap").transform);
		// The hand ends up at UIRoot/TutorialMap/tutorialHand.
		tutorial.tutorialHand.transform.parent.SetParent(ui.UIRoot.transform);
		ui.meButtonIcone = new GameObject("Me").AddComponent<Image>();
		ui.hudButtons = new List<UIMap.UIMapButtonPair>();
		go.SetActive(true);
		// A fifth of a second of frames lets the UI's start code run before it is returned.
		World.Run(0.2f);
		return ui;
	}

	/// <summary>Gives each unset object field of the script a child holding what the field names, as the scene's objects would.</summary>
	internal static T Fill<T>(T script, params System.Type[] extra) where T : Component
	{
		// Only public instance fields are filled; private ones are left as they are.
		foreach (var field in typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
		{
			var type = field.FieldType;
			// A field is skipped unless it holds a GameObject or a Component, and also when it
			// already refers to a live object. The comparison goes through UnityEngine.Object, so
			// a destroyed object counts as unset.
			if (!(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || field.GetValue(script) as Object != null) continue;
			// The child takes the field's name and a RectTransform, so a Transform or
			// RectTransform field can use it as it is.
			var child = new GameObject(field.Name, typeof(RectTransform));
			child.transform.SetParent(script.transform, false);
			foreach (var more in extra) child.AddComponent(more);
			// GameObject fields get the child itself, and Transform or RectTransform fields get
			// its transform. Any other field gets a component of its type already on the child,
			// such as one of the extras, or else a newly added one. For example, with typeof(Text)
			// as an extra, a Text field gets the Text already there.
			field.SetValue(script, type == typeof(GameObject) ? child : type == typeof(Transform) || type == typeof(RectTransform) ? child.transform : child.GetComponent(type) ?? child.AddComponent(type));
		}
		return script;
	}

	/// <summary>The log lines written while the action runs.</summary>
	internal static List<string> Logged(System.Action action)
	{
		var lines = new List<string>();
		// Only the message is kept, not the stack or the log type.
		Application.LogCallback keep = (message, stack, type) => lines.Add(message);
		Application.logMessageReceived += keep;
		// The finally block removes the handler even if the action throws, so later code is not
		// still collecting.
		try { action(); }
		finally { Application.logMessageReceived -= keep; }
		return lines;
	}

	internal static T Popup<T>() where T : Component
	{
		// Only views whose AppModalView has a Handle count. SingleOrDefault gives null when none
		// does and throws when more than one does.
		return Object.FindObjectsOfType<T>().SingleOrDefault(p => p.GetComponent<AppModalView>().Handle != null);
	}

	[Fact]
	public void SettingsMuteAndUnmuteTheSoundLayersKeepTheChoiceAndOpenTheirPopups()
	{
		var context = World.Start();
		Corridor().OnClickHandlerSettings();
		var settings = Popup<ModalPopupSettings>();
		var sound = context.Get<SoundManager>();

		// Sound and music are muted in turn. Each layer has its own PlayerPrefs key, so unmuting
		// sound afterwards leaves music at 1.
		settings.OnSoundToggleButton();
		settings.OnMusicToggleButton();
		Assert.True(sound.IsLayerMuted(SoundLayer.Main) && sound.IsLayerMuted(SoundLayer.Music));
		// A muted layer is stored as 1 under soundMute/ followed by the layer's name.
		Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Main"));
		Assert.Equal(settings.musicOff, settings.musicButtonIcon.sprite);
		settings.OnSoundToggleButton();
		Assert.False(sound.IsLayerMuted(SoundLayer.Main));
		Assert.Equal(0, PlayerPrefs.GetInt("soundMute/Main"));
		Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Music"));

		settings.OnCreditsButtonCliced();
		var credits = Popup<ModalCreditsPanel>();
		credits.OnCloseClickButton();
		// The close button starts the out animation; its finish event is called here, and only
		// then is the popup gone.
		credits.GetComponent<MapUIAnimEvents>().AnimCreditsPanelOutFinished();
		Assert.Null(Popup<ModalCreditsPanel>());
		settings.OnClickHandlerDailyReward();
		// The daily reward popup is found by the end of its prefab path.
		Assert.Contains(Object.FindObjectsOfType<AppModalView>(), v => v.Handle != null && v.Handle.PrefabPath.EndsWith("DailyRewardPopUp"));
		// Replay is checked through the log, where a line naming an IntroVideo/ path must appear.
		Assert.Contains(Logged(settings.OnClickReplayButton), l => l.Contains("IntroVideo/"));
	}

	[Fact]
	public void RestoringPurchasesFindsNothingAndRefreshesTheShopAndTheTutorialFlags()
	{
		var context = World.Start();
		// The static flag is reset first because it outlives a single test; it must read true
		// after the restore.
		ModalPopupShop.refreshAfterPurchasesRestored = false;
		var map = context.Get<MapStateModel>();
		map.AddToUnlockedHudButtons("SHOP");
		Corridor().OnClickHandlerSettings();
		World.Run(0.1f);
		// The network is turned on only after the settings open, just before the restore is
		// clicked.
		context.Get<NetworkCheck>().Online = true;

		var settings = Popup<ModalPopupSettings>();
		settings.OnClickHandlerRestorePurchase();
		World.Run(0.1f);

		// A restore that finds nothing still sets PurchasesRestored and the first-powerup-upgrade
		// tutorial flag. Its progress popup is gone after a tenth of a second.
		Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));
		Assert.True(ModalPopupShop.refreshAfterPurchasesRestored);
		Assert.True(map.IsTutorialFirstPowerupUpgradeShown());
		Assert.Null(Popup<ModalPopupRestoringPurchases>());
		settings.OnClickHandlerClose();
		settings.GetComponent<MapUIAnimEvents>().AnimEventSettingsPopupAnimationOutFinished();
		Assert.Null(Popup<ModalPopupSettings>());
	}

	[Fact]
	public void RestoreRunsOnlyOnlineOnceAClickAndByItselfOnceADeviceOnAndroid()
	{
		var context = World.Start();
		var restored = 0;
		// restored counts each time the billing service signals that a restore finished.
		context.Get<IBillingService>().purchasesRestoredSignal.AddListener(done => restored++);
		Corridor();
		// Offline, a click restores nothing.
		context.Get<RestorePurchaseClicked>().Dispatch();
		Assert.Equal(0, restored);

		context.Get<NetworkCheck>().Online = true;
		context.Get<RestorePurchaseClicked>().Dispatch();
		// Online, the click still leaves the count at 0. The single restore comes only after the
		// corridor is built twice and the settings open, and then the settings hide their restore
		// button.
		Assert.Equal(0, restored);
		Corridor();
		Corridor().OnClickHandlerSettings();
		Assert.Equal(1, restored);
		Assert.False(Popup<ModalPopupSettings>().RestorePurchasesButton.activeSelf);
	}

	[Fact]
	public void ACloudSyncShowsTheUpdatingDialogUntilItCompletes()
	{
		var context = World.Start();
		context.Get<NetworkCheck>().Online = true;
		// This test loads the Map scene itself rather than building its objects by hand.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Map");
		World.Run(0.1f);

		context.Get<ModelSyncStartSignal>().Dispatch();
		// Unity names an instantiated prefab with a "(Clone)" suffix, so the dialog is found by
		// that name.
		Assert.NotNull(GameObject.Find("UpdatingGameProgress(Clone)"));
		context.Get<ModelSyncCompletedSignal>().Dispatch();
		World.Run(0.1f);
		Assert.Null(GameObject.Find("UpdatingGameProgress(Clone)"));
		// After the completed sync, PurchasesRestored is also 1.
		Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));
	}

	[Fact]
	public void RateUsShowsAtTheConfiguredLevelsOnlyAndRecordsTheAnswerOnce()
	{
		var context = World.Start();
		new GameObject("RateUs").AddComponent<RateUsManager>();
		var show = context.Get<ShowRateUsPanel>();
		var map = context.Get<MapStateModel>();

		// A request at level 6 shows nothing. The one at level 5 shows the popup after a tenth of
		// a second, and only level 5 is recorded as shown.
		show.Dispatch(6);
		Assert.Null(Popup<ModalPopupRateUs>());
		show.Dispatch(5);
		World.Run(0.1f);
		var rateUs = Popup<ModalPopupRateUs>();
		// Later is answered, and the out animation's end is then called as the animator would.
		rateUs.OnLaterClicked();
		rateUs.GetComponent<MapUIAnimEvents>().AnimEventRateUsAnimationOutFinished();

		Assert.Equal(RateUsDialogResult.Later, ((RateUsService)context.Get<IRateUsService>()).lastResult);
		Assert.True(map.RateUsShowedAtLevel(5) && !map.RateUsShowedAtLevel(6));
		Assert.Null(Popup<ModalPopupRateUs>());
	}

	[Fact]
	public void RateUsNeedsTheNetworkToRateAndNeverShowsAgainOnceAsked()
	{
		var context = World.Start();
		new GameObject("RateUs").AddComponent<RateUsManager>();
		var rateService = (RateUsService)context.Get<IRateUsService>();
		context.Get<ShowRateUsPanel>().Dispatch(12);
		World.Run(0.1f);
		var rateUs = Popup<ModalPopupRateUs>();
		// With "never show" ticked, the answer also blocks the later request at level 25.
		rateUs.NeverShowToggle.isOn = true;

		// Offline, rating records no answer; once online, the same click records Rate.
		rateUs.OnRateUsClicked();
		Assert.Null(rateService.lastResult);
		context.Get<NetworkCheck>().Online = true;
		rateUs.OnRateUsClicked();
		Assert.Equal(RateUsDialogResult.Rate, rateService.lastResult);
		rateUs.GetComponent<MapUIAnimEvents>().AnimEventRateUsAnimationOutFinished();

		context.Get<ShowRateUsPanel>().Dispatch(25);
		Assert.Null(Popup<ModalPopupRateUs>());
		// The level index stays at the 12 where it was shown; the refused request at 25 does not
		// change it.
		Assert.Equal(12, RateUsManager.GetRateUsLevelIndex);
	}

	/// <summary>
	/// The level scene's game, woken with its level and its mode set as InitializeLevel sets them, but not started:
	/// the level's objects (room, patrons, hero, watcher) are the level play's part and are not built here.
	/// </summary>
	internal static Game Level(string id, GameDefinitions.GameModes mode = GameDefinitions.GameModes.BASIC)
	{
		// Disabling the Game right after AddComponent keeps Start and Update from running on a
		// game with no room, patrons or hero; Awake has already run by then.
		var game = new GameObject("Game").AddComponent<Game>();
		game.enabled = false;
		game.level = new LevelConfigData { id = id, gameMode = mode };
		// LevelData is built from the config, so a test that changes the config afterwards must
		// rebuild it, as the analytics test does.
		game.levelData = new LevelData(game.level);
		// SetGameMode is private, so it is called through reflection with no arguments.
		typeof(Game).GetMethod("SetGameMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(game, null);
		return game;
	}

	[Fact]
	public void TheBackButtonInTheCorridorOpensTheQuitPopupWhoseOkQuits()
	{
		var context = World.Start();
		Corridor();
		new GameObject("BackHandler").AddComponent<CorridorNativeBackHandler>();
		World.Run(0.1f);

		// A true result means the press was handled, here by opening the quit popup.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		var quit = Popup<ModalPopupQuitApp>();
		// The popup counts as opening when its animator's AnimationIn flag is true.
		Assert.True(quit.GetComponent<Animator>().GetBool("AnimationIn"));
		quit.OnClickHandlerOkButton();
		// The quit asked for by OK is seen through Application.quitRequested.
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void BackOnTheMapGoesToTheCorridorAndInTheFirstLevelOffersToQuitElsePauses()
	{
		var context = World.Start();
		int quits = 0, pauses = 0;
		context.Get<QuitAppModalOpen>().AddListener(() => quits++);
		context.Get<PausePanelModalOpen>().AddListener(() => pauses++);
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		UnityEngine.SceneManagement.SceneManager.LoadScene("Map");
		World.Run(0.1f);
		var map = new GameObject("BackHandler").AddComponent<MapNativeBackHandler>();
		World.Run(0.1f);
		// The press through the service reports handled; calling the map handler directly
		// afterwards returns false.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		Assert.False(map.HandleBackButtonPress());
		World.Run(5);
		// Five seconds let the loader bring the CorridorCT5 scene to the front.
		Assert.Equal("CorridorCT5", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		var level = new GameObject("BackHandler").AddComponent<LevelNativeBackHandler>();
		// Each Level call makes a new Game, so the presses that follow it fall first in level 1
		// and then in level 2.
		Level("1");
		level.HandleBackButtonPress();
		Level("2");
		level.HandleBackButtonPress();
		// There must be exactly two responses, and one of them a quit, so the other is a pause.
		Assert.Equal(0, quits + pauses - 2);
		Assert.Equal(1, quits);
	}

	[Fact]
	public void TheLevelTutorialShowsItsStepsOverAnOverlayThatPausesTheGame()
	{
		LevelScene.Load("1");
		var tutorial = Object.FindObjectOfType<TutorialLevel>();
		var game = Game.game;
		LevelScene.StartGameplay();
		Assert.Equal(GameDefinitions.tutorialLevelSteps[TutorialLevel.TutorialStep.MAIN_STEP_1], tutorial.baloonText.text);
		Assert.False(tutorial.overlayMask.gameObject.activeSelf);

		LevelScene.WalkToPatron(0);
		World.Run(4);
		Assert.Equal(GameDefinitions.tutorialLevelSteps[TutorialLevel.TutorialStep.MAIN_STEP_2], tutorial.baloonText.text);
		// Once the first patron is fed and four seconds pass, step 2 shows over the overlay with
		// the game paused. A tap on the overlay unpauses it, and four seconds later step 3 is up.
		Assert.True(tutorial.overlayMask.gameObject.activeSelf);
		Assert.True(game.isPaused);

		tutorial.OnClickHandlerOverlay();
		World.Run(4);
		Assert.False(game.isPaused);
		Assert.False(tutorial.overlayMask.gameObject.activeSelf);
		Assert.Equal(GameDefinitions.tutorialLevelSteps[TutorialLevel.TutorialStep.MAIN_STEP_3], tutorial.baloonText.text);
	}

	/// <summary>Each shipped tutorial level played as a player does (time passes, the watcher's warning plays as its animator would, the hero feeds the first patron where asked) until its first step shows; level 9 after Odie's gift box was opened on the map.</summary>
	[Theory]
	[InlineData("1", TutorialLevel.TutorialStep.MAIN_STEP_1, false)]
	[InlineData("2", TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1, false)]
	[InlineData("3", TutorialLevel.TutorialStep.TIMER_STEP_1, false)]
	[InlineData("4", TutorialLevel.TutorialStep.BEAM_1, false)]
	[InlineData("5", TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1, false)]
	[InlineData("6", TutorialLevel.TutorialStep.INTRODUCING_POWERUP_STEP_1, false)]
	[InlineData("7", TutorialLevel.TutorialStep.HUNGER_STEP_1, false)]
	[InlineData("8", TutorialLevel.TutorialStep.ANGER_STEP_1, true)]
	[InlineData("9", TutorialLevel.TutorialStep.POWERUP_ODIE_STEP_1, false)]
	public void EachTutorialLevelShowsItsFirstStepWhenItsPlayComesToIt(string level, TutorialLevel.TutorialStep first, bool feed)
	{
		// Only level 9 needs setup. Level 2 gets one star and its pin animation is marked
		// finished, so the map opens the gift box at station index 2, the third level in path
		// order.
		var context = LevelScene.Load(level, level != "9" ? null : c =>
		{
			MapScenes.Stars(c, "2", 1);
			c.Get<MapStateModel>().AddLevelWithFinishedPinAnimation(2);
			MapJobsTests.OpenGiftBox(MapScenes.Stations(MapScenes.Map(c, "CorridorDoor_BarberShop"))[2]);
		});
		var started = new List<TutorialLevel.TutorialStep>();
		// Every step start is recorded, so the final check proves that the first step came alone.
		context.Get<TutorialStepStarted>().AddListener(started.Add);
		using (var log = new LogCapture())
		{
			LevelScene.StartGameplay();
			if (feed) LevelScene.WalkToPatron(0);
			// The loop runs at most 20 seconds at 30 frames a second (600 frames) and stops at the
			// first step.
			for (int frame = 0; frame < 20 * 30 && started.Count == 0; frame++)
			{
				// On each frame the beam is in WARNING_OPEN, its warning is played through by hand
				// before the frame runs.
				if (Game.game.watcherBeam.state == WatcherBeam.State.WARNING_OPEN) WatcherTests.PlayWarning(Game.game.watcherBeam);
				Engine.RunFrames(1);
			}
			// No exception may be logged while the level plays.
			Assert.Empty(log.Errors);
		}
		Assert.Equal(new[] { first }, started);
		Assert.Equal(GameDefinitions.tutorialLevelSteps[first], Object.FindObjectOfType<TutorialLevel>().baloonText.text);
	}

	/// <summary>The corridor scene's doors: six stations, the camera and the station sign.</summary>
	internal static CorridorController CorridorDoors()
	{
		var go = new GameObject("Corridor");
		go.SetActive(false);
		var corridor = go.AddComponent<CorridorController>();
		corridor.Camera = new GameObject("Main Camera").AddComponent<Camera>();
		for (int i = 0; i < 6; i++)
		{
			corridor.StationsPositions.Add(new GameObject("Station" + i).AddComponent<StationController>());
			// The stations stand 20 units apart on x, so the camera at station 1 sits at x = 20.
			corridor.StationsPositions[i].transform.position = new Vector3(i * 20, 0, 0);
		}
		corridor.CorridorUiController = Fill(new GameObject("CorridorUI").AddComponent<CorridorUIController>(), typeof(Text));
		// An empty label list is set, so the sign has no station names.
		corridor.CorridorUiController.IndexLabels = new StationStruct[0];
		corridor.MotionBlurs = new GameObject("MotionBlurs");
		go.SetActive(true);
		return corridor;
	}

	[Fact]
	public void TheCorridorShowsTheNextDoorOnceAfterTheMapSentThePlayerThere()
	{
		var context = World.Start();
		var map = context.Get<MapStateModel>();
		// The go-to-corridor map tutorial is marked shown before the corridor is built.
		map.SetTutorialGoToCorridorShown();
		var ui = Corridor();
		var corridor = CorridorDoors();
		World.Run(0.1f);
		// Right after the build, the shop is hidden and the next-door tutorial is not yet
		// recorded.
		Assert.False(ui.UIRoot.transform.Find("Shop").gameObject.activeSelf);
		Assert.False(map.IsTutorialCheckNextDoorInCorridorShown());

		// After 3.5 more seconds the tutorial is recorded, the camera is at station 1 (x = 20) and
		// the hand shows at 320 degrees, within one.
		World.Run(3.5f);
		Assert.True(map.IsTutorialCheckNextDoorInCorridorShown());
		Assert.Equal(corridor.StationsPositions[1].transform.position.x, corridor.Camera.transform.position.x);
		var hand = ui.GetComponent<TutorialMapUI>().tutorialHand;
		Assert.True(hand.activeInHierarchy);
		Assert.Equal(320f, hand.transform.localEulerAngles.z, 1);
	}

	[Fact]
	public void ComfortingACryingBabyCountsTowardsItsAchievementInTheStateModel()
	{
		var context = World.Start();
		var patron = new GameObject("Baby").AddComponent<Patron>();
		// The patron stays disabled, so only the baby's own code runs on it, with a signal
		// duration of 4.
		patron.enabled = false;
		patron.config = new PatronConfigData { type = PatronConfigData.Type.BABY, signalDuration = 4 };
		patron.animator = patron.gameObject.AddComponent<Animator>();
		var baby = new PatronSpecificBaby(patron);
		baby.AnnounceCrying();

		Assert.False(baby.OverrideArrival());
		// One comfort counts 1 towards the Hacker achievement, and the baby's animator is set to
		// calm.
		Assert.Equal(1, context.Get<AchievementStateModel>().GetAchievementProgress("Hacker"));
		Assert.True(patron.animator.GetBool("calm"));
	}

	[Fact]
	public void AchievementsCompleteAtTheirTargetOnceAndKeepTheirProgressAcrossRuns()
	{
		var context = World.Start();
		var achievements = context.Get<AchievementManager>();
		var state = context.Get<AchievementStateModel>();
		// Progress of 2 does not complete the achievement. Adding 1 reaches 3 and completes it,
		// and the further 5 is not counted, as the reloaded model still reads 3.
		achievements.IncreaseProgress("Lookin_Good", 2);
		Assert.False(state.GetAchievementStatus("Lookin_Good"));
		achievements.IncreaseProgress("Lookin_Good", 1);
		achievements.IncreaseProgress("Lookin_Good", 5);
		achievements.Complete("So_Shiny");

		// A new model reads back what was stored, which shows that progress outlives the first
		// model.
		var reloaded = new AchievementStateModel();
		Assert.Equal(3, reloaded.GetAchievementProgress("Lookin_Good"));
		Assert.True(reloaded.GetAchievementStatus("Lookin_Good"));
		// Complete leaves the achievement's progress at 100, and an untouched achievement reads 0.
		Assert.Equal(100, reloaded.GetAchievementProgress("So_Shiny"));
		Assert.Equal(0, reloaded.GetAchievementProgress("Hacker"));
	}

	/// <summary>The map scenes' UI for the door the corridor opened, with no map pieces to climb.</summary>
	internal static MapUI Map(GameContext context)
	{
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		// The door is set on the loader's static field, as the corridor would leave it.
		LevelLoader.doorConfigData = context.Get<ItemConfigModel>().GetItem("CorridorDoor_BarberShop");
		// Every unlock listed in the Default map config is marked unlocked before the map wakes.
		foreach (var gift in context.Get<MapConfigModel>().GetMapConfigById("Default").unlocks.Values) context.Get<MapStateModel>().AddToUnlocked(gift);
		var go = new GameObject("MapUI");
		go.SetActive(false);
		// Fill without extras gives each object field a bare child; the tutorial is then filled
		// again with Pulsar and Button children.
		var map = Fill(go.AddComponent<MapUI>());
		map.tutorialMap = Fill(map.tutorialMap, typeof(Pulsar), typeof(Button));
		var piece = new GameObject("MapPiece");
		piece.SetActive(false);
		// The piece holds nine stations and stays inactive; it is listed twice in mapPrefabs, one
		// entry for each hill.
		var levels = piece.AddComponent<MapPrefabElement>().levels = new List<LevelStation>();
		for (int i = 0; i < 9; i++)
		{
			var station = new GameObject("Level" + i, typeof(RectTransform));
			station.transform.SetParent(piece.transform);
			levels.Add(station.AddComponent<LevelStation>());
			levels[i].mapUI = map;
			Fill(levels[i], typeof(Image), typeof(Button));
			// The button's image is the Image that Fill's extras put on the same child.
			levels[i].button.image = levels[i].button.GetComponent<Image>();
			levels[i].button.name = "LevelButton";
		}
		map.mapPrefabs = new List<GameObject> { piece, piece };
		map.hudButtons = new List<UIMap.UIMapButtonPair>();
		map.manager.AddComponent<DailyRewardManager>();
		// Three particle-system stars go under the stars effect.
		for (int star = 0; star < 3; star++) new GameObject("Star" + star, typeof(ParticleSystem)).transform.SetParent(map.starsEffectMapPrefab.transform);
		go.SetActive(true);
		// Half a second of frames lets the map build its hills before it is returned.
		World.Run(0.5f);
		return map;
	}

	[Fact]
	public void TheMapsQaCheatsUnlockButtonsOpenEveryLevelAndRefillTheHearts()
	{
		var context = World.Start();
		var map = Map(context);
		// A Text child is given to the win-debug image before the button is used.
		new GameObject("Label", typeof(Text)).transform.SetParent(map.winDebugButtonImage.transform);
		var levels = map.instancedHills.SelectMany(h => h.GetComponentsInChildren<LevelStation>(true)).Select(l => l.button).ToList();
		// SROptions.Current is shared, so the cheat is switched off in finally even if the assert
		// fails; once it is off, the shop button is hidden again.
		try
		{
			SROptions.Current.IsShopCheatUsed = true;
			Assert.True(map.tutorialMap.ShopButton.activeSelf);
		}
		finally { SROptions.Current.IsShopCheatUsed = false; }
		Assert.False(map.tutorialMap.ShopButton.activeSelf);

		// Win-debug toggles. The first press makes every level button interactable and greys its
		// image, and the second brings back the locked ones.
		Assert.Contains(levels, b => !b.interactable);
		map.OnClickHandlerWinDebug();
		Assert.All(levels, b => Assert.True(b.interactable));
		Assert.Equal(Color.gray, map.winDebugButtonImage.color);
		map.OnClickHandlerWinDebug();
		Assert.Contains(levels, b => !b.interactable);

		var energy = context.Get<EnergySystemService>();
		map.OnClickHandlerDebugSpendHeart();
		// One heart spent from full leaves MaxEnergy - 1, and max hearts fills the hearts back up.
		Assert.Equal(energy.MaxEnergy - 1, energy.Energy);
		map.OnClickHandlerDebugMaxHearts();
		Assert.Equal(energy.MaxEnergy, energy.Energy);
	}

	[Fact]
	public void TheLevelsQaCheatsWinWithAllStarsOrLose()
	{
		var context = World.Start();
		var game = Level("4");
		var ui = new GameObject("LevelUI").AddComponent<LevelUI>();
		ui.enabled = false;
		bool? won = null;
		Game.LevelEndCause? failed = null;
		context.Get<LevelWon>().AddListener(massive => won = massive);
		context.Get<LevelFailed>().AddListener(cause => failed = cause);

		// Win reports a massive win with three stars and the level's max score; Lose fails the
		// level with QUIT.
		ui.OnClickHandlerWin();
		Assert.True(won);
		Assert.Equal(3, game.levelData.currentStarIndex);
		Assert.Equal(game.levelData.maxScore, game.score);
		ui.OnClickHandlerLose();
		Assert.Equal(Game.LevelEndCause.QUIT, failed);
	}

	[Fact]
	public void BuildInformationShowsTheBuildsGitStateAndTheLevelLabelsHideInAReleaseBuild()
	{
		World.Start();
		var info = Fill(new GameObject("BuildInfo").AddComponent<BuildInformation>(), typeof(Text));
		// Level 12 exists as a game before the level label wakes; the label still stays hidden
		// with empty text.
		Level("12");
		var level = Fill(new GameObject("CurrentLevel").AddComponent<ShowCurrentLevelUI>(), typeof(Text));
		World.Run(0.1f);

		Assert.False(info.BuildInfoLabel.gameObject.activeSelf);
		info.OnToggle();
		Assert.True(info.BuildInfoLabel.gameObject.activeSelf && info.InputToggle.activeSelf);
		Assert.Contains("Commit | " + GitInfo.GetCommit(), info.BuildInfoLabel.text);
		// GitInfo must give a real commit rather than "unknown", and the label's text must equal
		// GetBuildInfo.
		Assert.NotEqual("unknown", GitInfo.GetCommit());
		Assert.Equal(info.BuildInfoLabel.text, info.GetBuildInfo());
		Assert.False(level.gameObject.activeSelf);
		Assert.Empty(level.CurrentLevelText.text);
	}

	static GameObject Item(string layer, Vector3 position, Vector2 size)
	{
		// The name is also used to look up the layer, so it must be the name of a defined layer.
		var item = new GameObject(layer) { layer = LayerMask.NameToLayer(layer) };
		item.transform.position = position;
		item.AddComponent<BoxCollider2D>().size = size;
		return item;
	}

	[Fact]
	public void TheLayoutDesignerSnapsTheBrushToTheGridWithinItsLimitsAndPicksWhatLiesUnderTheMouse()
	{
		World.Start();
		var designer = new GameObject("LayoutDesigner").AddComponent<LayoutDesignerRoot>();
		var obstacle = Item("Obstacles", new Vector3(2, 3, 0), new Vector2(1, 1));
		var brush = Item("Obstacles", Vector3.zero, new Vector2(1, 2));
		designer.SetBrush(brush, "Plant", "Plant_01", null, LayoutDesignerRoot.BrushMode.DECORATION);

		// The point (1.37, 3.61, 7) is expected at (1.25, 3.5, 0), where both coordinates lie on
		// the quarter grid just below the input and z is dropped. The placement position keeps x
		// and y with a z of 17.5.
		designer.SetBrushPositionFromPosition(new Vector3(1.37f, 3.61f, 7));
		Assert.Equal(new Vector3(1.25f, 3.5f, 0), brush.transform.position);
		Assert.Equal(new Vector3(1.25f, 3.5f, 17.5f), designer.GetPlacementPosition());
		// A far point such as (9, 20) is held at the limits, (4.75, 12.25).
		designer.SetBrushPositionFromPosition(new Vector3(9, 20, 0));
		Assert.Equal(new Vector3(4.75f, 12.25f, 0), brush.transform.position);
		// Two clockwise turns and one turn back leave the brush's z angle at 5 degrees.
		designer.RotateBrushClockwise();
		designer.RotateBrushClockwise();
		designer.RotateBrushAntiClockwise();
		Assert.Equal(5f, brush.transform.localEulerAngles.z, 3);

		// With the brush over the obstacle at (2, 3), the obstacle is picked; a mouse point at
		// (-2, 3) finds nothing.
		designer.SetBrushPositionFromPosition(new Vector3(2.2f, 3.1f, 0));
		Assert.Same(obstacle, designer.PickObjectUnderMouse());
		designer.mousePos = new Vector3(-2, 3, 0);
		Assert.Null(designer.PickObjectUnderMouse());
	}

	[Fact]
	public void ATableBrushIsPushedBackInsideByItsBoundsAndTheLevelDesignerPicksOnlyTouchAreas()
	{
		World.Start();
		var designer = new GameObject("LayoutDesigner").AddComponent<LayoutDesignerRoot>();
		var desk = Item("Obstacles", Vector3.zero, new Vector2(2, 1));
		desk.AddComponent<SpriteRenderer>();
		var table = desk.AddComponent<Table>();
		// The bound locators sit 1.5 to the left and right of the table's centre, 0.5 below it and
		// 2 above it.
		foreach (var (name, x) in new[] { ("left", -1.5f), ("right", 1.5f), ("lower", 0f), ("upper", 0f) })
		{
			var locator = new GameObject(name).transform;
			locator.SetParent(table.transform, false);
			locator.localPosition = new Vector3(x, name == "upper" ? 2 : name == "lower" ? -0.5f : 0, 0);
		}
		table.leftBoundLocator = table.transform.Find("left");
		table.rightBoundLocator = table.transform.Find("right");
		table.lowerBoundLocator = table.transform.Find("lower");
		table.upperBoundLocator = table.transform.Find("upper");
		designer.SetBrush(table.gameObject, "Table", "Table_01", null, LayoutDesignerRoot.BrushMode.OBSTACLE);
		// A point at (-5, -1.2) is pushed back to about (-3.75, -0.95) by the table's bounds.
		designer.SetBrushPositionFromPosition(new Vector3(-5, -1.2f, 0));
		Assert.True(Vector3.Distance(new Vector3(-3.75f, -0.95f, 0), table.transform.position) < 1e-4f);
		// Switching to move mode with another object destroys the table brush; Unity's == reports
		// a destroyed object as null.
		designer.SetMoveMode(Item("Obstacles", Vector3.zero, Vector2.one));
		Assert.True(table == null);

		var level = new GameObject("LevelDesigner").AddComponent<LevelDesignerRoot>();
		var touch = Item("TouchAreas", new Vector3(-2, 1, 0), new Vector2(2, 2));
		Item("Obstacles", new Vector3(2, 1, 0), new Vector2(2, 2));
		// The level designer picks only the TouchAreas collider; a point over the Obstacles item
		// returns null.
		level.SetMousePositionFromPosition(new Vector3(-2.5f, 1.5f, 3));
		Assert.Same(touch, level.PickObjectUnderMouse());
		level.SetMousePositionFromPosition(new Vector3(2, 1, 0));
		Assert.Null(level.PickObjectUnderMouse());
	}

	[Fact]
	public void TheEndOfAWonLevelIsSentToAnalyticsWithTheLevelsResultAndThePlayersState()
	{
		var context = World.Start();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		new GameObject("LoadingDefinitions").AddComponent<LoadingDefinitions>();
		// Levels 1 to 3 with two stars each give userLevel=3, and the LEVEL_SCORE progress of 45
		// gives userScore=45.
		foreach (var finished in new[] { "1", "2", "3" })
		{
			var level = new LevelStateData { id = finished };
			level.SetProgress(Game.LevelProgress.LEVEL_STARS.ToString(), 2);
			context.Get<LevelStateModel>().SetLevel(level);
		}
		context.Get<ProgressStateModel>().SetProgress("LEVEL_SCORE", 45);
		context.Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 25);
		context.Get<MatchStateModel>().StartMatchInLevel("4");
		var game = Level("4");
		// The star scores are set on the config and LevelData is rebuilt from it, because Level
		// built LevelData before these scores existed.
		game.level.oneStarScore = 10;
		game.level.twoStarsScore = 20;
		game.level.threeStarsScore = 30;
		game.levelData = new LevelData(game.level);
		game.AddListeners();
		// A score of 30 reaches the three-star score of 30, so the event must carry
		// levelStarsWon=3 and objectiveScore=30.
		game.score = game.mealsEaten = 30;
		game.levelData.currentStarIndex = 3;
		World.Run(0.1f);

		// Exactly one missionCompleted line must be logged for the trip to the map.
		var sent = Logged(() => context.Get<GoToMap>().Dispatch(GoToMap.ReasonForLeavingLevel.NEXT_LEVEL)).Single(l => l.StartsWith("Analytics event missionCompleted"));
		World.Run(5);
		Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// Each value is checked with a trailing comma, so a value only matches up to its field's
		// end.
		foreach (var value in new[] { "coinBalance=" + context.Get<CurrencyStateModel>().GetCurrencyAmount(Currency.SOFT), "userLevel=3", "userScore=45",
			"missionID=4", "levelObjective=Spray 10 times", "levelObjectiveStarThree=30", "levelStarsWon=3", "levelStars=0", "objectiveScore=30" })
			Assert.Contains(value + ",", sent);
	}

	[Fact]
	public void ATransactionNamesCoinsAndLeavesOutWhatWasNotSpent()
	{
		var context = World.Start();
		var analytics = context.Get<DeltaDNAEventsService>();
		var costs = new List<GameElementData> { new GameElementData(GameElementType.Currency, "SOFT", 50), new GameElementData(GameElementType.Currency, "HARD", 3) };

		// Soft currency is sent as COINS with type GRIND and hard currency keeps HARD; with a
		// price of 0, no realCurrency part appears.
		var bought = Logged(() => analytics.TransactionEvent("CostumeKing", 1, "CostumeKing", "Costume", "GRIND", "CostumeKing", "PURCHASE", 0f, "", costs, "COSTUME_SELECT")).Single();
		Assert.Contains("virtualCurrencies=[{virtualCurrency={virtualCurrencyAmount=50, virtualCurrencyName=COINS, virtualCurrencyType=GRIND}}, {virtualCurrency={virtualCurrencyAmount=3, virtualCurrencyName=HARD", bought);
		Assert.DoesNotContain("realCurrency", bought);
		// A paid item with no costs reports its price in USD as real currency and lists itself as
		// the item.
		var paid = Logged(() => analytics.TransactionEvent("Doors", 1, "Doors", "Doors", "GRIND", "Doors", "PURCHASE", 1.99f, "USD", new List<GameElementData>(), "SHOP")).Single();
		Assert.Contains("productsSpent={realCurrency={realCurrencyAmount=1.99, realCurrencyType=USD}}", paid);
		Assert.Contains("items=[{item={itemAmount=1, itemName=Doors, itemType=Doors}}]", paid);
	}

	internal static void Stars(GameContext context, int stars, params string[] levels)
	{
		// Every listed level gets the same star count.
		foreach (var id in levels)
		{
			var level = new LevelStateData { id = id };
			level.SetProgress(Game.LevelProgress.LEVEL_STARS.ToString(), stars);
			context.Get<LevelStateModel>().SetLevel(level);
		}
	}

	[Fact]
	public void TheMapAnnouncesEventsOnceWhenThePlayerReachesTheirLevelAndOneIsOn()
	{
		var context = World.Start();
		// Levels 2 to 10 with three stars each mean the player has reached the events' level.
		Stars(context, 3, "2", "3", "4", "5", "6", "7", "8", "9", "10");
		// With no event on, this first map must not record the event tutorial.
		var first = Map(context);
		Assert.False(context.Get<MapStateModel>().IsTutorialFirstEventShown());

		context.Get<EventSystemService>().Events.Add(new EventStateData { id = "SpringCheat" });
		// Once an event is on, the next map announces it over the dark overlay and records it; a
		// third map's balloon is empty.
		var map = Map(context);
		Assert.Equal("You unlocked EVENTS! Compete for rare PRIZES!", map.tutorialMap.baloonText.text);
		Assert.True(map.tutorialMap.tutorialDarkOverlay.activeSelf);
		Assert.True(context.Get<MapStateModel>().IsTutorialFirstEventShown());
		Assert.Empty(Map(context).tutorialMap.baloonText.text);
	}

	[Fact]
	public void EventModeAddsTheLevelsMealsToTheEventsScore()
	{
		var context = LevelScene.Load("1001", c => c.Get<EventSystemService>().Events.Add(new EventStateData { id = "SpringCheat", score = 40 }));
		LevelScene.StartGameplay();
		// Level 1001 starts its event score at the event's 40 and does not yet meet its
		// requirements.
		Assert.Equal(40, Game.game.eventScoreEarnedTillNow);
		Assert.False(Game.game.levelRequirementsMet());
		LevelScene.WalkToPatron(0);
		World.Run(5);
		Game.game.hero.StartWalkingToSeat(Game.game.hero.data.startSeat);
		World.Run(70);
		Assert.True(Game.game.mealsEaten > 0);
		// After feeding and 70 seconds, the event's score must be 40 plus the meals eaten.
		Assert.Equal(40 + Game.game.mealsEaten, context.Get<EventSystemService>().Events[0].score);
	}

	[Fact]
	public void ALevelsStartIsSentToAnalyticsWithItsObjectivesAndThePlayersCoins()
	{
		// Loading level 3 must log exactly one missionStarted line, carrying the coins and the
		// level's objectives.
		var sent = Logged(() => LevelScene.Load("3")).Single(l => l.StartsWith("Analytics event missionStarted"));
		foreach (var value in new[] { "coinBalance=300", "missionID=3", "levelObjective=Spray 2 times", "levelObjectiveStarThree=6" })
			Assert.Contains(value + ",", sent);
	}
}
