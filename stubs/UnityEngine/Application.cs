// Stand-in for the engine API (UnityEngine): Debug, Application, PlayerPrefs, Screen, SystemInfo, Input, Handheld and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, Android = 11 }
    public enum NetworkReachability { NotReachable = 0 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit }

    public static class Debug
    {
        /// <summary>A release player build.</summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => LogException(exception, null);
        /// <summary>
        /// The context argument is ignored here; Unity uses it to link the message to an object.
        /// </summary>
        public static void LogException(Exception exception, Object context)
            => Emit(LogType.Exception, exception == null ? "null" : exception.GetType().Name + ": " + exception.Message, exception?.ToString() ?? "");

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

        /// <summary>
        /// These are fixed values here, unlike Unity, which reads them from the build and the
        /// device it runs on.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static string identifier => "com.company.game";
        public static string bundleIdentifier => identifier;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>This machine has no network.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;
        /// <summary>
        /// Unity gives a folder of the platform; this stub uses the GAME_DATA_PATH environment
        /// variable, else a PersistentData folder beside the program, and creates it on each read.
        /// </summary>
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

        public static bool quitRequested { get; private set; }
        /// <summary>
        /// Only records the request and logs it; unlike Unity, the program keeps running.
        /// </summary>
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// Only logs the URL; nothing is opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        public static void LoadLevel(string name) => SceneManager.LoadScene(name, LoadSceneMode.Single);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index, LoadSceneMode.Single);
        public static AsyncOperation LoadLevelAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        public static string loadedLevelName => SceneManager.GetActiveScene().name;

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
        /// <summary>
        /// Each change rewrites the whole file at once, unlike Unity, which may keep changes in
        /// memory until Save or quit.
        /// </summary>
        static void Set(string key, object v) { Data[key] = v; Write(); }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); Write(); }
        public static void Save() => Write();
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, which gives the real screen's.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Linux " + Environment.OSVersion.Version + " (" + Environment.ProcessorCount + " cores)";
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S
    }

    /// <summary>No input device: no keys down, mouse at zero, no touches.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static Touch[] touches => new Touch[0];
    }

    /// <summary>Web request: this machine has no network, so every request is done at once with a blank texture.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public Texture2D texture => new Texture2D(8, 8) { name = "" };
        public string error => null;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs the path and returns true; no movie plays, and the color and modes are
        /// ignored, unlike Unity.
        /// </summary>
        public static bool PlayFullScreenMovie(string path) { Debug.Log("Handheld.PlayFullScreenMovie: " + path); return true; }
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path);
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => PlayFullScreenMovie(path);
    }
}
