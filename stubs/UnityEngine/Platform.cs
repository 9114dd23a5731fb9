// Plain stand-in for the Unity engine (UnityEngine): application, screen, input, log, PlayerPrefs, layers, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always LinuxPlayer in this stub, whatever machine runs it; Unity reports the platform
        /// the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Fixed at false in this stub, so editor-only branches never run; Unity gives true when
        /// running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// A fixed name in this stub; Unity gives the name of the level that is actually loaded.
        /// </summary>
        public static string loadedLevelName { get { return "Main"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        public static string temporaryCachePath
        {
            get { string p = Path.Combine(Engine.PersistentDataPath, "Cache"); Directory.CreateDirectory(p); return p; }
        }

        /// <summary>
        /// Only logs the address in this stub; Unity hands the URL to the system to open it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

        public static bool quitRequested { get; private set; }

        /// <summary>
        /// Only sets quitRequested in this stub; in a Unity player Quit shuts the application down.
        /// </summary>
        public static void Quit() { quitRequested = true; }

        internal static void Report(string message, string stack, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb != null) cb(message, stack, type);
        }
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the screen stand-in keeps standard output for itself.</summary>
        public static TextWriter Output = Console.Error;

        static void Write(LogType type, object message, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            Output.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, stack ?? "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message, null); }
        /// <summary>
        /// The context is ignored in this stub; Unity uses it to select that object when the
        /// message is clicked in the editor console.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); Output.WriteLine(e.StackTrace); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; } = 160f;
    }

    public enum KeyCode { None = 0, Escape = 27, Return = 13, Space = 32 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
    }

    /// <summary>The device's input: nothing is pressed unless the host sets it for the next frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly HashSet<int> mouseButtons = new HashSet<int>();
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseButtons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }

        internal static void Clear()
        {
            keysUp.Clear(); touches.Clear(); mouseButtons.Clear(); mouseButtonsDown.Clear();
        }
    }

    /// <summary>Persists as a JSON file in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        static void Set(string key, object v)
        {
            Values[key] = JsonSerializer.SerializeToElement(v);
            // Every Set rewrites the whole file at once in this stub; Unity keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

        /// <summary>Reads the file again on the next access (the host changed the folder).</summary>
        internal static void Reload() { values = null; }
    }

    public struct LayerMask
    {
        // Unity keeps these in the project's TagManager, which is not in the repository: a fixed table of the names the code uses.
        static readonly string[] names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Body", "Weapon", "SBody", "SWeapon", "SDefault", "Body1", "Weapon1", "UILayer",
            "BeforeUILayer", "HudText", "Dialog3D", "NoShow", "SysNotice", "UI3DFX", "MainScene", "Ground" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
