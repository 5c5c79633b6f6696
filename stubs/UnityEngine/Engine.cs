// Stand-in for the engine API (UnityEngine): the frame loop (Engine.RunFrames), script lifecycle, coroutines, Invoke, deferred Destroy, Time and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    public static class Time
    {
        internal static float s_time, s_deltaTime, s_unscaledTime, s_unscaledDeltaTime, s_timeScale = 1f, s_levelLoadTime, s_fixedTime;
        /// <summary>
        /// Unity exposes frameCount, fixedTime and timeSinceLevelLoad as public Time properties;
        /// this stub keeps these counters internal, with no public getter.
        /// </summary>
        internal static int s_frameCount;
        public static float time => s_time;
        public static float deltaTime => s_deltaTime;
        public static float unscaledTime => s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(0f, value); }
        /// <summary>
        /// In this stub real time is only the sum of the deltas passed to RunFrames, not wall-clock
        /// time as in Unity. So WaitForSecondsRealtime also waits on simulated frames.
        /// </summary>
        public static float realtimeSinceStartup => s_unscaledTime;
        /// <summary>
        /// This value is stored but does not pace FixedUpdate in this stub, unlike Unity, where it
        /// sets the fixed step.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_until;
                if (!wait) m_until = -1f;
                return wait;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal int m_waitFrame;
        internal float m_waitUntil;
        internal bool m_done;
        internal Coroutine() { }
    }

    /// <summary>The host's entry: runs frames of the engine loop. All engine state is static (one world per process).</summary>
    public static class Engine
    {
        enum Phase { Fixed, Update, EndOfFrame }

        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> s_destroyQueue = new List<(Object, float)>();
        class InvokeEntry { public MonoBehaviour owner; public string name; public float due; public float rate; public int frame; }
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool s_inFrame;

        /// <summary>Runs <paramref name="count"/> frames, each advancing time by <paramref name="deltaTime"/> seconds (scaled by Time.timeScale).</summary>
        public static void RunFrames(int count = 1, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        static void RunFrame(float dt)
        {
            s_inFrame = true;
            try
            {
                SceneManager.ProcessPending();
                Time.s_frameCount++;
                Time.s_unscaledDeltaTime = dt;
                Time.s_unscaledTime += dt;
                Time.s_deltaTime = dt * Time.s_timeScale;
                Time.s_time += Time.s_deltaTime;
                // Fixed time is set equal to time every frame here, whereas Unity advances it in
                // steps of fixedDeltaTime.
                Time.s_fixedTime = Time.s_time;

                RunPendingStarts();
                // FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime is, and
                // deltaTime inside it is the frame delta. Unity runs it zero or more times per
                // frame and reports fixedDeltaTime from inside it.
                foreach (var b in s_behaviours.ToArray()) if (b.m_started && CanRun(b)) CallMethod(b, "FixedUpdate");
                ResumeCoroutines(Phase.Fixed);
                foreach (var b in s_behaviours.ToArray()) if (b.m_started && CanRun(b)) CallMethod(b, "Update");
                ResumeCoroutines(Phase.Update);
                RunInvokes();
                foreach (var b in s_behaviours.ToArray()) if (b.m_started && CanRun(b)) CallMethod(b, "LateUpdate");
                ResumeCoroutines(Phase.EndOfFrame);
                ProcessDestroyQueue();
            }
            finally { s_inFrame = false; }
        }

        static bool CanRun(MonoBehaviour b) => !b.m_destroyed && b.m_onEnabled && b.isActiveAndEnabled;

        // ---------------- method lookup / calls ----------------
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_methods.TryGetValue(key, out var m)) return m;
            const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Script messages are looked up on the scripts' own classes, below the engine's types.
            for (var t = type; t != null && !(t.Namespace ?? "").StartsWith("UnityEngine"); t = t.BaseType)
            {
                m = t.GetMethods(f).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            s_methods[key] = m;
            return m;
        }

        /// <summary>Calls a script message (if the script declares it); exceptions are logged, as the engine does.</summary>
        internal static object CallMethod(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(target, args != null && args.Length > 0 ? args : null);
                if (r is IEnumerator e && target is MonoBehaviour mb && name == "Start") StartCoroutine(mb, e, null);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target as Object); }
            catch (Exception ex) { Debug.LogException(ex, target as Object); }
            return null;
        }

        // ---------------- lifecycle ----------------
        internal static void Register(MonoBehaviour mb) => s_behaviours.Add(mb);

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken) { mb.m_awoken = true; CallMethod(mb, "Awake"); }
            if (!mb.m_destroyed && mb.m_Enabled && !mb.m_onEnabled && mb.gameObject.activeInHierarchy)
            {
                mb.m_onEnabled = true;
                CallMethod(mb, "OnEnable");
                if (!mb.m_started && !mb.m_startQueued) { mb.m_startQueued = true; s_pendingStart.Add(mb); }
            }
        }
        static void Disable(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_onEnabled) { mb.m_onEnabled = false; CallMethod(mb, "OnDisable"); }
            if (stopCoroutines) StopCoroutines(mb, c => true);
        }
        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) AwakeAndEnable(mb); else Disable(mb, false);
        }
        internal static void ActivateTree(GameObject go)
        {
            if (go.m_destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
            foreach (var ch in go.transform.m_children.ToArray())
                if (ch.m_gameObject.m_activeSelf) ActivateTree(ch.m_gameObject);
        }
        internal static void DeactivateTree(GameObject go)
        {
            foreach (var c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) Disable(mb, true);
            foreach (var ch in go.transform.m_children.ToArray()) DeactivateTree(ch.m_gameObject);
        }
        static void RunPendingStarts()
        {
            var list = s_pendingStart.ToArray();
            s_pendingStart.Clear();
            foreach (var mb in list)
            {
                mb.m_startQueued = false;
                if (mb.m_destroyed || mb.m_started) continue;
                if (!CanRun(mb)) continue; // queued again on its next OnEnable
                mb.m_started = true;
                CallMethod(mb, "Start");
            }
        }

        // ---------------- destroy ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            float due = t > 0f ? Time.s_time + t : float.NegativeInfinity;
            s_destroyQueue.Add((obj, due));
        }
        static void ProcessDestroyQueue()
        {
            var due = s_destroyQueue.Where(e => e.due <= Time.s_time).ToList();
            s_destroyQueue.RemoveAll(e => e.due <= Time.s_time);
            foreach (var e in due) DestroyNow(e.obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead."); break;
                case MonoBehaviour mb:
                    Disable(mb, true);
                    if (mb.m_awoken) CallMethod(mb, "OnDestroy");
                    KillBehaviour(mb);
                    mb.m_gameObject?.m_components.Remove(mb);
                    break;
                case Component c: c.m_destroyed = true; c.m_gameObject?.m_components.Remove(c); break;
                case ScriptableObject so:
                    CallMethod(so, "OnDisable"); CallMethod(so, "OnDestroy"); so.m_destroyed = true; break;
                default: obj.m_destroyed = true; break;
            }
        }
        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) DeactivateTree(go);
            var all = GameObject.AllInTree(go).ToList();
            foreach (var g in all)
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken) CallMethod(mb, "OnDestroy");
            var t = go.transform;
            if (t.m_parent != null) { t.m_parent.m_children.Remove(t); t.m_parent = null; }
            else go.m_scene?.roots.Remove(go);
            foreach (var g in all)
            {
                foreach (var c in g.m_components) { if (c is MonoBehaviour mb) KillBehaviour(mb); c.m_destroyed = true; }
                g.m_destroyed = true;
            }
        }
        static void KillBehaviour(MonoBehaviour mb)
        {
            mb.m_destroyed = true;
            s_behaviours.Remove(mb);
            StopCoroutines(mb, c => true);
            s_invokes.RemoveAll(i => i.owner == mb);
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_coroutines.Where(c => c.m_owner == owner && match(c)).ToList()) { c.m_done = true; s_coroutines.Remove(c); }
        }
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.m_owner); Finish(co); return; }
                if (co.m_done) return; // stopped from inside
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                co.m_waitFrame = Time.s_frameCount;
                if (y is WaitForSeconds ws) co.m_waitUntil = Time.s_time + ws.m_Seconds;
                return;
            }
        }
        static void Finish(Coroutine co) { co.m_done = true; s_coroutines.Remove(co); }
        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_wait)
            {
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed && Time.s_frameCount > co.m_waitFrame;
                default:
                    if (phase != Phase.Update || Time.s_frameCount <= co.m_waitFrame) return false;
                    switch (co.m_wait)
                    {
                        case WaitForSeconds _: return Time.s_time >= co.m_waitUntil;
                        case CustomYieldInstruction cy: return !cy.keepWaiting;
                        case Coroutine other: return other.m_done;
                        case AsyncOperation op: return op.isDone;
                        default: return true;
                    }
            }
        }
        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed) { Finish(co); continue; }
                bool ready;
                try { ready = Ready(co, phase); }
                catch (Exception ex) { Debug.LogException(ex, co.m_owner); Finish(co); continue; }
                if (ready) Step(co);
            }
        }

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            if (FindMethod(owner.GetType(), name, 0) == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            s_invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.s_time + Math.Max(0f, delay), rate = rate, frame = Time.s_frameCount });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string name) => s_invokes.RemoveAll(i => i.owner == owner && (name == null || i.name == name));
        static void RunInvokes()
        {
            foreach (var inv in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(inv)) continue;
                if (inv.owner.m_destroyed) { s_invokes.Remove(inv); continue; }
                if (Time.s_time < inv.due || Time.s_frameCount <= inv.frame) continue;
                if (inv.rate > 0f) inv.due += inv.rate; else s_invokes.Remove(inv);
                CallMethod(inv.owner, inv.name);
            }
        }

        // ---------------- scene / lookup helpers ----------------
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var root in SceneData.AllLoadedRoots())
                foreach (var go in GameObject.AllInTree(root))
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    if (type.IsInstanceOfType(go)) { yield return go; continue; }
                    foreach (var c in go.m_components.ToArray())
                        if (!c.m_destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return c;
                }
        }
        /// <summary>Sends a script message (e.g. OnApplicationFocus) to every live behaviour of the loaded scenes.</summary>
        internal static void BroadcastAll(string name, params object[] args)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_destroyed && mb.m_awoken && mb.gameObject.activeInHierarchy) CallMethod(mb, name, args);
        }
        internal static void ResetLevelTime() => Time.s_levelLoadTime = Time.s_time;
    }

    static class TypeResolver
    {
        static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();
        public static Type Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_cache.TryGetValue(name, out var t)) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null);
            if (t == null)
            {
                var engine = typeof(Engine).Assembly;
                var candidates = new List<Type>();
                foreach (var a in asms)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    candidates.AddRange(types.Where(x => x.Name == name || x.FullName == name));
                }
                t = candidates.FirstOrDefault(x => x.Assembly == engine && x.Namespace != null && x.Namespace.StartsWith("UnityEngine"))
                    ?? candidates.FirstOrDefault(x => typeof(Object).IsAssignableFrom(x))
                    ?? candidates.FirstOrDefault();
            }
            s_cache[name] = t;
            return t;
        }
    }
}
