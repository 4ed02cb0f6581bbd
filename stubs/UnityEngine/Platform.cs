// Stands in for the Unity engine (plain, no rendering): Debug, Application, PlayerPrefs, SystemInfo,
// Screen, Input, Physics, Camera, JsonUtility, Resources and the Android Java bridge, as plain values,
// files and console output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    /// <summary>
    /// Lists only three of Unity's platforms, with Unity's numbers.
    /// </summary>
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    /// <summary>Unity's names and numbers (Config maps the names to ISO codes).</summary>
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public static class Application
    {
        /// <summary>
        /// Fixed values: the platform always reads Android, the language English and the version
        /// "1.00", where Unity reports the running device and the player settings.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string version { get { return "1.00"; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only prints the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>Ends the host's frame loop (StandInEngine.QuitRequested).</summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            StandInEngine.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>GAME_DEVICE_ID, or "device-1".</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") is string id && id != "" ? id : "device-1"; }
        }

        /// <summary>
        /// A fixed model name rather than the device's.
        /// </summary>
        public static string deviceModel { get { return "StandIn Device"; } }
    }

    /// <summary>
    /// Kept in GAME_DATA_DIR (default ./data) as playerprefs-&lt;device id&gt;.json, read on first use and
    /// written on every set, so the next launch of the same device is a returning player.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = "data";
                string device = SystemInfo.deviceUniqueIdentifier;
                foreach (char c in Path.GetInvalidFileNameChars()) device = device.Replace(c, '_');
                return Path.Combine(dir, "playerprefs-" + device + ".json");
            }
        }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, JsonElement>();
                try
                {
                    if (File.Exists(FilePath))
                        values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values;
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
                return values;
            }
        }

        static void Set(string key, JsonElement value)
        {
            Values[key] = value;
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(path + ".tmp", path, true);
        }

        internal static void ClearCache() { values = null; }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : 0;
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
        }

        public static void SetInt(string key, int value) { Set(key, JsonSerializer.SerializeToElement(value)); }
        public static void SetString(string key, string value) { Set(key, JsonSerializer.SerializeToElement(value ?? "")); }
    }

    public struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    /// <summary>A landscape 1280 x 720 screen.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        /// <summary>
        /// Takes effect at once and ignores fullscreen; Unity applies the change after the current
        /// frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode { Escape = 27, Q = 113, W = 119 }

    public enum TouchPhase { Began = 0, Moved = 1, Ended = 3 }

    public struct Touch
    {
        public TouchPhase phase { get; internal set; }
        public Vector2 position { get; internal set; }
    }

    /// <summary>
    /// The mouse and keys as the host set them for this frame. The pointer is also the one finger of a touch
    /// screen: a touch that begins on the press frame, moves while held and ends on the release frame.
    /// </summary>
    public static class Input
    {
        static Vector3 nextPosition;
        static bool nextDown, nextHeld, nextUp;
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static bool down, up;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return down || up || MouseHeld ? 1 : 0; } }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
        public static Touch GetTouch(int index)
        {
            // A held pointer always reports Moved, even when it stands still, where Unity reports
            // Stationary; the touch has only a phase and a position, with no finger id or delta.
            return new Touch { phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Moved, position = mousePosition };
        }
        /// <summary>
        /// Only the left button (0) is tracked; other buttons always give false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

        internal static bool MouseHeld { get; private set; }

        internal static void SetPointer(Vector3 position, bool isDown, bool held, bool isUp)
        {
            nextPosition = position;
            nextDown = isDown;
            nextHeld = held;
            nextUp = isUp;
        }

        internal static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            mousePosition = nextPosition;
            down = nextDown;
            up = nextUp;
            MouseHeld = nextHeld;
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
            nextDown = nextUp = false;
            if (down) EventSystems.EventSystem.SelectUnderPointer(mousePosition);
            if (up) EventSystems.EventSystem.ClickUnderPointer(mousePosition);
        }

        internal static void EndFrame()
        {
            down = up = false;
            keys.Clear();
        }

        internal static void Reset()
        {
            SetPointer(Vector3.zero, false, false, false);
            nextKeys.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
            MouseHeld = false;
        }
    }

    public class Collider : Component { }

    /// <summary>Hit by Physics.RaycastAll where its object's position ± size/2 (times the world scale) holds the point.</summary>
    public class BoxCollider : Collider
    {
        /// <summary>Set by the host; 1 x 1 x 1 by default.</summary>
        public Vector3 size { get; set; } = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray.origin, ray.direction, maxDistance); }

        /// <summary>A plain 2D test: every active box collider containing the origin's x and y.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            // Direction and maxDistance are ignored and only BoxColliders, with no center or layer
            // mask, can be hit, unlike Unity's 3D raycast against every collider.
            var hits = new List<RaycastHit>();
            foreach (Object o in StandInEngine.FindLive(typeof(BoxCollider)))
            {
                var box = (BoxCollider)o;
                Vector3 p = box.transform.position, s = Vector3.Scale(box.size, box.transform.lossyScale);
                if (Math.Abs(origin.x - p.x) <= Math.Abs(s.x) / 2f && Math.Abs(origin.y - p.y) <= Math.Abs(s.y) / 2f)
                    hits.Add(new RaycastHit { collider = box, point = new Vector3(origin.x, origin.y, p.z) });
            }
            return hits.ToArray();
        }
    }

    /// <summary>Screen and world coincide in x and y: screen (x, y) is world (x, y).</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Stays 16:9 unless set, without following Screen.SetResolution as Unity's computed aspect
        /// would.
        /// </summary>
        public float aspect { get; set; } = 16f / 9f;

        /// <summary>The first active, enabled camera tagged MainCamera, else the first active, enabled one.</summary>
        public static Camera main
        {
            // Unity returns null when no enabled camera is tagged MainCamera; here an untagged one
            // is returned instead.
            get
            {
                Camera any = null;
                foreach (Object o in StandInEngine.FindLive(typeof(Camera)))
                {
                    var cam = (Camera)o;
                    if (!cam.enabled) continue;
                    if (cam.gameObject.CompareTag("MainCamera")) return cam;
                    if (any == null) any = cam;
                }
                return any;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0f, 0f, 1f));
        }

        /// <summary>z of the point is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return new Vector3(position.x, position.y, transform.position.z + position.z);
        }
    }

    public static class JsonUtility
    {
        /// <summary>The public (and [SerializeField]) fields as JSON, as Unity writes them.</summary>
        public static string ToJson(object obj) { return obj == null ? "" : FieldsOf(obj, 0).ToJsonString(); }

        static JsonNode ToNode(object value, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case Object o: return new JsonObject { ["instanceID"] = o.instanceId };
            }
            if (value.GetType().IsPrimitive || value is decimal) return JsonValue.Create(Convert.ToDecimal(value));
            if (value is IEnumerable list)
            {
                var array = new JsonArray();
                foreach (object item in list) array.Add(ToNode(item, depth + 1));
                return array;
            }
            // Any class or struct is written field by field, while Unity writes nested custom
            // classes only when they are marked [Serializable].
            return FieldsOf(value, depth);
        }

        static JsonObject FieldsOf(object value, int depth)
        {
            var result = new JsonObject();
            if (depth > 10) return result;
            foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    result[f.Name] = ToNode(f.GetValue(value), depth + 1);
            return result;
        }
    }

    /// <summary>
    /// TextAssets from src/Resources (GAME_RESOURCES_DIR, else found upwards from the program and the current
    /// directory), prefabs the host registered, and blank placeholders for art and sound.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv" };
        static string folder;

        internal static void ClearCache() { cache.Clear(); }

        public static Object Load(string path)
        {
            if (StandInEngine.prefabs.TryGetValue(path, out GameObject prefab) && Object.Alive(prefab)) return prefab;
            return LoadText(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                if (!StandInEngine.prefabs.TryGetValue(path, out GameObject prefab) || !Object.Alive(prefab))
                    return type == typeof(Object) ? LoadText(path) as T : null;
                return type == typeof(GameObject) || type == typeof(Object) ? prefab as T : prefab.GetComponent<T>();
            }
            if (type == typeof(TextAsset)) return LoadText(path) as T;
            string key = type.FullName + ":" + path;
            if (!cache.TryGetValue(key, out Object asset))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
                if (asset is Sprite sprite) sprite.SetBlank();
                cache[key] = asset;
            }
            return (T)asset;
        }

        static TextAsset LoadText(string path)
        {
            string key = "text:" + path;
            if (cache.TryGetValue(key, out Object cached)) return (TextAsset)cached;
            string dir = Folder();
            if (dir == null) return null;
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(dir, path.Replace('/', Path.DirectorySeparatorChar) + ext);
                if (!File.Exists(file)) continue;
                var asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                cache[key] = asset;
                return asset;
            }
            return null;
        }

        static string Folder()
        {
            if (folder != null) return folder;
            string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
            if (!string.IsNullOrEmpty(env)) return folder = env;
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string candidate = Path.Combine(d.FullName, "src", "Resources");
                    if (Directory.Exists(candidate)) return folder = candidate;
                }
            }
            return null;
        }
    }

    /// <summary>Records and prints the calls meant for the device's Java SDKs.</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string javaName;

        internal AndroidJavaObject(string javaName) { this.javaName = javaName; }

        public void Call(string methodName, params object[] args) { Record("Call", methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record("CallStatic", methodName, args);
            return Result<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Record("GetStatic", fieldName, new object[0]);
            return Result<T>(fieldName);
        }

        T Result<T>(string member)
        {
            // No Java is reached: an AndroidJavaObject result is a new recorder named after the
            // member, and every other result is default(T), such as 0, false or null.
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(javaName + "." + member);
            return default(T);
        }

        void Record(string kind, string member, object[] args)
        {
            var parts = new List<string>();
            foreach (object a in args ?? new object[0]) parts.Add(a == null ? "null" : a.ToString());
            Console.WriteLine("AndroidJava: " + javaName + " " + kind + " " + member + "(" + string.Join(", ", parts) + ")");
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
