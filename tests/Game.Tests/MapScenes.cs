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
		World.Run(0.1f);
		return corridor;
	}

	/// <summary>A tap on a station's door: the door the engine's raycast resolves from the station's collider.</summary>
	public static void TapDoor(CorridorController corridor, int station)
	{
		var doors = Get<Dictionary<Transform, ItemConfigData>>(corridor, "_stations");
		Set(corridor, "_currentDoorConfigData", doors[corridor.StationsPositions[station].transform]);
		corridor.ClickOnDoor();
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
		if (type == LogType.Exception || type == LogType.Error) Errors.Add(text + "\n" + stack);
	}

	public bool Has(string text) { return Lines.Any(l => l.Contains(text)); }

	public void Dispose() { Application.logMessageReceived -= Add; }
}
