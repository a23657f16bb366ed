// Stand-in for Unity's runtime services: Time, Debug, Application, Screen, SystemInfo,
// PlayerPrefs (a JSON file), Resources (Resources/ beside the exe), JsonUtility (Newtonsoft with
// Unity's field rules), ScriptableObject, assets as blank placeholders, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; } = 1f / 60;
        public static float unscaledDeltaTime { get; private set; } = 1f / 60;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => Player.RealTime;
        public static int frameCount { get; internal set; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        /// <summary>Every line printed, for the console and the tests.</summary>
        public static event Action<LogType, string> Logged;

        static void Write(LogType type, object message)
        {
            string text = (message?.ToString() ?? "Null").Replace("\r", "").Replace("\n", " | ");
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            lock (s_Lock) System.Console.WriteLine("[log] " + prefix + text);
            Logged?.Invoke(type, text);
        }
        public static void Log(object m) => Write(LogType.Log, m);
        /// <summary>
        /// The context object is dropped; Unity uses it to link the log entry to that object in the
        /// Console window.
        /// </summary>
        public static void Log(object m, Object context) => Write(LogType.Log, m);
        public static void LogWarning(object m) => Write(LogType.Warning, m);
        public static void LogWarning(object m, Object context) => Write(LogType.Warning, m);
        public static void LogError(object m) => Write(LogType.Error, m);
        public static void LogError(object m, Object context) => Write(LogType.Error, m);
        /// <summary>
        /// Only the first line of the stack trace is kept, joined to the message, while Unity logs
        /// the whole trace.
        /// </summary>
        public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, IPhonePlayer = 8, WebGLPlayer = 17 }

    public static class Application
    {
        static string s_Data;
        /// <summary>Set by the console's "network off|on".</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath
        {
            get
            {
                if (s_Data != null) return s_Data;
                var env = Environment.GetEnvironmentVariable("PROGRAM_DATA");
                // The PROGRAM_DATA variable, which Unity does not read, overrides the folder;
                // otherwise the folder under .config/unity3d is one fixed name rather than one
                // built from the company and product names.
                var dir = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Program");
                Directory.CreateDirectory(dir);
                return s_Data = dir;
            }
        }
        internal static string ExeDir => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        public static string dataPath => Path.Combine(ExeDir, "Program_Data");
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string identifier => "com.teltatec.program";
        public static void Quit() => Player.Quit();
        /// <summary>
        /// The exit code is ignored, while Unity's player exits with it.
        /// </summary>
        public static void Quit(int code) => Player.Quit();
    }

    /// <summary>UnityEngine.Device.Application: Application as the device (or the Device
    /// Simulator) reports it; nothing of it is called.</summary>
    namespace Device { public static class Application { } }

    public static class SleepTimeout { public const int NeverSleep = -1; }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        /// <summary>
        /// A fixed size that nothing here changes, while Unity reports the current screen or window
        /// size.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        static string s_Id;
        /// <summary>Stable on one machine: a hash of its machine id.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                using (var sha = SHA1.Create())
                    s_Id = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
                return s_Id;
            }
        }
    }

    public static class PlayerPrefs
    {
        static JObject s_Prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static JObject Prefs
        {
            get
            {
                if (s_Prefs != null) return s_Prefs;
                try { s_Prefs = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject(); }
                catch (JsonException) { s_Prefs = new JObject(); }
                return s_Prefs;
            }
        }
        /// <summary>
        /// Every change writes the whole file at once, while Unity keeps changes in memory until
        /// Save or quitting.
        /// </summary>
        static void Set(string key, JToken v) { lock (typeof(PlayerPrefs)) { Prefs[key] = v; Save(); } }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int def = 0) { lock (typeof(PlayerPrefs)) return Prefs[key]?.Type == JTokenType.Integer ? (int)Prefs[key] : def; }
        public static string GetString(string key, string def = "") { lock (typeof(PlayerPrefs)) return Prefs[key]?.Type == JTokenType.String ? (string)Prefs[key] : def; }
        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Prefs[key] != null; }
        public static void DeleteKey(string key) { lock (typeof(PlayerPrefs)) { Prefs.Remove(key); Save(); } }
        public static void DeleteAll() { lock (typeof(PlayerPrefs)) { Prefs.RemoveAll(); Save(); } }
        public static void Save() { lock (typeof(PlayerPrefs)) File.WriteAllText(FilePath, Prefs.ToString()); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// The instance is named after its type, while Unity leaves the name of a new
        /// ScriptableObject empty.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) { var o = (ScriptableObject)Activator.CreateInstance(t, true); o.name = t.Name; return o; }
    }

    public static class Resources
    {
        public static string Folder => Path.Combine(Application.ExeDir, "Resources");
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            // Only ScriptableObject types load, and only from Resources/<path>.json beside the
            // executable, not from built asset data as in Unity.
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var file = Path.Combine(Folder, path + ".json");
                if (!File.Exists(file)) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            // No image or sound asset ships with the program: such a path is missing, as in a
            // build without it (the ticket printers then print the card's name).
            return null;
        }
    }

    /// <summary>Sprites, audio clips, textures and fonts: blank placeholders.</summary>
    static class Assets
    {
        public static bool IsPlaceholder(Type t) =>
            typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t)
            || typeof(Font).IsAssignableFrom(t) || t.Name == "TMP_FontAsset";

        public static Object Placeholder(Type t, string name)
        {
            Object o = t == typeof(Texture) || t == typeof(Texture2D) ? new Texture2D(64, 64) :
                t == typeof(Sprite) ? Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f)) :
                (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }
    }

    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                SerializedFieldCache.SerializedFields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => { if (e.ErrorContext.Error is JsonSerializationException) e.ErrorContext.Handled = true; },
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool pretty) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None, s_Settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var token = Parse(json);
            return token.ToObject(type, JsonSerializer.Create(s_Settings));
        }
        public static void FromJsonOverwrite(string json, object target)
        {
            var token = Parse(json);
            JsonConvert.PopulateObject(token.ToString(), target, s_Settings);
        }
        static JObject Parse(string json)
        {
            JToken t;
            try { t = JToken.Parse(json); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (!(t is JObject o)) throw new ArgumentException("JSON must represent an object type.");
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    /// <summary>
    /// The arguments are dropped, unlike Unity, whose attributes keep them in fields such as
    /// header, tooltip, height, min and max.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string h) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string t) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        /// <summary>
        /// The load type is dropped, unlike Unity, which keeps it in loadType.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// The old name is dropped, unlike Unity, which keeps it in oldName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string old) { } }
}
