/*
 * Stand-in for the Unity engine's platform services: Time, Screen, Input (set by the host),
 * Application (the editor, a persistent data folder, the log), Debug, Resources (assets the host
 * registers) and WWW (fetches file: and http: URLs).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>Set by the host.</summary>
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public enum KeyCode { Escape }

    public enum TouchPhase { Began, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>The mouse and keys as the host sets them; the edges (down, up) last one frame.</summary>
    public static class Input
    {
        static bool s_button;
        static bool s_buttonLastFrame;
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return 0; } }

        public static bool GetMouseButton(int button) { return button == 0 && s_button; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_button && !s_buttonLastFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_button && s_buttonLastFrame; }
        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index), "no touch screen in the editor"); }

        /// <summary>Host: holds or releases the left mouse button.</summary>
        public static void SetMouseButton(bool held) { s_button = held; }

        /// <summary>Host: moves the mouse, in pixels from the bottom left of the screen.</summary>
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }

        /// <summary>Host: a key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { s_keys.Add(key); }

        internal static void EndFrame()
        {
            s_buttonLastFrame = s_button;
            s_keys.Clear();
        }

        internal static void Reset()
        {
            s_button = false;
            s_buttonLastFrame = false;
            s_keys.Clear();
            mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.5f, 0);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get { return true; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        /// <summary>The folder in PERSISTENT_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        internal static void Log(string message, LogType type)
        {
            Debug.writer?.WriteLine(type == LogType.Log ? message : type + ": " + message);
            logMessageReceived?.Invoke(message, "", type);
        }
    }

    public static class Debug
    {
        /// <summary>Where the log is written (stand-in only); null keeps it quiet.</summary>
        public static TextWriter writer = Console.Out;

        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Application.Log(message + "", LogType.Log); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Application.Log(message + "", LogType.Warning); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Application.Log(message + "", LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.ToString(), LogType.Exception); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            s_assets.TryGetValue(path, out Object asset);
            return asset;
        }

        /// <summary>Host: registers an asset under a path; a GameObject leaves the scene and becomes a prefab.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go) { Host.MakeAsset(go); }
            s_assets[path] = asset;
        }
    }

    /// <summary>Fetches a file: or http: URL when it is made, so it is done at once.</summary>
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url)
        {
            try
            {
                Uri uri = new Uri(url);
                if (uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    HttpResponseMessage response = s_client.GetAsync(uri).GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; }
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public int bytesDownloaded { get { return bytes.Length; } }

        public void Dispose() { }
    }
}
