// Stand-in for the Unity engine: time, application, PlayerPrefs, resources, scenes, input and 2D
// physics. Not Unity; written for this project from the members its scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Time
    {
        static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Fixed at Unity's default and read-only, unlike Unity, where scripts may set it.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            unscaledTime += frame;
            deltaTime = frame * s_timeScale;
            time += deltaTime;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public class Application
    {
        static string Folder(string variable, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), fallback);
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>GAME_PERSISTENT_DATA_PATH, or run/persistent under the working folder.</summary>
        public static string persistentDataPath { get { return Folder("GAME_PERSISTENT_DATA_PATH", "run/persistent"); } }

        /// <summary>GAME_STREAMING_ASSETS_PATH, or run/StreamingAssets under the working folder.</summary>
        public static string streamingAssetsPath { get { return Folder("GAME_STREAMING_ASSETS_PATH", "run/StreamingAssets"); } }

        public static string dataPath { get { return Folder("GAME_DATA_PATH", "run/Data"); } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Always a Linux player and never the editor, whatever machine the stub runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void OpenURL(string url) { StandIn.Log("url opened: " + url); }
    }

    public class PlayerPrefs
    {
        static Dictionary<string, string> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) s_values[line.Substring(0, tab)] = Unescape(line.Substring(tab + 1));
                        }
                }
                return s_values;
            }
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"); }
        static string Unescape(string s) { return s.Replace("\\t", "\t").Replace("\\n", "\n").Replace("\\\\", "\\"); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            string v;
            int i;
            // Every value is kept as text, so a key set with SetString reads through GetInt
            // whenever it parses as an integer, unlike Unity, which keeps the type and gives the
            // default.
            return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            string v;
            return Values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "\t" + Escape(p.Value)));
        }

        /// <summary>Stand-in only: every key and value, for the host's prefs command.</summary>
        public static IEnumerable<KeyValuePair<string, string>> All() { return Values.OrderBy(p => p.Key, StringComparer.Ordinal); }
    }

    public class Debug
    {
        public static void Log(object message) { StandIn.Log("log: " + message); }
        public static void LogError(object message) { StandIn.Log("error: " + message); }
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>Audio clips, sprites, textures and text come blank, named after the path; a
        /// GameObject or component comes as a blank prefab named after the path's last part.</summary>
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached)) return cached;
            Object made;
            if (type == typeof(AudioClip)) made = new AudioClip { name = path };
            else if (type == typeof(Sprite)) made = Sprite.Blank(path);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) made = Texture2D.Blank(path);
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) made = Prefab(path, type);
            else return null;
            s_cache[key] = made;
            return made;
        }

        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

        static Object Prefab(string path, Type type)
        {
            GameObject prefab;
            if (!s_prefabs.TryGetValue(path, out prefab))
            {
                string name = path.Split('/').Last();
                prefab = StandIn.NewPlaceholder(name, null, true);
                Type held = StandIn.PrefabComponent(name);
                if (held != null) prefab.AddComponent(held);
                s_prefabs[path] = prefab;
            }
            return type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public sealed class Screen
    {
        /// <summary>
        /// A fixed 1024 by 768 screen, which also sets the camera's world-to-screen scale.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public class Input
    {
        static bool s_pressed, s_wasPressed;
        static Vector3 s_mouse;
        static readonly List<Touch> s_touches = new List<Touch>();
        static Touch? s_nextTouch;

        public static Vector3 mousePosition { get { return s_mouse; } }
        /// <summary>
        /// Only button 0 exists in this stub; any other button always reads as up.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_pressed; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_pressed && !s_wasPressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_pressed && s_wasPressed; }
        public static int touchCount { get { return s_touches.Count; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static bool multiTouchEnabled { get; set; }

        /// <summary>Stand-in only: the host moves the pointer and presses or releases it.</summary>
        public static void SetPointer(Vector2 screen, bool pressed)
        {
            s_mouse = new Vector3(screen.x, screen.y, 0);
            s_nextPressed = pressed;
        }

        static bool s_nextPressed;

        /// <summary>Stand-in only: the host's finger for the next frame (null lifts it).</summary>
        public static void SetTouch(Vector2 screen, TouchPhase phase)
        {
            s_nextTouch = new Touch { position = screen, phase = phase };
        }

        internal static void BeginFrame()
        {
            s_wasPressed = s_pressed;
            s_pressed = s_nextPressed;
            s_touches.Clear();
            if (s_nextTouch.HasValue)
            {
                s_touches.Add(s_nextTouch.Value);
                if (s_nextTouch.Value.phase == TouchPhase.Ended || s_nextTouch.Value.phase == TouchPhase.Canceled) s_nextTouch = null;
                else { Touch t = s_nextTouch.Value; t.phase = TouchPhase.Stationary; s_nextTouch = t; }
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
                return new Bounds(c, new Vector3(Math.Abs(Size.x * s.x), Math.Abs(Size.y * s.y), 0));
            }
        }

        public bool OverlapPoint(Vector2 point) { return bounds.Contains(point); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    /// <summary>Plain 2D geometry over the enabled colliders of active objects.</summary>
    public class Physics2D
    {
        static IEnumerable<Collider2D> Live()
        {
            return StandIn.AllObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_components.OfType<Collider2D>())
                .Where(c => Object.Alive(c) && c.enabled);
        }

        public static Collider2D OverlapPoint(Vector2 point) { return Live().FirstOrDefault(c => c.OverlapPoint(point)); }

        public static Collider2D[] OverlapPointAll(Vector2 point) { return Live().Where(c => c.OverlapPoint(point)).ToArray(); }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            var hits = new List<KeyValuePair<float, RaycastHit2D>>();
            foreach (Collider2D c in Live())
            {
                float t;
                if (Hit(c.bounds, origin, direction, float.PositiveInfinity, out t))
                    hits.Add(new KeyValuePair<float, RaycastHit2D>(t, new RaycastHit2D { collider = c }));
            }
            return hits.OrderBy(h => h.Key).Select(h => h.Value).ToArray();
        }

        static bool Hit(Bounds b, Vector2 o, Vector2 d, float distance, out float t)
        {
            t = 0;
            if (b.Contains(o)) return true;
            float len = d.magnitude;
            if (len == 0) return false;
            Vector2 n = d / len;
            float tmin = 0, tmax = distance;
            float[] org = { o.x, o.y }, dir = { n.x, n.y }, lo = { b.min.x, b.min.y }, hi = { b.max.x, b.max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9) { if (org[i] < lo[i] || org[i] > hi[i]) return false; continue; }
                float t1 = (lo[i] - org[i]) / dir[i], t2 = (hi[i] - org[i]) / dir[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            t = tmin;
            return tmin <= tmax;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        /// <summary>Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes,
        /// then the scene is built from the host's table.</summary>
        public static void LoadScene(string sceneName) { StandIn.RequestScene(sceneName); }

        public static Scene GetActiveScene() { return new Scene { name = StandIn.ActiveScene }; }
    }
}
