// Stands in for the Unity engine: Application, Debug, LogType, RuntimePlatform, SystemLanguage, PlayerPrefs (a file store).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        PS4 = 25,
        XboxOne = 27,
        Switch = 32,
        GameCoreXboxSeries = 36,
        PS5 = 38
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 43
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath => EngineHost.DataPath;
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        /// <summary>
        /// These are always WindowsPlayer and true, whatever the host runs on. Unity reports the
        /// real running platform and play state.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isPlaying => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        /// <summary>Ends the host's loop (the host sees EngineHost.QuitRequested).</summary>
        public static void Quit() { EngineHost.QuitRequested = true; }

        /// <summary>No browser here: the request is only logged.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            foreach (LogCallback handler in logMessageReceived.GetInvocationList())
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
        }
    }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : "Error: ") + text);
            Application.RaiseLog(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        // drawing in the scene view: nothing to draw on
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
    }

    /// <summary>Key-value prefs kept in a JSON file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null || s_LoadedFrom != FilePath)
                {
                    s_LoadedFrom = FilePath;
                    s_Values = File.Exists(s_LoadedFrom)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(s_LoadedFrom)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return s_Values;
            }
        }

        /// <summary>
        /// Each set rewrites the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = (long)value; Save(); }
        public static void SetString(string key, string value) { Values[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;

        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }
}
