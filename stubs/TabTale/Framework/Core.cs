// Stand-in for the maker's game framework: the application object kept across scene loads, the
// logger, the routine runner, player-prefs helpers, the base view and command the game's scripts
// derive from, the lifecycle signals and the Common extensions.
using System;
using System.Collections;
using System.Globalization;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
	public interface IGameApplication
	{
		GameObject gameObject { get; }
		IRoutineRunner RoutineRunner { get; }
		/// <summary>The component of that type on the application object, added on first use.</summary>
		T GetService<T>() where T : Component;
	}

	/// <summary>A hidden object kept across scene loads that hosts the framework's scene-independent components.</summary>
	public class GameApplication : MonoBehaviour, IGameApplication
	{
		static GameApplication _instance;

		public static IGameApplication Instance
		{
			get
			{
				if (_instance == null)
				{
					var go = new GameObject("GameApplication");
					go.hideFlags = HideFlags.HideInHierarchy;
					UnityEngine.Object.DontDestroyOnLoad(go);
					_instance = go.AddComponent<GameApplication>();
				}
				return _instance;
			}
		}

		public IRoutineRunner RoutineRunner { get { return GetService<RoutineRunner>(); } }

		public T GetService<T>() where T : Component
		{
			var service = GetComponent<T>();
			return service != null ? service : gameObject.AddComponent<T>();
		}
	}

	public interface ITTLogger
	{
		void Log(string tag, string message);
		void LogError(string tag, string message);
	}

	/// <summary>Writes tagged lines to the engine's log.</summary>
	public class TTLogger : ITTLogger
	{
		public void Log(string tag, string message) { Debug.Log(Format(tag, message)); }
		public void LogError(string tag, string message) { Debug.LogError(Format(tag, message)); }
		static string Format(string tag, string message) { return "[" + tag + "] " + message; }
	}

	public interface IRoutineRunner
	{
		Coroutine StartCoroutine(IEnumerator routine);
		void StopCoroutine(IEnumerator routine);
		void StopCoroutine(Coroutine routine);
	}

	/// <summary>Runs coroutines for objects that are not scene scripts, on the application object.</summary>
	public class RoutineRunner : MonoBehaviour, IRoutineRunner
	{
	}

	/// <summary>Typed values over PlayerPrefs: bool/int as ints, float as floats, string as is, anything else as JSON.</summary>
	public static class TTPlayerPrefs
	{
		public static T GetValue<T>(string key, T defaultValue = default(T))
		{
			if (!PlayerPrefs.HasKey(key)) return defaultValue;
			var type = typeof(T);
			if (type == typeof(bool)) return (T)(object)(PlayerPrefs.GetInt(key) != 0);
			if (type == typeof(int)) return (T)(object)PlayerPrefs.GetInt(key);
			if (type == typeof(float)) return (T)(object)PlayerPrefs.GetFloat(key);
			var text = PlayerPrefs.GetString(key);
			if (type == typeof(string)) return (T)(object)text;
			if (type.IsEnum) return (T)Enum.Parse(type, text);
			if (type.IsPrimitive || type == typeof(decimal)) return (T)Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			if (type == typeof(DateTime)) return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			return JsonUtility.FromJson<T>(text);
		}

		public static void SetValue<T>(string key, T value)
		{
			object v = value;
			if (v is bool) PlayerPrefs.SetInt(key, (bool)v ? 1 : 0);
			else if (v is int) PlayerPrefs.SetInt(key, (int)v);
			else if (v is float) PlayerPrefs.SetFloat(key, (float)v);
			else if (v is string) PlayerPrefs.SetString(key, (string)v);
			else if (v is DateTime) PlayerPrefs.SetString(key, ((DateTime)v).ToString("o", CultureInfo.InvariantCulture));
			else if (v is Enum || (v != null && (v.GetType().IsPrimitive || v is decimal))) PlayerPrefs.SetString(key, Convert.ToString(v, CultureInfo.InvariantCulture));
			else PlayerPrefs.SetString(key, JsonUtility.ToJson(v));
			PlayerPrefs.Save();
		}

		public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	}

	/// <summary>
	/// The script base of the game's views: registered with (and injected by) its context in Awake,
	/// before the subclass's own Awake body runs after its base.Awake() call. Its signal listeners
	/// (AddListeners) are added once it is injected and while it is enabled, and removed
	/// (RemoveListeners) when it is disabled or destroyed.
	/// </summary>
	public class GameView : View
	{
		readonly ListenerSwitch _listeners = new ListenerSwitch();

		protected override void Awake()
		{
			base.Awake();
			Listen(true);
		}

		protected override void Start()
		{
			base.Start();
			Listen(true);
		}

		protected virtual void OnEnable() { Listen(true); }

		protected virtual void OnDisable() { Listen(false); }

		protected override void OnDestroy()
		{
			Listen(false);
			base.OnDestroy();
		}

		protected virtual void AddListeners() { }

		protected virtual void RemoveListeners() { }

		void Listen(bool on)
		{
			if (on && !registeredWithContext) return;
			_listeners.Set(on, AddListeners, RemoveListeners);
		}
	}

	/// <summary>The game's commands: injected with the logger, tagged by their class name.</summary>
	public abstract class GameCommand : Command
	{
		[Inject]
		public ITTLogger logger { get; set; }

		protected virtual string Tag { get { return GetType().Name; } }
	}

	/// <summary>Dispatched when the context is launched.</summary>
	public class StartSignal : Signal { }

	/// <summary>Dispatched when the context is removed with its context view.</summary>
	public class OnDestroySignal : Signal { }
}

namespace Common
{
	public static class GameObjectExtensions
	{
		/// <summary>Keeps the object (moved to the root first) alive across scene loads.</summary>
		public static void DontDestroyOnLoad(this GameObject gameObject)
		{
			if (gameObject.transform.parent != null) gameObject.transform.SetParent(null, true);
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}
	}
}
