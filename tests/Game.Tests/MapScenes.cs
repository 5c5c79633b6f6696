using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>The few objects the start, corridor and map scenes hold for the jobs of tests in MapJobsTests.</summary>
public static class MapScenes
{
	/// <summary>The started context with the first scene's loader and start chain run, as the host does.</summary>
	public static GameContext Started()
	{
		var context = World.Start();
		Object.Instantiate(Resources.Load<GameObject>("Prefabs/LevelLoader"));
		new GameObject("KickOff").AddComponent<KickOff>().BackButtonListener = Resources.Load<GameObject>("Prefabs/TapToPlayBackButtonListener");
		World.Run(1);
		return context;
	}

	public static GameObject UI(string name, GameObject parent = null)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static T UI<T>(string name, GameObject parent = null) where T : Component
	{
		return UI(name, parent).AddComponent<T>();
	}

	/// <summary>Runs frames until the scene is active (the loader's sequence of masked, main and additive scenes).</summary>
	public static string RunUntilScene(string name, float seconds = 5)
	{
		for (int i = 0; i < seconds * 30 && SceneManager.GetActiveScene().name != name; i++) Engine.RunFrames(1);
		World.Run(0.5f);
		return SceneManager.GetActiveScene().name;
	}

	/// <summary>Sets a field the scene (or the engine's raycast) would have set.</summary>
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>Calls a script method as the engine would (a trigger, a focus change).</summary>
	public static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	public static void Stars(GameContext context, string level, int stars)
	{
		var state = new LevelStateData { id = level };
		state.SetProgress(Game.LevelProgress.LEVEL_STARS.ToString(), stars);
		context.Get<LevelStateModel>().SetLevel(state);
	}

	/// <summary>The corridor scene: the camera and six stations left to right, and its sign of station numbers.</summary>
	public static CorridorController Corridor()
	{
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		var corridor = new GameObject("Corridor").AddComponent<CorridorController>();
		corridor.Camera = camera;
		for (int i = 0; i < 6; i++)
		{
			var station = new GameObject("Station" + i).AddComponent<StationController>();
			station.transform.position = new Vector3(i * 10, 0, 0);
			corridor.StationsPositions.Add(station);
		}
		var sign = UI("CorridorUI");
		var ui = corridor.CorridorUiController = sign.AddComponent<CorridorUIController>();
		ui.StationText = UI<Text>("StationText", sign);
		ui.LayoutParent = UI("Layout", sign).transform;
		ui.GreenStationNumber = UI("Green", sign);
		ui.RedStationNumber = UI("Red", sign);
		ui.Middle = UI("Middle", sign);
		foreach (var number in new[] { ui.GreenStationNumber, ui.RedStationNumber }) UI<Text>("Digit", number);
		ui.IndexLabels = Enumerable.Range(0, 6).Select(i => new StationStruct { StationName = "Station " + i, FromLevel = i * 20 + 1, ToLevel = i * 20 + 20 }).ToArray();
		return corridor;
	}

	/// <summary>A tap on a station's door once the corridor has started: the door the engine's raycast resolves from the station's collider.</summary>
	public static void TapDoor(CorridorController corridor, int station)
	{
		World.Run(0.1f);
		var doors = Get<Dictionary<Transform, ItemConfigData>>(corridor, "_stations");
		Set(corridor, "_currentDoorConfigData", doors[corridor.StationsPositions[station].transform]);
		corridor.ClickOnDoor();
	}

	public static Sprite Art(string name) { return Resources.Load<Sprite>(name); }

	/// <summary>A station of the map: its level button with the number, stars, inner image and gift box spawn point.</summary>
	static LevelStation Station(string name, GameObject hill, bool gate)
	{
		var station = UI(name, hill).AddComponent<LevelStation>();
		station.transform.localPosition = new Vector3(0, 150 * hill.transform.childCount, 0);
		station.isGate = gate;
		station.button = UI<Button>("LevelButton", station.gameObject);
		station.button.image = station.button.gameObject.AddComponent<Image>();
		station.buttonText = UI<Text>("Number", station.gameObject);
		station.LockedLevelNumber = UI<Text>("LockedNumber", station.gameObject);
		station.InnerImage = UI<Image>("Inner", station.gameObject);
		station.stars = UI("Stars", station.gameObject);
		station.star1 = UI<Image>("Star1", station.stars);
		station.star2 = UI<Image>("Star2", station.stars);
		station.star3 = UI<Image>("Star3", station.stars);
		station.unlockGiftBoxSpawnPoint = UI("GiftSpawn", station.gameObject);
		return station;
	}

	/// <summary>The map of a door (MapScene) with the day's reward popup, when it shows, closed as a player closes it.</summary>
	public static MapUI Map(GameContext context, string door, params int[] gatesAfter)
	{
		var map = MapScene(context, door, gatesAfter);
		// Closed from its button, then its out animation's event; the pin then goes on.
		var reward = Object.FindObjectOfType<ModalPopupDailyReward>();
		if (reward != null)
		{
			reward.OnClickHandlerClose();
			reward.GetComponent<MapUIAnimEvents>().AnimEventDailyRewardAnimationOutFinished();
			World.Run(1.1f);
		}
		return map;
	}

	/// <summary>
	/// The map of a door as its two scenes hold it: the map UI with its HUD, pin and tutorial UI, and
	/// the door's two hills of ten stations (a gate station after the given level numbers of a hill).
	/// </summary>
	public static MapUI MapScene(GameContext context, string door, params int[] gatesAfter)
	{
		LevelLoader.doorConfigData = context.Get<ItemConfigModel>().GetItem(door);
		var assets = new GameObject("Assets");
		assets.SetActive(false);
		var hills = new List<GameObject>();
		for (int h = 0; h < 2 * LevelLoader.doorConfigData.index; h++)
		{
			var hill = UI("Hill" + h, assets);
			var element = hill.AddComponent<MapPrefabElement>();
			element.height = 2048;
			element.levels = new List<LevelStation>();
			for (int i = 0; i < 10; i++)
			{
				element.levels.Add(Station("Level" + i, hill, false));
				if (h == 0 && gatesAfter.Contains(i + 1)) element.levels.Add(Station("Gate" + i, hill, true));
			}
			hills.Add(hill);
		}
		var effect = UI("StarsEffect", assets);
		for (int i = 0; i < 3; i++) UI("Star" + i, effect).AddComponent<ParticleSystem>();

		// Inactive until its fields are set, as a scene object is when it wakes.
		var root = UI("MapUI");
		root.SetActive(false);
		var tutorial = UI("TutorialMap", root).AddComponent<TutorialMapUI>();
		tutorial.MessageButton = UI("Message", root);
		tutorial.DailyRewardButton = UI("DailyReward", root);
		tutorial.GoToCorridorButton = UI("GoToCorridor", root);
		var hud = new List<UIMap.UIMapButtonPair>();
		foreach (UIMap.UIMapButtons b in Enum.GetValues(typeof(UIMap.UIMapButtons)))
			hud.Add(new UIMap.UIMapButtonPair { enumValue = b, button = UI<Button>(b.ToString(), root) });
		var map = root.AddComponent<MapUI>();
		map.tutorialMap = tutorial;
		map.hudButtons = hud;
		map.manager = UI("Manager", root);
		map.manager.AddComponent<DailyRewardManager>();
		map.mapRect = UI<RectTransform>("MapContent", root);
		map.scrollRect = root.AddComponent<ScrollRect>();
		map.scrollRect.content = map.mapRect;
		map.mapModelParent = map.mapRect.gameObject;
		map.mapPrefabs = hills;
		map.starsEffectMapPrefab = effect;
		map.mapPinPointer = UI("Pin", root);
		map.tomPinPointer = UI("TomPin", map.mapPinPointer);
		map.tammyPinPointer = UI("TammyPin", map.mapPinPointer);
		map.getMoneyButton = UI("GetMoney", root);
		map.unlockAllLevels = UI("UnlockAllLevels", root);
		map.meButtonIcone = UI<Image>("MeIcon", root);
		map.MeButton = UI("MeButton", root);
		map.ShopButton = UI("ShopButton", root);
		map.CatalogButton = UI("CatalogButton", root);
		map.starOn = Art("star_on");
		map.starOff = Art("star_off");
		map.vanquishedLevelSprite = Art("level_done");
		map.currentLevelSprite = Art("level_current");
		map.disabledLevelSprite = Art("level_disabled");
		map.graduationLevelSprite = Art("level_graduation");
		map.gateSprite = Art("gate");
		map.gateSpriteUnlocked = Art("gate_unlocked");
		if (gatesAfter.Length > 0)
		{
			map.gateIndexes = gatesAfter;
			map.gateRequirements = gatesAfter.Select(g => 2 * g).ToArray();
		}
		root.SetActive(true);
		World.Run(0.1f);
		return map;
	}

	/// <summary>The stations of the map in path order (levels, or gates).</summary>
	public static List<LevelStation> Stations(MapUI map, bool gates = false)
	{
		return Get<List<GameObject>>(map, gates ? "allGates" : "allLevels").Select(g => g.GetComponent<LevelStation>()).ToList();
	}
}

/// <summary>Keeps what is logged while it is alive (analytics events, errors).</summary>
public sealed class LogCapture : IDisposable
{
	public readonly List<string> Lines = new List<string>();
	public readonly List<string> Errors = new List<string>();

	public LogCapture() { Application.logMessageReceived += Add; }

	void Add(string text, string stack, LogType type)
	{
		Lines.Add(text);
		if (type == LogType.Exception) Errors.Add(text + "\n" + stack);
	}

	public bool Has(string text) { return Lines.Any(l => l.Contains(text)); }

	public void Dispose() { Application.logMessageReceived -= Add; }
}
