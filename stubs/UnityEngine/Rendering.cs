// Stand-in for the engine API (UnityEngine): renderers, materials, shaders, meshes, sprites, textures, fonts, Camera (orthographic/perspective math), LayerMask, immediate-mode GUI types. They keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Shader : Object
    {
        internal Shader() { }
        public static Shader Find(string name) => new Shader { m_name = name };
        public static int PropertyToID(string name) => Animator.StringToHash(name);
    }

    public class Material : Object
    {
        Dictionary<string, object> m_props = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; m_name = shader?.name ?? ""; }
        public Material(Material source) { shader = source.shader; m_props = new Dictionary<string, object>(source.m_props); m_name = source.name; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale { get => Get("_MainTex_ST_scale", Vector2.one); set => m_props["_MainTex_ST_scale"] = value; }
        public Vector2 mainTextureOffset { get => Get("_MainTex_ST_offset", Vector2.zero); set => m_props["_MainTex_ST_offset"] = value; }
        public int renderQueue { get; set; } = 2000;
        T Get<T>(string n, T d) => m_props.TryGetValue(n, out var v) && v is T t ? t : d;
        public bool HasProperty(string n) => m_props.ContainsKey(n);
        public void SetColor(string n, Color c) => m_props[n] = c;
        public Color GetColor(string n) => Get(n, n == "_Color" ? Color.white : Color.clear);
        public void SetFloat(string n, float v) => m_props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => m_props[n] = (float)v;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetVector(string n, Vector4 v) => m_props[n] = v;
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture t) => m_props[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
    }

    public class Texture : Object
    {
        internal int m_width = 1, m_height = 1;
        public virtual int width { get => m_width; set => m_width = value; }
        public virtual int height { get => m_height; set => m_height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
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
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < m_width && y < m_height ? m_pixels[y * m_width + x] : Color.clear;
        public void SetPixels(Color[] colors) { if (colors != null) Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data) => false;
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; } = new Rect(0, 0, 100, 100);
        public Rect textureRect => rect;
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
        public Font(string name) { m_name = name; }
        public int fontSize { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero); foreach (var v in vertices) b.Encapsulate(v); bounds = b;
        }
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] internal Material[] m_Materials = new Material[0];
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible => m_Enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new[] { new Material(Shader.Find("Default")) }; return m_Materials[0]; }
            set { if (m_Materials.Length == 0) m_Materials = new[] { value }; else m_Materials[0] = value; }
        }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? new Material[0]; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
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
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; } = 0.2f;
        public bool isCustomRangeActive { get; set; }
        public int frontSortingOrder { get; set; }
        public int backSortingOrder { get; set; }
        public int frontSortingLayerID { get; set; }
        public int backSortingLayerID { get; set; }
        /// <summary>Kept for the scripts written against the sprite-mask plugin this component replaces: no-ops.</summary>
        public void updateMask() { }
        public void updateSprites() { }
        public void update() { }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
    public sealed class ParticleSystemRenderer : Renderer { }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Obstacles", "TouchAreas", "TouchBlockers", "Decorations" };
        public static int NameToLayer(string layerName) { int i = Array.IndexOf(s_names, layerName); return i; }
        public static string LayerToName(int layer) => layer >= 0 && layer < s_names.Length ? s_names[layer] : "";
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
        public static Camera current => main;
        public static Camera[] allCameras => new List<Camera>(Enabled()).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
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
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; } }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public Font font { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
    }

    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
    }

    /// <summary>Immediate-mode GUI: nothing is drawn.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static bool Button(Rect position, string text) => false;
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
