// Stand-in for the Unity engine: static services (Time, Input, Screen, Application, PlayerPrefs, Debug, Resources,
// QualitySettings, RenderSettings, AudioListener, SleepTimeout). Plain state on the simulated clock.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_Scale = 1f;

        public static float time => (float)s_Time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount => Engine.s_Frame;
        public static float timeScale { get => s_Scale; set => s_Scale = value < 0f ? 0f : value; }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            s_Unscaled += frame;
            deltaTime = frame * s_Scale;
            s_Time += deltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            s_Scale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public static class Input
    {
        static Vector2[] s_Pending = new Vector2[0], s_Now = new Vector2[0], s_Before = new Vector2[0];
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>(), s_Keys = new HashSet<KeyCode>();
        static bool s_Down, s_Up;
        static Vector3 s_Mouse;

        // Fingers held from the next frame on (none = released). Finger 0 is also mouse button 0.
        public static void SetTouches(params Vector2[] fingers) { s_Pending = fingers == null ? new Vector2[0] : (Vector2[])fingers.Clone(); }

        // GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }

        internal static void NewFrame()
        {
            s_Before = s_Now;
            s_Now = s_Pending;
            s_Down = s_Now.Length > 0 && s_Before.Length == 0;
            s_Up = s_Now.Length == 0 && s_Before.Length > 0;
            if (s_Now.Length > 0) s_Mouse = s_Now[0];
            s_Keys.Clear();
            s_Keys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        internal static void Clear()
        {
            s_Pending = s_Now = s_Before = new Vector2[0];
            s_PendingKeys.Clear();
            s_Keys.Clear();
            s_Down = s_Up = false;
            s_Mouse = Vector3.zero;
        }

        public static Vector3 mousePosition => s_Mouse;
        /// <summary>
        /// Only button 0 exists here, driven by finger 0, so buttons 1 and 2 are always false,
        /// unlike Unity, which reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetMouseButton(int button) => button == 0 && s_Now.Length > 0;
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        /// <summary>
        /// GetKey behaves like GetKeyDown here: a pressed key counts for one frame only and cannot
        /// be held, while Unity keeps GetKey true for as long as the key is down.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static int touchCount => s_Now.Length;

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Now.Length) throw new ArgumentException("Index out of bounds.");
            bool held = index < s_Before.Length;
            Vector2 delta = held ? s_Now[index] - s_Before[index] : Vector2.zero;
            // A lifted finger simply disappears, so no touch ever reports TouchPhase.Ended or
            // Canceled, and tapCount is always 1. Unity reports the Ended phase in the frame a
            // finger lifts and counts repeated taps.
            return new Touch
            {
                fingerId = index, position = s_Now[index], deltaPosition = delta, tapCount = 1,
                phase = !held ? TouchPhase.Began : (delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary),
            };
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// This is always 1280x720 at 60 Hz here, while Unity returns the display's actual current
        /// mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1280, height = 720, refreshRate = 60 };

        public static void SetResolution(int w, int h, bool full)
        {
            // The new size shows at once in width and height, while in Unity the switch takes
            // effect only after the current frame ends.
            width = w;
            height = h;
            fullScreen = full;
        }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        public static void LoadLevel(string name) => Engine.LoadLater(name);
        public static AsyncOperation LoadLevelAsync(string name) => Engine.LoadAsync(name);
        /// <summary>
        /// The URL is only written to the console and nothing is opened, while Unity hands it to
        /// the platform to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => Engine.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("WARNING: " + Text(message));
        public static void LogError(object message) => Console.WriteLine("ERROR: " + Text(message));
        public static void LogException(Exception e) => Engine.LogException(e, "script");
        static string Text(object m) => m == null ? "Null" : m.ToString();
    }

    // Kept in Engine.SaveFolder/prefs.txt, one key=value a line ('\', '=', CR and LF escaped with '\').
    // Changes are written at the end of each frame, on Save(), on quit/pause, on Reset and at process exit.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        static string s_File, s_Folder;
        static bool s_Loaded, s_Dirty;

        static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Flush(); }

        public static bool HasKey(string key) { EnsureLoaded(); return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { EnsureLoaded(); if (s_Values.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { EnsureLoaded(); s_Values.Clear(); s_Dirty = true; }
        public static void Save() => Flush();

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            return s_Values.TryGetValue(key, out string v) ? v : defaultValue;
        }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue)
        {
            EnsureLoaded();
            return s_Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue)
        {
            EnsureLoaded();
            return s_Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        static void Set(string key, string value)
        {
            EnsureLoaded();
            if (s_Values.TryGetValue(key, out string old) && old == value) return;
            s_Values[key] = value;
            s_Dirty = true;
        }

        internal static void EnsureLoaded()
        {
            if (!s_Loaded || !ReferenceEquals(s_Folder, Engine.SaveFolder)) Load();
        }

        internal static void Load()
        {
            Flush();
            s_Values.Clear();
            s_Loaded = true;
            s_Dirty = false;
            s_Folder = Engine.SaveFolder;
            s_File = s_Folder == null ? null : Path.Combine(s_Folder, "prefs.txt");
            if (s_File == null || !File.Exists(s_File)) return;
            foreach (string line in File.ReadAllLines(s_File, Encoding.UTF8))
            {
                int eq = -1;
                for (int i = 0; i < line.Length; i++)
                {
                    if (line[i] == '\\') i++;
                    else if (line[i] == '=') { eq = i; break; }
                }
                if (eq > 0) s_Values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
            }
        }

        internal static void Flush()
        {
            if (!s_Dirty || s_File == null) return;
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, string> kv in s_Values) sb.Append(Escape(kv.Key)).Append('=').Append(Escape(kv.Value)).Append('\n');
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(s_File)));
            string tmp = s_File + ".tmp";
            File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
            File.Move(tmp, s_File, true);
            s_Dirty = false;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("=", "\\=").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    c = s[++i];
                    c = c == 'n' ? '\n' : c == 'r' ? '\r' : c;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }

    // Resources.Load(path): a file under Engine.ResourcesFolder whose name without extension matches gives an
    // AudioClip of that name (the same object on each call); null when absent.
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out Object found)) return found;
            Object result = null;
            string dir = Path.Combine(Engine.ResourcesFolder ?? "", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (Directory.Exists(dir))
                foreach (string f in Directory.EnumerateFiles(dir))
                    if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)
                        && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    {
                        result = new AudioClip(name);
                        break;
                    }
            s_Cache[path] = result;
            return result;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        internal static void Clear() => s_Cache.Clear();
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
        internal static void Reset() => s_Level = 2;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        internal static void Reset() { fog = false; fogStartDistance = 0f; fogEndDistance = 300f; }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
