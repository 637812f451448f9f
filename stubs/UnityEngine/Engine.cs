// Stand-in for the Unity engine: Time, Input, Screen, Application, PlayerPrefs, Resources, Random, Debug and Camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame advances this by a fixed 1/60 s, unlike Unity, which measures the real length
        /// of every frame.
        /// </summary>
        internal static float now, dt = EngineHost.FrameTime;
        public static float time { get { return now; } }
        public static float deltaTime { get { return dt; } }
        /// <summary>
        /// Fixed at 0.02 and read-only, while Unity lets a script set fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum KeyCode { Space = 32 }

    public static class Input
    {
        internal static Queue<(TouchPhase phase, Vector2 pos)> events = new Queue<(TouchPhase, Vector2)>();
        static Touch[] current = new Touch[0];
        static Vector2 pos;
        static bool down;

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Vector3 mousePosition { get { return pos; } }
        /// <summary>
        /// Starts and resets to straight down and changes only when the host sets it, while Unity
        /// reads the device's accelerometer.
        /// </summary>
        public static Vector3 acceleration { get; internal set; } = new Vector3(0f, -1f, 0f);
        /// <summary>
        /// Always false: no key is ever down in this stub, unlike Unity, which reads the keyboard.
        /// </summary>
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return button == 0 && down; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && Phase == TouchPhase.Ended; }
        static TouchPhase? Phase { get { return current.Length > 0 ? current[0].phase : (TouchPhase?)null; } }

        // One finger: Began, then Moved/Stationary each frame, Ended for one frame.
        internal static void NextFrame()
        {
            TouchPhase phase;
            if (events.Count > 0 && events.Peek().phase == TouchPhase.Moved)
            {
                while (events.Count > 0 && events.Peek().phase == TouchPhase.Moved) pos = events.Dequeue().pos;
                phase = down ? TouchPhase.Moved : TouchPhase.Began;
            }
            else if (events.Count > 0)
            {
                var e = events.Dequeue();
                phase = e.phase;
                if (phase == TouchPhase.Began) pos = e.pos;
            }
            else phase = TouchPhase.Stationary;
            if (phase != TouchPhase.Began && !down)
            {
                current = new Touch[0];
                return;
            }
            down = phase != TouchPhase.Ended;
            current = new[] { new Touch { position = pos, phase = phase } };
        }

        internal static void Clear()
        {
            events.Clear();
            current = new Touch[0];
            down = false;
            pos = Vector2.zero;
            acceleration = new Vector3(0f, -1f, 0f);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768, while Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = "";

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static void LoadLevel(string name)
        {
            if (EngineHost.SceneIndex(name) < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            else EngineHost.pendingLoad = name;
        }

        public static void LoadLevel(int index)
        {
            string name = EngineHost.SceneName(index);
            if (name == null) Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
            else EngineHost.pendingLoad = name;
        }
    }

    // Saved as lines "key value" (key escaped) in persistentDataPath, on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        static Dictionary<string, int> Values { get { if (values == null) Load(); return values; } }

        internal static void Load()
        {
            values = new Dictionary<string, int>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split(' ');
                if (p.Length == 2) values[Uri.UnescapeDataString(p[0])] = int.Parse(p[1], CultureInfo.InvariantCulture);
            }
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + " " + kv.Value.ToString(CultureInfo.InvariantCulture)));
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Rewrites the whole file on every SetInt, while Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }
    }

    public class TextAsset : Object
    {
        byte[] data;
        internal TextAsset(string name, byte[] data) { objName = name; this.data = data; }
        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            // Only text assets load here: a type that a TextAsset can't be assigned to gives null,
            // while Unity also loads other asset types.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : new TextAsset(name, File.ReadAllBytes(file));
        }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed makes every run draw the same numbers, unlike Unity, which seeds its
        /// generator randomly at startup.
        /// </summary>
        const int FixedSeed = 12345;
        static System.Random rng = new System.Random(FixedSeed);
        internal static void Seed() { rng = new System.Random(FixedSeed); }
        public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, with a WARNING: or ERROR: prefix, instead of to Unity's
        /// console.
        /// </summary>
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Out.WriteLine("WARNING: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Out.WriteLine("ERROR: " + (message ?? "Null")); }
    }

    // A perspective camera looking along its transform's +z.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject g in EngineHost.objects)
                {
                    if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera { get { return main; } }

        // Half extents of the view at distance 1.
        Vector2 Half { get { float h = (float)Math.Tan(fieldOfView * 0.5 * Mathf.Deg2Rad); return new Vector2(h * aspect, h); } }
        Vector2 Ndc(Vector3 s) { return new Vector2(s.x / Screen.width * 2f - 1f, s.y / Screen.height * 2f - 1f); }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector2 n = Ndc(screen), h = Half;
            Quaternion r = transform.rotation;
            Vector3 d = new Vector3(n.x * h.x, n.y * h.y, 1f);
            return new Ray(transform.position + r * (d * nearClipPlane), r * d);
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            Vector2 h = Half;
            return new Vector3((l.x / (l.z * h.x) + 1f) * 0.5f * Screen.width, (l.y / (l.z * h.y) + 1f) * 0.5f * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector2 n = Ndc(screen), h = Half;
            return transform.position + transform.rotation * new Vector3(n.x * h.x * screen.z, n.y * h.y * screen.z, screen.z);
        }
    }
}
