using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of issue 11: settings, prompts, tutorials, achievements, events, analytics and tools.</summary>
public class SettingsAndPromptsTests
{
	/// <summary>The corridor scene's UI (with the level loader the first scene keeps).</summary>
	internal static UIMap Corridor()
	{
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		var go = new GameObject("UIMap");
		go.SetActive(false);
		var ui = go.AddComponent<UIMap>();
		ui.UIRoot = new GameObject("UIRoot");
		ui.meButtonIcone = new GameObject("Me").AddComponent<Image>();
		ui.hudButtons = new List<UIMap.UIMapButtonPair>();
		go.SetActive(true);
		World.Run(0.2f);
		return ui;
	}

	/// <summary>The log lines written while the action runs.</summary>
	internal static List<string> Logged(System.Action action)
	{
		var lines = new List<string>();
		Application.LogCallback keep = (message, stack, type) => lines.Add(message);
		Application.logMessageReceived += keep;
		try { action(); }
		finally { Application.logMessageReceived -= keep; }
		return lines;
	}

	internal static T Popup<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().SingleOrDefault(p => p.GetComponent<AppModalView>().Handle != null);
	}

	[Fact]
	public void SettingsMuteAndUnmuteTheSoundLayersKeepTheChoiceAndOpenTheirPopups()
	{
		var context = World.Start();
		Corridor().OnClickHandlerSettings();
		var settings = Popup<ModalPopupSettings>();
		var sound = context.Get<SoundManager>();

		settings.OnSoundToggleButton();
		settings.OnMusicToggleButton();
		Assert.True(sound.IsLayerMuted(SoundLayer.Main) && sound.IsLayerMuted(SoundLayer.Music));
		Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Main"));
		Assert.Equal(settings.musicOff, settings.musicButtonIcon.sprite);
		settings.OnSoundToggleButton();
		Assert.False(sound.IsLayerMuted(SoundLayer.Main));
		Assert.Equal(0, PlayerPrefs.GetInt("soundMute/Main"));
		Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Music"));

		settings.OnCreditsButtonCliced();
		Assert.NotNull(Popup<ModalCreditsPanel>());
		settings.OnClickHandlerDailyReward();
		Assert.Contains(Object.FindObjectsOfType<AppModalView>(), v => v.Handle != null && v.Handle.PrefabPath.EndsWith("DailyRewardPopUp"));
		Assert.Contains(Logged(settings.OnClickReplayButton), l => l.Contains("IntroVideo/"));
	}

	[Fact]
	public void RestoringPurchasesFindsNothingAndRefreshesTheShopAndTheTutorialFlags()
	{
		var context = World.Start();
		ModalPopupShop.refreshAfterPurchasesRestored = false;
		var map = context.Get<MapStateModel>();
		map.AddToUnlockedHudButtons("SHOP");
		Corridor().OnClickHandlerSettings();
		World.Run(0.1f);
		context.Get<NetworkCheck>().Online = true;

		Popup<ModalPopupSettings>().OnClickHandlerRestorePurchase();

		Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));
		Assert.True(ModalPopupShop.refreshAfterPurchasesRestored);
		Assert.True(map.IsTutorialFirstPowerupUpgradeShown());
		Assert.Null(Popup<ModalPopupRestoringPurchases>());
	}

	[Fact]
	public void RestoreRunsOnlyOnlineOnceAClickAndByItselfOnceADeviceOnAndroid()
	{
		var context = World.Start();
		var restored = 0;
		context.Get<IBillingService>().purchasesRestoredSignal.AddListener(done => restored++);
		Corridor();
		context.Get<RestorePurchaseClicked>().Dispatch();
		Assert.Equal(0, restored);

		context.Get<NetworkCheck>().Online = true;
		context.Get<RestorePurchaseClicked>().Dispatch();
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
		UnityEngine.SceneManagement.SceneManager.LoadScene("Map");
		World.Run(0.1f);

		context.Get<ModelSyncStartSignal>().Dispatch();
		Assert.NotNull(GameObject.Find("UpdatingGameProgress(Clone)"));
		context.Get<ModelSyncCompletedSignal>().Dispatch();
		World.Run(0.1f);
		Assert.Null(GameObject.Find("UpdatingGameProgress(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));
	}

	[Fact]
	public void RateUsShowsAtTheConfiguredLevelsOnlyAndRecordsTheAnswerOnce()
	{
		var context = World.Start();
		new GameObject("RateUs").AddComponent<RateUsManager>();
		var show = context.Get<ShowRateUsPanel>();
		var map = context.Get<MapStateModel>();

		show.Dispatch(6);
		Assert.Null(Popup<ModalPopupRateUs>());
		show.Dispatch(5);
		World.Run(0.1f);
		var rateUs = Popup<ModalPopupRateUs>();
		rateUs.OnLaterClicked();
		context.Get<RateUsAnimationOutFinished>().Dispatch();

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
		rateUs.NeverShowToggle.isOn = true;

		rateUs.OnRateUsClicked();
		Assert.Null(rateService.lastResult);
		context.Get<NetworkCheck>().Online = true;
		rateUs.OnRateUsClicked();
		Assert.Equal(RateUsDialogResult.Rate, rateService.lastResult);
		context.Get<RateUsAnimationOutFinished>().Dispatch();

		context.Get<ShowRateUsPanel>().Dispatch(25);
		Assert.Null(Popup<ModalPopupRateUs>());
		Assert.Equal(12, RateUsManager.GetRateUsLevelIndex);
	}

	/// <summary>The level scene's game, woken with its level but not started (its level objects are not built).</summary>
	internal static Game Level(string id, GameDefinitions.GameModes mode = GameDefinitions.GameModes.BASIC)
	{
		var game = new GameObject("Game").AddComponent<Game>();
		game.enabled = false;
		game.level = new LevelConfigData { id = id, gameMode = mode };
		return game;
	}

	[Fact]
	public void TheBackButtonInTheCorridorOpensTheQuitPopupWhoseOkQuits()
	{
		var context = World.Start();
		Corridor();
		new GameObject("BackHandler").AddComponent<CorridorNativeBackHandler>();
		World.Run(0.1f);

		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		var quit = Popup<ModalPopupQuitApp>();
		Assert.True(quit.GetComponent<Animator>().GetBool("AnimationIn"));
		quit.OnClickHandlerOkButton();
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
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		Assert.False(map.HandleBackButtonPress());
		World.Run(5);
		Assert.Equal("Corridor", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

		var level = new GameObject("BackHandler").AddComponent<LevelNativeBackHandler>();
		Level("1");
		level.HandleBackButtonPress();
		Level("2");
		level.HandleBackButtonPress();
		Assert.Equal(0, quits + pauses - 2);
		Assert.Equal(1, quits);
	}
}
