// Stand-in for the engine API (UnityEngine): Debug, Application, PlayerPrefs, Screen, SystemInfo, Input, Handheld and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Debug
    {
        /// <summary>A release player build.</summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Emit(LogType.Exception, exception == null ? "null" : exception.GetType().Name + ": " + exception.Message, exception?.ToString() ?? "");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }

        static void Write(LogType type, object message, Object context)
            => Emit(type, message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace);
        static void Emit(LogType type, string text, string stack)
        {
            string prefix = type switch
            {
                LogType.Warning => "Warning: ",
                LogType.Error => "Error: ",
                LogType.Assert => "Assert: ",
                LogType.Exception => "Exception: ",
                _ => ""
            };
            lock (Console.Out) Console.Out.WriteLine(prefix + text);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stack)) lock (Console.Out) Console.Out.WriteLine(stack);
            Application.RaiseLog(text, stack, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t)
        {
            var h = logMessageReceived;
            if (h == null || s_inLog) return;
            s_inLog = true;
            try { h(c, s, t); } catch { } finally { s_inLog = false; }
        }
        [ThreadStatic] static bool s_inLog;

        public static string version => "1.0";
        public static string productName => "Game";
        public static string companyName => "Company";
        public static string identifier => "com.company.game";
        public static string bundleIdentifier => identifier;
        public static string unityVersion => "5.6.0f3";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => true;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>This machine has no network.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();

        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void LoadLevel(string name) => SceneManager.LoadScene(name, LoadSceneMode.Single);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index, LoadSceneMode.Single);
        public static void LoadLevelAdditive(string name) => SceneManager.LoadScene(name, LoadSceneMode.Additive);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadLevelAsync(int index) => SceneManager.LoadSceneAsync(index, LoadSceneMode.Single);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        public static string loadedLevelName => SceneManager.GetActiveScene().name;
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;

    }

    /// <summary>Key/value store kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (s_data != null) return s_data;
                s_data = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                        foreach (var p in doc.RootElement.EnumerateObject())
                        {
                            // Stored as {"key": {"t": "int|float|string", "v": value}}
                            var t = p.Value.GetProperty("t").GetString(); var v = p.Value.GetProperty("v");
                            s_data[p.Name] = t == "int" ? v.GetInt32() : t == "float" ? v.GetSingle() : (object)v.GetString();
                        }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return s_data;
            }
        }
        static void Write()
        {
            var opts = new JsonWriterOptions { Indented = true };
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, opts))
            {
                w.WriteStartObject();
                foreach (var kv in Data)
                {
                    w.WriteStartObject(kv.Key);
                    switch (kv.Value)
                    {
                        case int i: w.WriteString("t", "int"); w.WriteNumber("v", i); break;
                        case float f: w.WriteString("t", "float"); w.WriteNumber("v", f); break;
                        default: w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
        static void Set(string key, object v) { Data[key] = v; Write(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Write(); }
        public static void DeleteAll() { Data.Clear(); Write(); }
        public static void Save() => Write();
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi => 420f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static int sleepTimeout { get; set; } = -2;
        public static bool fullScreen { get; set; } = true;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceModel => "Linux " + Environment.OSVersion.Version + " (" + Environment.ProcessorCount + " cores)";
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier
        {
            get
            {
                var seed = Environment.MachineName + "|" + Environment.UserName;
                using var sha = System.Security.Cryptography.SHA1.Create();
                return Convert.ToHexString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int processorCount => Environment.ProcessorCount;
        public static string graphicsDeviceName => "Null Device";
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>No input device: no keys down, mouse at zero, no touches.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetButtonDown(string name) => false;
        public static float GetAxis(string name) => 0f;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
    }

    /// <summary>Web request: this machine has no network, so every request is done at once with an error and a blank texture.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url) { this.url = url; Debug.LogWarning("WWW: no network, request to " + url + " failed"); }
        public string url { get; }
        public bool isDone => true;
        public float progress => 1f;
        public string error => "Cannot connect to destination host";
        public string text => "";
        public byte[] bytes => new byte[0];
        public Texture2D texture => new Texture2D(8, 8) { name = "" };
        public override bool keepWaiting => false;
        public void Dispose() { }
    }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path) { Debug.Log("Handheld.PlayFullScreenMovie: " + path); return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => PlayFullScreenMovie(path);
        public static void Vibrate() { }
    }
}
