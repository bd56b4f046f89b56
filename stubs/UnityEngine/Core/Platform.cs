// Stand-in for UnityEngine's Debug, Application, Screen, Input, PlayerPrefs, LayerMask, Handheld, Caching and CrashReporting.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Always false in this stub, while Unity gives true in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class StackTraceUtility
    {
        public static string ExtractStringFromException(object exception) => exception?.ToString() ?? "";
    }

    public static class Application
    {
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
        /// <summary>
        /// The URL is only logged, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get { string p = Path.Combine(Path.GetTempPath(), "nd-persistent"); Directory.CreateDirectory(p); return p; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed here, where Unity reports the real window or display size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // no touch screen, keyboard or mouse: the start drives the game through its objects' methods
    public static class Input
    {
        public static Touch[] touches { get; set; } = new Touch[0];   // the fingers on the screen this frame, set by the start
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        static KeyCode s_key;
        static int s_keyFrame = -1;
        public static bool GetKeyDown(KeyCode key) => key == s_key && Time.frameCount == s_keyFrame;
        // the start presses a key (a phone's back key is Escape): it is down during the next frame
        public static void PressKey(KeyCode key) { s_key = key; s_keyFrame = Time.frameCount + 1; }
        internal static void Reset() { touches = new Touch[0]; s_keyFrame = -1; }
        public static Vector3 mousePosition => Vector3.zero;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static T Get<T>(string key, T defaultValue) => s_values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetFloat(string key, float value) => s_values[key] = value;
        public static void SetString(string key, string value) => s_values[key] = value;
        public static void DeleteAll() => s_values.Clear();
        /// <summary>
        /// Nothing is written to disk, so the values last only as long as the process, while Unity
        /// stores them between runs.
        /// </summary>
        public static void Save() { }
    }

    // the built-in layers, and each further name a layer of its own as the project's settings would give
    public struct LayerMask
    {
        static readonly List<string> s_names = new List<string>();
        internal static void Reset() { s_names.Clear(); s_names.AddRange(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" }); }
        static LayerMask() => Reset();
        public static int NameToLayer(string layerName)
        {
            int i = s_names.IndexOf(layerName);
            if (i >= 0 || s_names.Count >= 32) return i;
            s_names.Add(layerName);
            return s_names.Count - 1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < s_names.Count ? s_names[layer] : "";
    }

    /// <summary>
    /// Does nothing in this stub, where Unity vibrates the device.
    /// </summary>
    public static class Handheld { public static void Vibrate() { } }
    public static class Caching { public static bool CleanCache() => true; }
    public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string appId, string version = "", string userId = "") { }
    }
}
