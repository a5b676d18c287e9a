// Stands in for the Unity engine (part 6: Time, Input, Application, PlayerPrefs, Debug, JsonUtility, Screen, Display,
// SystemInfo, QualitySettings, Resources, GUI). Devices report no input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)UnityPlayer.time;
        public static float deltaTime => UnityPlayer.deltaTime;
        public static float unscaledDeltaTime => UnityPlayer.unscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => UnityPlayer.timeScale;
            set { if (value < 0) throw new ArgumentException("Time.timeScale is out of range."); UnityPlayer.timeScale = value; }
        }
    }

    public enum KeyCode
    {
        Return = 13, Space = 32, A = 97, D = 100, H = 104, M = 109, Q = 113, S = 115, W = 119,
        Keypad4 = 260, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306,
    }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2 }
    public struct Touch { public TouchPhase phase { get; set; } public Vector2 position { get; set; } }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static float GetAxis(string axisName) => 0f;
        public static bool GetMouseButton(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>
        /// The folder holding the program, whereas a Unity player gives its data folder next to the
        /// executable.
        /// </summary>
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => UnityPlayer.StreamingAssetsPath;
        public static string persistentDataPath => UnityPlayer.PersistentDataPath;
        /// <summary>
        /// Settable here with a fixed default; in Unity it is read-only and comes from the player
        /// settings.
        /// </summary>
        public static string productName { get; set; } = "Simulator";
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Only logs the address, where Unity opens it in the default browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        /// <summary>
        /// Neither the process nor the loop ends here: it sets the flag Run checks and calls
        /// OnApplicationQuit on each registered behaviour at once, where a Unity player shuts down.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            UnityPlayer.QuitRequested = true;
            foreach (var b in UnityPlayer.behaviours.ToArray()) UnityPlayer.Call(b, "OnApplicationQuit");
        }
    }

    // Kept in memory and written to a file under Application.persistentDataPath on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(loadedFrom))
                        foreach (var p in Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(loadedFrom)).Properties())
                            prefs[p.Name] = p.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? p.Value.ToObject<int>() : (object)(string)p.Value;
                }
                return prefs;
            }
        }
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Save();
        }
        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Prefs));
        }
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        // The tests' reset: forgets every key in memory without reading the file again.
        internal static void Clear() { prefs = new Dictionary<string, object>(); loadedFrom = FilePath; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context object is ignored; Unity uses it to point at the object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // Unity's JsonUtility writes public and [SerializeField] fields; Json.NET does the work here.
    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
        };
        class FieldsResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true)).Cast<System.Reflection.MemberInfo>().ToList();
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings);
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
    }

    public struct Resolution { public int width { get; set; } public int height { get; set; } }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1200;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// The same as the window size here, while Unity reports the monitor's own resolution.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
        public void Activate() { }
    }

    public enum DeviceType { Desktop = 3 }
    public enum BatteryStatus { Unknown }

    public static class SystemInfo
    {
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// A fixed text, not a per-device identifier as Unity gives.
        /// </summary>
        public static string deviceUniqueIdentifier => "n/a";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string deviceModel => "n/a";
        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 0;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
    }

    public static class QualitySettings { public static int antiAliasing { get; set; } }

    // Loads from the Resources folder next to the program (the build copies src/Resources there).
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            // Only TextAsset can be loaded: any type a TextAsset cannot be assigned to gives null,
            // whereas Unity loads textures, prefabs and other assets too.
            if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => UnityPlayer.AllObjects(typeof(T), true).Cast<T>().ToArray();
    }

    // Immediate-mode GUI: nothing is drawn.
    public static class GUI
    {
        public static void Box(Rect position, string text) { }
        public static void Label(Rect position, string text) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}
