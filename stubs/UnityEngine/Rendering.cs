// Stand-in for the engine API (UnityEngine): renderers, materials, shaders, meshes, sprites, textures, fonts, Camera (orthographic/perspective math), LayerMask, immediate-mode GUI types. They keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum TextAnchor { UpperLeft }
    public enum HorizontalWrapMode { Wrap, Overflow }

    public class Shader : Object
    {
        internal Shader() { }
        /// <summary>
        /// Every call returns a new Shader that carries the given name, even when no shader has
        /// that name. Unity returns null when it finds no shader by that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_name = name };
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; m_name = shader?.name ?? ""; }
        public Shader shader { get; set; }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_scale", Vector2.one); set => m_props["_MainTex_ST_scale"] = value; }
        T Get<T>(string n, T d) => m_props.TryGetValue(n, out var v) && v is T t ? t : d;
    }

    public class Texture : Object
    {
        internal int m_width = 1, m_height = 1;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; }
        internal Texture2D() { m_pixels = new Color[1]; format = TextureFormat.RGBA32; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        { m_width = width; m_height = height; format = textureFormat; m_pixels = new Color[Math.Max(0, width * height)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = c; }
        /// <summary>
        /// Empty body, because the pixels live only in the array. In Unity, Apply uploads the
        /// changes made by SetPixel to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; } = new Rect(0, 0, 100, 100);
        public Vector2 pivot { get; internal set; } = new Vector2(50, 50);
        public float pixelsPerUnit { get; internal set; } = 100f;
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, m_name = texture?.name ?? "" };
    }

    public class Font : Object
    {
        internal Font() { }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// Both properties share one reference here. In Unity, the first read of mesh makes a copy
        /// of the shared mesh for this filter.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material[] m_Materials = new Material[0];
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// The getter returns the stored, shared object, and creates one with the Default shader if
        /// the list is empty. In Unity, reading material gives this renderer its own copy of the
        /// shared material, and reading materials does the same for every entry.
        /// </summary>
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Default")) }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new[] { value }; else m_Materials[0] = value; }
        }
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                var b = sprite.bounds; var s = transform.lossyScale;
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(b.size.x * s.x), Math.Abs(b.size.y * s.y), Math.Abs(b.size.z * s.z)));
            }
        }
    }

    public sealed class SpriteMask : Renderer
    {
        /// <summary>Kept for the scripts written against the sprite-mask plugin this component replaces: no-ops.</summary>
        public void updateMask() { }
        public void updateSprites() { }
        public void update() { }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }

    public struct LayerMask
    {
        int m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Obstacles", "TouchAreas", "TouchBlockers", "Decorations" };
        public static int NameToLayer(string layerName) { int i = Array.IndexOf(s_names, layerName); return i; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();
        public Camera() { s_all.Add(this); }
        static IEnumerable<Camera> Enabled()
        {
            s_all.RemoveAll(c => c.m_destroyed);
            foreach (var c in s_all) if (c.m_gameObject != null && c.enabled && c.m_gameObject.activeInHierarchy) yield return c;
        }
        /// <summary>The first enabled camera whose object is tagged MainCamera.</summary>
        public static Camera main { get { foreach (var c in Enabled()) if (c.m_gameObject.CompareTag("MainCamera")) return c; return null; } }
        public static Camera[] allCameras => new List<Camera>(Enabled()).ToArray();

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        /// <summary>
        /// Read-only here, and it always follows the screen size. Unity also lets a script set a
        /// camera's aspect.
        /// </summary>
        public float aspect => (float)pixelWidth / pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        Vector3 ViewportToCamera(Vector3 v)
        {
            if (orthographic)
                return new Vector3((v.x * 2f - 1f) * orthographicSize * aspect, (v.y * 2f - 1f) * orthographicSize, v.z);
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
            return new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
        }
        Vector3 CameraToViewport(Vector3 c)
        {
            if (orthographic)
                return new Vector3(c.x / (orthographicSize * aspect) * 0.5f + 0.5f, c.y / orthographicSize * 0.5f + 0.5f, c.z);
            float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * c.z;
            if (Math.Abs(h) < 1e-12f) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(c.x / (h * aspect) * 0.5f + 0.5f, c.y / h * 0.5f + 0.5f, c.z);
        }
        // Camera space here: x right, y up, z forward (distance in front of the camera), without scale.
        Vector3 WorldToCamera(Vector3 p) => Quaternion.Inverse(transform.rotation) * (p - transform.position);
        Vector3 CameraToWorld(Vector3 c) => transform.position + transform.rotation * c;

        public Vector3 ViewportToWorldPoint(Vector3 v) => CameraToWorld(ViewportToCamera(v));
        public Vector3 WorldToViewportPoint(Vector3 p) => CameraToViewport(WorldToCamera(p));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            if (orthographic) { var o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)); return new Ray(o, transform.forward); }
            var p = ViewportToWorldPoint(new Vector3(v.x, v.y, 1f));
            return new Ray(transform.position, p - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }

    public class RectOffset
    {
        public RectOffset() { }
        public int left { get; set; }
        public int top { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
    }

    public class GUIContent
    {
        public GUIContent() { }
        public Texture image { get; set; }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
    }
}
