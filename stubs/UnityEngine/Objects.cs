// Stand-in for the engine API (UnityEngine): Object (with the engine's fake null), GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideAndDontSave = 61 }

    public class Object
    {
        static int s_nextId;
        [NonSerialized] internal int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
        [NonSerialized] internal bool m_destroyed;
        [NonSerialized] internal string m_name = "";
        public HideFlags hideFlags { get; set; }

        public string name { get => GetNameInternal(); set => SetNameInternal(value); }
        internal virtual string GetNameInternal() => m_name;
        internal virtual void SetNameInternal(string v) => m_name = v ?? "";
        public int GetInstanceID() => m_id;

        internal static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xa = IsAlive(x), ya = IsAlive(y);
            if (!xa && !ya) return true;
            if (!xa || !ya) return false;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => IsAlive(o);
        public override bool Equals(object other)
        {
            if (other == null) return !IsAlive(this);
            if (other is Object o) return this == o;
            return false;
        }
        public override int GetHashCode() => m_id;
        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

        // ---- creation / destruction ----
        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);

        /// <summary>Destroys at the end of the current frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so the object is destroyed at once
        /// whatever it is. Unity refuses to destroy an asset with DestroyImmediate unless that flag
        /// is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsAlive(go)) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
            go.MoveToScene(SceneData.DontDestroy);
        }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindObjects(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal SceneData m_scene;
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal string m_tag = "Untagged";
        [NonSerialized] internal int m_layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, SceneData.Active) { }
        public GameObject(string name, params Type[] components) : this(name, SceneData.Active)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, SceneData scene)
        {
            m_name = name ?? "";
            m_components.Add(new Transform { m_gameObject = this });
            m_scene = scene;
            scene?.roots.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_scene == null || m_destroyed) return false;
                for (var t = transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }
        /// <summary>
        /// This stub stores any non-null string as the tag. Unity throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value ?? "Untagged"; }
        /// <summary>
        /// This stub stores any int. Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get => m_layer; set => m_layer = value; }
        public bool isStatic { get; set; }
        public Scene scene => new Scene(m_scene);
        /// <summary>
        /// A plain string comparison, so an undefined tag just gives false here. Unity reports an
        /// error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_tag == tag;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.ActivateTree(this);
            else if (was && !now) Engine.DeactivateTree(this);
        }

        internal void MoveToScene(SceneData s)
        {
            if (transform.m_parent == null) { m_scene?.roots.Remove(this); s?.roots.Add(this); }
            SetSceneRecursive(s);
        }
        internal void SetSceneRecursive(SceneData s)
        {
            m_scene = s;
            foreach (var c in transform.m_children) c.m_gameObject.SetSceneRecursive(s);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            { Debug.LogError("AddComponent: invalid component type " + componentType); return null; }
            foreach (var req in Required(componentType)) if (GetComponent(req) == null) AddComponent(req);
            var c = AddComponentNoLifecycle(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.AwakeAndEnable(mb);
            return c;
        }
        static IEnumerable<Type> Required(Type componentType)
        {
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract) yield return req;
        }
        /// <summary>Adds required components first (as the engine does), without running any lifecycle.</summary>
        internal Component AddComponentWithRequiredNoLifecycle(Type type)
        {
            foreach (var req in Required(type)) if (GetComponent(req) == null) AddComponentWithRequiredNoLifecycle(req);
            return AddComponentNoLifecycle(type);
        }
        internal Component AddComponentNoLifecycle(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) return ReplaceTransform(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb) Engine.Register(mb);
            return c;
        }
        internal RectTransform ReplaceTransform(RectTransform rt)
        {
            var old = transform;
            rt.m_gameObject = this;
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            rt.m_children.AddRange(old.m_children);
            foreach (var c in rt.m_children) c.m_parent = rt;
            old.m_children.Clear(); old.m_parent = null; old.m_destroyed = true;
            m_components[0] = rt;
            return rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (includeInactive || activeInHierarchy) { var c = GetComponent(type); if (c != null) return c; }
            foreach (var ch in transform.m_children)
            {
                var c = ch.m_gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); CollectInChildren(l, includeInactive); return l.ToArray(); }
        void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_components) if (!c.m_destroyed && c is T t) l.Add(t);
            foreach (var ch in transform.m_children) ch.m_gameObject.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = transform; t != null; t = t.m_parent)
            {
                if (!includeInactive && !t.m_gameObject.activeInHierarchy && m_scene != null) continue;
                var c = t.m_gameObject.GetComponent(type); if (c != null) return c;
            }
            return null;
        }

        // ---- lookup ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var root in SceneData.AllLoadedRoots())
            {
                var r = rootOnly ? FindPath(root, parts) : FindAny(root, parts);
                if (r != null) return r;
            }
            return null;
        }
        static GameObject FindPath(GameObject go, string[] parts)
        {
            if (!go.activeInHierarchy || go.m_name != parts[0]) return null;
            if (parts.Length == 1) return go;
            var t = go.transform.Find(string.Join("/", parts.Skip(1)));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
        static GameObject FindAny(GameObject go, string[] parts)
        {
            if (!go.activeInHierarchy) return null;
            var r = FindPath(go, parts); if (r != null) return r;
            foreach (var c in go.transform.m_children) { r = FindAny(c.m_gameObject, parts); if (r != null) return r; }
            return null;
        }
        internal static IEnumerable<GameObject> AllInTree(GameObject root)
        {
            yield return root;
            foreach (var c in root.transform.m_children.ToArray()) foreach (var g in AllInTree(c.m_gameObject)) yield return g;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject?.transform;
        internal override string GetNameInternal() => m_gameObject != null ? m_gameObject.m_name : m_name;
        internal override void SetNameInternal(string v) { if (m_gameObject != null) m_gameObject.name = v; else m_name = v; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_onEnabled, m_started, m_startQueued;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, e, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_methodName == methodName);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject() { m_name = ""; }
        internal static ScriptableObject CreateInstanceNoLifecycle(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("CreateInstance: invalid type " + type); return null; }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
        internal static void AwakeAndEnable(ScriptableObject so)
        {
            Engine.CallMethod(so, "Awake");
            Engine.CallMethod(so, "OnEnable");
        }
    }
}
