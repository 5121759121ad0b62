// Stand-in for Unity's services and the device, not the real ones: Debug prints to standard output,
// PlayerPrefs are kept in a file, Application stands in for the device (OpenURL prints the address,
// the advertising id comes on a later frame), Analytics prints its events, and the Android Java
// bridge records its calls and prints the share intent that startActivity would start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static bool isDebugBuild => true;

        public static void Log(object message) => Write(message);

        public static void LogWarning(object message) => Write(message);

        public static void LogError(object message) => Write(message);

        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message);

        private static void Write(object message)
        {
            if (unityLogger.logEnabled)
                Console.WriteLine(message);
        }

        public class Logger
        {
            public bool logEnabled = true;
        }
    }

    /// <summary>Kept in the file that PLAYERPREFS_FILE names, else PlayerPrefs.txt in the working directory.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, int> _values;

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is { Length: > 0 } path ? path : "PlayerPrefs.txt";

        private static Dictionary<string, int> Values => _values ??= File.Exists(FilePath)
            ? File.ReadLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteAll() => Values.Clear();

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static bool runInBackground;
        public static int targetFrameRate = -1;

        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);

        /// <summary>The device answers on the next frame: tracking is on unless LIMIT_AD_TRACKING=1.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            var trackingEnabled = Environment.GetEnvironmentVariable("LIMIT_AD_TRACKING") != "1";
            EngineHost.NextFrame(() => callback(Guid.NewGuid().ToString(), trackingEnabled, string.Empty));
            return true;
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    /// <summary>Records the calls made on it; builder calls return the object itself, and startActivity prints the intent.</summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly List<KeyValuePair<string, object[]>> _calls = new List<KeyValuePair<string, object[]>>();
        private readonly string _className;

        public AndroidJavaObject(string className) => _className = className;

        public void Call(string methodName, params object[] args)
        {
            _calls.Add(new KeyValuePair<string, object[]>(methodName, args));
            if (methodName == "startActivity")
                Print((AndroidJavaObject)args[0]);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return (T)(object)this;
        }

        /// <summary>A string constant reads as its own name.</summary>
        public T GetStatic<T>(string fieldName) => (T)(typeof(T) == typeof(string) ? fieldName : (object)new AndroidJavaObject(fieldName));

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = new AndroidJavaObject(_className);
            result.Call(methodName, args);
            return (T)(object)result;
        }

        public void Dispose()
        {
        }

        private static void Print(AndroidJavaObject intent)
        {
            var chooserTitle = "";
            if (intent._calls[0].Key == "createChooser")
            {
                chooserTitle = (string)intent._calls[0].Value[1];
                intent = (AndroidJavaObject)intent._calls[0].Value[0];
            }

            string Argument(string method, string key = null) =>
                intent._calls.Where(c => c.Key == method && (key == null || Equals(c.Value[0], key))).Select(c => c.Value.Last()).FirstOrDefault() as string;
            Console.WriteLine("[share] action=" + Argument("setAction") + " type=" + Argument("setType")
                              + " subject=" + Argument("putExtra", "EXTRA_SUBJECT") + " text=" + Argument("putExtra", "EXTRA_TEXT")
                              + " chooser=" + chooserTitle);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
    }
}
