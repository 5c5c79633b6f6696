using System.Reflection;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
}
