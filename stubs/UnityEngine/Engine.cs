// Stand-in for the Unity engine's static services: Time, Input (fed by the host's typed input), Application,
// Screen, PlayerPrefs (kept in a file in the data folder), Debug (to the console) and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
        JoystickButton5, JoystickButton6, JoystickButton7
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static Vector3 mousePosition { get; private set; }
        public static float GetAxis(string axisName) { return 0; }   // the typed input feeds no axes
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Stand-in only: the typed input presses a key (or mouse button) this frame.</summary>
        public static void SimulateKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (held.Add(key)) down.Add(key); }
            else if (held.Remove(key)) up.Add(key);
        }
        /// <summary>Stand-in only: a touch (finger 0) and the mouse at a screen point; phase Ended lifts it.</summary>
        public static void SimulateTouch(Vector2 position, TouchPhase phase)
        {
            var last = touches.Count > 0 ? touches[0].position : position;
            touches.Clear();
            touches.Add(new Touch { fingerId = 0, position = position, deltaPosition = position - last, phase = phase, tapCount = 1 });
            mousePosition = position;
            if (phase == TouchPhase.Began) SimulateKey(KeyCode.Mouse0, true);
            if (phase == TouchPhase.Ended) SimulateKey(KeyCode.Mouse0, false);
        }

        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); touches.Clear(); }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++) { Touch t = touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touches[i] = t; }
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static partial class Application
    {
        /// <summary>
        /// Always LinuxPlayer and never the editor, whatever the host, unlike Unity, which reports
        /// the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate = 60;
        public static bool runInBackground;

        /// <summary>The data folder: setting PERSISTENT_DATA_PATH, else ~/.local/share/argame.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "argame");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        static string root;
        /// <summary>The project folder that holds Resources/ and Scenes/ (setting UNITY_PROJECT_ROOT, else found upwards).</summary>
        public static string dataPath
        {
            get
            {
                if (root != null) return root;
                string dir = Environment.GetEnvironmentVariable("UNITY_PROJECT_ROOT");
                if (string.IsNullOrEmpty(dir))
                    for (dir = AppDomain.CurrentDomain.BaseDirectory; dir != null && !Directory.Exists(Path.Combine(dir, "Resources")); dir = Path.GetDirectoryName(dir.TrimEnd('/')))
                    { }
                return root = dir ?? Directory.GetCurrentDirectory();
            }
        }

        /// <summary>
        /// Only logs and sets a flag for the loop; unlike Unity, the process is not ended here.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerLoop.quitRequested = true; }
        /// <summary>
        /// Only logs the URL; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static partial class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values
        {
            get
            {
                string file = FilePath;
                if (values != null && loadedFrom == file) return values;
                values = new Dictionary<string, string>();
                loadedFrom = file;
                if (File.Exists(file))
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

        /// <summary>
        /// Writes the whole file on every set, where Unity writes to disk only on Save or on quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void Save() { File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)).ToArray()); }
    }

    public static partial class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
