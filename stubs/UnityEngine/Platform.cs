// Stands in for Unity's Time, Debug, Application, PlayerPrefs, Input, SystemInfo, Caching, SleepTimeout and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Time
    {
        internal static double scaledClock, unscaledClock;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get { return (float)scaledClock; } }
        public static float realtimeSinceStartup { get { return (float)unscaledClock; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Reset() { scaledClock = unscaledClock = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1f; frameCount = 0; }
        internal static void Advance()
        {
            frameCount++;
            // Each frame advances by the host's fixed step rather than by the measured real time
            // Unity uses, so deltaTime and unscaledDeltaTime stay the same from frame to frame.
            unscaledDeltaTime = EngineHost.Step;
            deltaTime = EngineHost.Step * timeScale;
            unscaledClock += unscaledDeltaTime;
            scaledClock += deltaTime;
        }
    }

    public class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e)
        {
            Console.Error.WriteLine("Exception: " + e);
            EngineHost.Errors.Add(e.GetType().Name + ": " + e.Message);
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public class Application
    {
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        /// <summary>
        /// Returns the same folder as persistentDataPath, whereas Unity's dataPath is the game's
        /// own data folder.
        /// </summary>
        public static string dataPath { get { return EngineHost.DataPath; } }
        public static string temporaryCachePath { get { string p = Path.Combine(EngineHost.DataPath, "cache"); Directory.CreateDirectory(p); return p; } }
        public static NetworkReachability internetReachability { get { return EngineHost.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string version { get { return EngineHost.Version; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }
        /// <summary>
        /// Only prints the URL to the host's output instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.Out.WriteLine("OpenURL " + url); }
        public static void Quit() { EngineHost.Quit(); }
    }

    // Kept in prefs.json in the player's data folder, written at every change.
    public class PlayerPrefs
    {
        sealed class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, float> floats = new(); public Dictionary<string, string> strings = new(); }
        static Store store;
        static string FilePath { get { return Path.Combine(EngineHost.DataPath, "prefs.json"); } }
        static Store S
        {
            get
            {
                if (store == null) store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }
        internal static void Reset() { store = null; }

        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); S.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return S.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return S.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return S.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { Remove(key); Save(); }
        public static void DeleteAll() { store = new Store(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
        }
        static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    // Fed by the player: a pointer (mouse button 0 and one touch) and keys pressed for one frame.
    public class Input
    {
        internal static Vector3 pointer;
        internal static bool held, down, up;
        internal static Vector3 lastPointer;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return pointer; } }
        /// <summary>
        /// Only button 0 is ever reported; the other buttons always read false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static int touchCount { get { return held || up ? 1 : 0; } }
        /// <summary>
        /// The index is ignored and fingerId is always 0, so any index gives the single pointer
        /// touch, where Unity rejects an index outside touchCount.
        /// </summary>
        public static Touch GetTouch(int index)
        {
            return new Touch
            {
                position = new Vector2(pointer.x, pointer.y),
                deltaPosition = new Vector2(pointer.x - lastPointer.x, pointer.y - lastPointer.y),
                phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : pointer == lastPointer ? TouchPhase.Stationary : TouchPhase.Moved,
            };
        }

        internal static void EndFrame() { down = up = false; keysDown.Clear(); lastPointer = pointer; }
        internal static void Reset() { EndFrame(); held = false; pointer = lastPointer = Vector3.zero; }
    }

    public class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Device"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28 (stand-in)"; } }
    }

    public class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public class Caching { public static bool ready { get { return true; } } }

    [AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
