using System;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one engine world the tests share: each test starts from an empty world with fresh saved
/// state, and starts the game as the first scene does.
/// </summary>
public static class World
{
	static World()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
	}

	/// <summary>Destroys every object of every scene, and forgets the saved preferences and state.</summary>
	public static void Reset()
	{
		Time.timeScale = 1f;
		var roots = Object.FindObjectsOfType<GameObject>().Select(go => go.transform.root.gameObject).Distinct().ToList();
		foreach (var scene in roots.Select(r => r.scene).Distinct().ToList())
			roots.AddRange(scene.GetRootGameObjects());
		foreach (var root in roots.Distinct()) Object.DestroyImmediate(root);
		PlayerPrefs.DeleteAll();
		var state = Path.Combine(Application.persistentDataPath, "State");
		if (Directory.Exists(state)) Directory.Delete(state, true);
		SceneManager.LoadScene("TapToPlay");
		Engine.RunFrames(1);
	}

	/// <summary>Resets the world and starts the game's context as the first scene's root does.</summary>
	public static GameContext Start()
	{
		Reset();
		var root = new GameObject("GameRoot").AddComponent<GameRoot>();
		return (GameContext)root.context;
	}

	public static T Get<T>(this GameContext context)
	{
		return context.injectionBinder.GetInstance<T>();
	}

	/// <summary>Runs frames for that many seconds of game time.</summary>
	public static void Run(float seconds)
	{
		Engine.RunFrames(Mathf.CeilToInt(seconds * 30));
	}
}
