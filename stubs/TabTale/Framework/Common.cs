// Stand-in for the maker's game framework: helpers (resource loading, copies, signals from
// the injection binder, the listener switch of views) the framework's classes use.
using System;
using strange.extensions.injector.api;
using UnityEngine;

namespace TabTale
{
	/// <summary>Loads what the framework reads from Resources, saying so when it is missing.</summary>
	public static class ResourceLoader
	{
		public static GameObject LoadPrefab(string path, string user)
		{
			var prefab = Resources.Load<GameObject>(path);
			if (prefab == null) Debug.LogError(user + ": no prefab at Resources/" + path);
			return prefab;
		}

		/// <summary>The text of Resources/&lt;path&gt;.json (or .txt); null when there is none.</summary>
		public static string LoadText(string path)
		{
			var asset = Resources.Load<TextAsset>(path);
			return asset != null ? asset.text : null;
		}
	}
}

namespace TabTale
{
	public static class JsonCopy
	{
		/// <summary>A deep copy made through the engine's JSON rules.</summary>
		public static T Of<T>(T source) where T : class
		{
			return source == null ? null : (T)JsonUtility.FromJson(JsonUtility.ToJson(source), source.GetType());
		}
	}
}

namespace TabTale
{
	public static class SignalBinderExtensions
	{
		/// <summary>Dispatches the signal when the binder binds it; answers whether it did.</summary>
		public static bool DispatchIfBound<T>(this IInjectionBinder binder) where T : strange.extensions.signal.impl.Signal
		{
			if (binder.GetBinding<T>() == null) return false;
			binder.GetInstance<T>().Dispatch();
			return true;
		}
	}
}

namespace TabTale
{
	/// <summary>Keeps a view's listeners added once, between add and remove calls that may come more than once.</summary>
	public class ListenerSwitch
	{
		public bool IsOn { get; private set; }

		/// <summary>Runs add when switching on, remove when switching off; nothing when already so.</summary>
		public void Set(bool on, Action add, Action remove)
		{
			if (on == IsOn) return;
			IsOn = on;
			if (on) add();
			else remove();
		}
	}
}
