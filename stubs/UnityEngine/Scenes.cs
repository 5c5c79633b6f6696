// Stand-in for the engine API (UnityEngine.SceneManagement): scenes without scene files (a loaded scene is an empty scene with that name), AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float m_progress;
        internal bool m_isDone;
        public bool isDone => m_isDone;
        public float progress => m_progress;
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete()
        {
            m_progress = 1f; m_isDone = true;
        }
        internal static AsyncOperation Done() { var op = new AsyncOperation(); op.m_progress = 1f; op.m_isDone = true; return op; }
    }

    /// <summary>Engine-side record of a scene: its name, index and root objects.</summary>
    internal sealed class SceneData
    {
        static int s_nextHandle = 1;
        internal readonly int handle = s_nextHandle++;
        internal string name;
        internal int buildIndex;
        internal bool isLoaded = true;
        internal readonly List<GameObject> roots = new List<GameObject>();

        internal static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static SceneData Active;
        internal static readonly SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        static readonly Dictionary<string, int> s_indices = new Dictionary<string, int>();
        static readonly List<string> s_names = new List<string>();

        static SceneData()
        {
            Active = new SceneData { name = "", buildIndex = IndexOf("") };
            Loaded.Add(Active);
            s_all.Add(Active);
        }
        /// <summary>Each scene name gets the next build index the first time it is seen.</summary>
        internal static int IndexOf(string name)
        {
            if (!s_indices.TryGetValue(name, out int i)) { i = s_names.Count; s_indices[name] = i; s_names.Add(name); }
            return i;
        }
        internal static string NameOf(int index) => index >= 0 && index < s_names.Count ? s_names[index] : null;
        internal static IEnumerable<GameObject> AllLoadedRoots()
        {
            foreach (var s in Loaded.ToArray()) foreach (var r in s.roots.ToArray()) yield return r;
            foreach (var r in DontDestroy.roots.ToArray()) yield return r;
        }
        internal static SceneData ByHandle(int h) => h == DontDestroy.handle ? DontDestroy : Loaded.FirstOrDefault(s => s.handle == h) ?? s_all.FirstOrDefault(s => s.handle == h);
        internal static readonly List<SceneData> s_all = new List<SceneData>();
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(SceneData d) { m_Handle = d?.handle ?? 0; }
        internal SceneData Data => m_Handle == 0 ? null : SceneData.ByHandle(m_Handle);
        public string name => Data?.name;
        public bool isLoaded => Data != null && Data.isLoaded;
        public GameObject[] GetRootGameObjects() => Data?.roots.Where(g => !g.m_destroyed).ToArray() ?? new GameObject[0];
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; public bool isAsync; }
        static readonly List<PendingLoad> s_pending = new List<PendingLoad>();

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() => new Scene(SceneData.Active);
        public static Scene GetSceneByName(string name) => new Scene(SceneData.Loaded.FirstOrDefault(s => s.name == name));

        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        /// <summary>
        /// An index that no scene name has taken yet loads an empty scene named after that index;
        /// Unity reports an error for an index not in the build settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(SceneData.NameOf(sceneBuildIndex) ?? ("Scene" + sceneBuildIndex), mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
            => s_pending.Add(new PendingLoad { name = sceneName, mode = mode, op = new AsyncOperation() });
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var p = new PendingLoad { name = sceneName, mode = mode, op = new AsyncOperation(), isAsync = true };
            s_pending.Add(p);
            return p.op;
        }

        static void Raise(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        /// <summary>Called by the frame loop at the start of each frame.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in s_pending.ToArray())
            {
                if (p.isAsync)
                {
                    // The progress grows over a few frames; it stops at 0.9 until activation is allowed.
                    if (p.op.m_progress < 0.9f) { p.op.m_progress = Math.Min(0.9f, p.op.m_progress + 0.3f); continue; }
                    if (!p.op.allowSceneActivation) continue;
                }
                // Loads are applied in order: a later load waits for the earlier ones.
                if (s_pending[0] != p) break;
                s_pending.Remove(p);
                Load(p.name, p.mode);
                p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            var d = new SceneData { name = name, buildIndex = SceneData.IndexOf(name) };
            SceneData.s_all.Add(d);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in SceneData.Loaded.ToArray())
                {
                    foreach (var r in old.roots.ToArray()) Engine.DestroyNow(r);
                    old.isLoaded = false;
                    SceneData.Loaded.Remove(old);
                    var o = old;
                    Raise(() => sceneUnloaded?.Invoke(new Scene(o)));
                }
                SceneData.Loaded.Add(d);
                var prev = SceneData.Active;
                SceneData.Active = d;
                Engine.ResetLevelTime();
                Raise(() => activeSceneChanged?.Invoke(new Scene(prev), new Scene(d)));
            }
            else SceneData.Loaded.Add(d);
            Raise(() => sceneLoaded?.Invoke(new Scene(d), mode));
            // The engine sends this message for a level loaded in place of the others, not for an additive one.
            if (mode == LoadSceneMode.Single) Engine.BroadcastAll("OnLevelWasLoaded", d.buildIndex);
        }
    }
}
