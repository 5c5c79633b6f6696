/*
 * Tests the map's lives features: a friend's gift and request messages, the lives popups as energy
 * drains and refills, and the once-a-day map video. Saved writes a state model's JSON into its
 * state directory. MapScene builds a minimal map with one level station and the HUD parts it
 * reads, keeping objects inactive until their fields are set. Popup finds an open modal view by
 * name, or null. Focus calls MapUI's non-public OnApplicationFocus through reflection to simulate
 * leaving and returning to the app.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LivesTests
{
	/// <summary>Saved state as a sync with the game's server would have left it.</summary>
	static void Saved<T>(T data) where T : class, IStateData, new()
	{
		Directory.CreateDirectory(StateModel<T>.StateDirectory);
		// The file is named from GetStateName plus ".json"; CreateDirectory does nothing if the
		// directory already exists.
		File.WriteAllText(Path.Combine(StateModel<T>.StateDirectory, data.GetStateName() + ".json"), JsonUtility.ToJson(data));
	}

	[Fact]
	public void AMessageAcceptsALifeOrSendsOneBack()
	{
		var context = ShopTests.Boot();
		var friend = new RelationshipStateData { id = "friend", name = "Ann" };
		Saved(new RelationshipsStateData { relationships = { friend } });
		Saved(new RequestsStateData { requests = {
			new RequestStateData { id = "gift", sender = "friend", receiver = "0", type = RequestType.gift },
			new RequestStateData { id = "ask", sender = "friend", receiver = "0", type = RequestType.askFor } } });
		var energy = context.Get<EnergySystemService>();
		// Two lives are spent, so accepting one gift later leaves MaxEnergy - 1.
		energy.ConsumeEnergy(2);
		var sent = new List<string>();
		// Only log lines starting with "Request gift" are counted. The handler is removed before
		// the run below, so later logs are ignored.
		Application.LogCallback log = (message, stack, type) => { if (message.StartsWith("Request gift")) sent.Add(message); };
		Application.logMessageReceived += log;

		MapScene(context).OnClickHandlerMessage();
		var messages = Object.FindObjectOfType<MessagesListView>();
		var rows = messages.parentMessages.GetComponentsInChildren<MessageAndPrizeItem>();
		// One row per saved request, in saved order, named with the sender's name.
		Assert.Equal(new[] { "Ann sent you a life!", "Ann asks you to send a life!" }, rows.Select(r => r.messageText.text));

		rows[0].OnClickHandlerOpenMessage();
		World.Run(0.1f);
		// Opening and closing the read popup shows it stays until its out-animation event fires.
		var read = Popup("ReadMessagePopup");
		read.GetComponent<ModalPopupReadMessage>().OnClickHandlerClose();
		read.GetComponent<MapUIAnimEvents>().AnimEventReadMessagePopupAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("ReadMessagePopup"));
		rows[0].OnClickHandlerAcceptEnergy();
		rows[1].OnClickHandlerSendEnergy();
		Application.logMessageReceived -= log;
		World.Run(0.1f);
		Assert.Equal(energy.MaxEnergy - 1, energy.Energy);
		Assert.Single(sent);
		// Accepting and sending claim both requests, empty the list and leave the message popup
		// open.
		Assert.All(context.Get<RequestStateModel>().GetAllSharedState(), r => Assert.Equal(RequestStatus.Claimed, r.status));
		Assert.Empty(messages.parentMessages.GetComponentsInChildren<MessageAndPrizeItem>());
		Assert.NotNull(Popup("MessagePopup"));

		messages.GetComponent<ModalPopupMessage>().OnClickHandlerClose();
		messages.GetComponent<MapUIAnimEvents>().AnimEventMessagesPopupAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("MessagePopup"));
	}

	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	/// <summary>The map scene of the first door: its MapUI with one map piece of one level, and the HUD parts it reads.</summary>
	internal static MapUI MapScene(GameContext context)
	{
		CostumeTests.MapImages();
		LevelLoader.doorConfigData = context.Get<ItemConfigModel>().GetItem("CorridorDoor_BarberShop");
		var piece = new GameObject("MapPiece");
		// The piece stays inactive as a template in mapPrefabs. The MapUI object below is also
		// inactive while fields are set, because Unity runs a component's Awake only when its
		// object becomes active.
		piece.SetActive(false);
		var station = Child(piece, "Level").AddComponent<LevelStation>();
		station.button = Child(station.gameObject, "LevelButton").AddComponent<Button>();
		station.button.image = station.button.gameObject.AddComponent<Image>();
		station.buttonText = Child(station.gameObject, "Text").AddComponent<Text>();
		station.InnerImage = Child(station.gameObject, "Inner").AddComponent<Image>();
		station.LockedLevelNumber = Child(station.gameObject, "Number").AddComponent<Text>();
		station.unlockGiftBoxSpawnPoint = Child(station.gameObject, "GiftSpawn");
		station.stars = Child(station.gameObject, "Stars");
		station.star1 = Child(station.stars, "Star1").AddComponent<Image>();
		station.star2 = Child(station.stars, "Star2").AddComponent<Image>();
		station.star3 = Child(station.stars, "Star3").AddComponent<Image>();
		piece.AddComponent<MapPrefabElement>().levels = new List<LevelStation> { station };

		var go = new GameObject("MapUI");
		go.SetActive(false);
		var ui = go.AddComponent<MapUI>();
		ui.mapPrefabs = new List<GameObject> { piece };
		ui.instancedHills = new List<GameObject>();
		ui.hudButtons = new List<UIMap.UIMapButtonPair>();
		ui.mapModelParent = Child(go, "MapModel");
		ui.manager = Child(go, "Manager");
		ui.manager.AddComponent<DailyRewardManager>();
		var tutorial = Child(go, "Tutorial");
		// The tutorial is inactive while its buttons are assigned; its dark overlay stays hidden
		// after the tutorial is turned back on.
		tutorial.SetActive(false);
		ui.tutorialMap = tutorial.AddComponent<TutorialMapUI>();
		ui.tutorialMap.MessageButton = Child(tutorial, "Message");
		ui.tutorialMap.DailyRewardButton = Child(tutorial, "DailyReward");
		ui.tutorialMap.tutorialDarkOverlay = Child(tutorial, "DarkOverlay");
		ui.tutorialMap.tutorialDarkOverlay.SetActive(false);
		tutorial.SetActive(true);
		ui.unlockAllLevels = Child(go, "UnlockAll");
		ui.scrollRect = Child(go, "Scroll").AddComponent<ScrollRect>();
		ui.mapRect = Child(go, "Map").AddComponent<RectTransform>();
		ui.scrollRect.content = ui.mapRect;
		ui.getMoneyButton = Child(go, "GetMoney");
		ui.mapPinPointer = Child(go, "Pin");
		ui.tomPinPointer = Child(go, "TomPin");
		ui.tammyPinPointer = Child(go, "TammyPin");
		ui.meButtonIcone = Child(go, "MeIcon").AddComponent<Image>();
		ui.energyHudAnimator = Child(go, "EnergyHud").AddComponent<Animator>();
		go.SetActive(true);
		// Half a simulated second lets the map run its start-up before the tests click anything.
		World.Run(0.5f);
		return ui;
	}

	static GameObject Popup(string name)
	{
		// FirstOrDefault returns null when no open modal has the name, which the Assert.Null
		// checks after each close rely on.
		return Object.FindObjectsOfType<AppModalView>().Select(v => v.gameObject).FirstOrDefault(p => p.name == name);
	}

	static void Focus(MapUI map, bool inFocus)
	{
		typeof(MapUI).GetMethod("OnApplicationFocus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(map, new object[] { inFocus });
	}

	[Fact]
	public void SpentLivesOpenTheLivesPopupsAndAFullChargeShowsTheRestoredPopup()
	{
		var context = ShopTests.Boot();
		var map = MapScene(context);
		var energy = context.Get<EnergySystemService>();

		map.OnClickHandlerDebugSpendHeart();
		Assert.Equal(energy.MaxEnergy - 1, energy.Energy);
		map.OnClickHandlerEnergy();
		var more = Popup("GetMoreLivesPopup");
		more.GetComponent<ModalPopupGetMoreLives>().OnClickHandlerClose();
		more.GetComponent<MapUIAnimEvents>().AnimEventGetMoreLivesAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("GetMoreLivesPopup"));
		// Starting at 1 spends the remaining MaxEnergy - 1 lives, leaving zero, so the energy
		// button opens OutOfLivesPopup instead.
		for (int i = 1; i < energy.MaxEnergy; i++) map.OnClickHandlerDebugSpendHeart();
		map.OnClickHandlerEnergy();
		World.Run(0.1f);
		var outOfLives = Popup("OutOfLivesPopup");
		// The back button only sets the animator's AnimationOut flag; the popup is removed after
		// the out-finished event.
		Assert.True(context.Get<IBackButtonService>().HandleBackButtonPress());
		Assert.True(outOfLives.GetComponent<Animator>().GetBool("AnimationOut"));
		outOfLives.GetComponent<MapUIAnimEvents>().AnimEventOutOfLivesAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("OutOfLivesPopup"));

		Focus(map, false);
		// Zero energy, stamped MaxEnergy times EnergyChargeSeconds in the past, is enough time to
		// recharge fully, so regaining focus fills energy and opens the restored popup.
		context.Get<EnergyStateModel>().Set(0, System.DateTime.UtcNow.AddSeconds(-energy.MaxEnergy * energy.EnergyChargeSeconds));
		Focus(map, true);
		Assert.True(energy.IsEnergyFull);
		Assert.NotNull(Popup("NotificationMaxEnergyPopup"));
		World.Run(0.1f);
		Popup("NotificationMaxEnergyPopup").GetComponent<MapUIAnimEvents>().AnimEventEnergyRestoredNotificationAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("NotificationMaxEnergyPopup"));
	}

	[Fact]
	public void TheMapVideoGivesATokenOnceADay()
	{
		var context = ShopTests.Boot();
		var map = MapScene(context);
		((TabTale.Publishing.RewardedAdsService)context.Get<TabTale.Publishing.IRewardedAds>()).Ready = true;
		// The ads service is marked Ready above. The first click requests one video, and success
		// grants SummonTom and hides the get-money button. A second click requests nothing more.
		var requests = new List<GameElementData>();
		context.Get<RequestRewardedAdsSignal>().AddListener(requests.Add);

		map.OnClickHandlerWatchRewardVideo();
		Assert.Single(requests);
		Assert.Equal(0, context.Get<InventoryStateModel>().GetQuantity("SummonTom"));
		context.Get<RewardedAdResultSignal>().Dispatch(true, requests[0]);
		Assert.Equal(1, context.Get<InventoryStateModel>().GetQuantity("SummonTom"));
		Assert.False(map.getMoneyButton.activeSelf);
		World.Run(0.1f);
		var notice = Popup("RewardNotificationPopup");
		notice.GetComponent<ModalPopupRewardNotification>().OnClickHandlerClose();
		notice.GetComponent<MapUIAnimEvents>().AnimEventRewardNotificationAnimationOutFinished();
		World.Run(0.1f);
		Assert.Null(Popup("RewardNotificationPopup"));

		map.OnClickHandlerWatchRewardVideo();
		Assert.Single(requests);
	}
}
