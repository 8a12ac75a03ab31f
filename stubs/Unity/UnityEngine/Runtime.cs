// Stand-in for the engine's runtime statics: Debug, Time, Random, Application, PlayerPrefs, SystemInfo, Screen, Cursor.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// This is fixed at true; Unity returns false in non-development player builds.
        /// </summary>
        public static bool isDebugBuild => true;

        /// <summary>Raised for every message the game logs (the console player prints them).</summary>
        public static event Action<LogType, string> Logged;

        private static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Logged?.Invoke(type, text);
            Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}");
        }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context argument is ignored here, while Unity uses it to link the console entry to
        /// that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        public static void Assert(bool condition)
        {
            if (!condition)
            {
                Write(LogType.Assert, "Assertion failed");
            }
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
            {
                Write(LogType.Assert, message);
            }
        }

        /// <summary>
        /// Both draw calls have empty bodies and draw nothing, while Unity draws the line in the
        /// Scene view (and in the Game view when gizmos are on).
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f)
        {
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Time
    {
        private static float _timeScale = 1f;

        public static float time { get; private set; }
        public static double timeAsDouble => time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity smooths deltaTime over recent frames, while this stub returns the raw deltaTime.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unity's fixedTime moves in fixedDeltaTime steps, while this stub returns time.
        /// </summary>
        public static float fixedTime => time;
        /// <summary>
        /// Unity resets this value when a scene loads; this stub keeps it equal to time.
        /// </summary>
        public static float timeSinceLevelLoad => time;
        /// <summary>
        /// Unity reads the real clock here; this stub only counts the steps passed to Advance.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static double realtimeSinceStartupAsDouble => unscaledTime;
        public static int frameCount { get; private set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// Advance never reads this value, so a capture rate set here does not fix the step.
        /// </summary>
        public static float captureDeltaTime { get; set; }

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Unity caps deltaTime at maximumDeltaTime; Advance applies no cap, so a step of 1 at
            // timeScale 1 gives a deltaTime of 1.
            deltaTime = step * _timeScale;
            time += deltaTime;
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// The generator is System.Random rather than Unity's own generator, so a given seed yields
        /// a different sequence from Unity.
        /// </summary>
        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float value => (float)_random.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>
        /// This stub never raises focusChanged and always reports focus.
        /// </summary>
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version => "1.0.0";
        public static string productName => "Moonfrost";
        public static string companyName => "Moonfrost";
        public static string identifier => "com.moonfrost.game";
        /// <summary>
        /// This value is fixed at LinuxPlayer whatever the host OS, while Unity reports the
        /// platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Unity's dataPath points to the game's data folder; here it is the process's current
        /// directory, so streamingAssetsPath moves with it.
        /// </summary>
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");

        /// <summary>Where saves and prefs go: MOONFROST_DATA, else ~/.moonfrost (a setting, so tests use their own folder).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("MOONFROST_DATA");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".moonfrost");
                    }
                    Directory.CreateDirectory(path);
                    _persistentDataPath = path;
                }
                return _persistentDataPath;
            }
            // Unity's persistentDataPath is read-only. Here it can be set, which creates the
            // folder and drops cached prefs, so PlayerPrefs reads playerprefs.json from the new
            // folder on next use.
            set
            {
                Directory.CreateDirectory(value);
                _persistentDataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// Unity's Application has no such member; here it turns true once no wantsToQuit handler
        /// has returned false.
        /// </summary>
        public static bool IsQuitting { get; private set; }

        public static event Action<bool> focusChanged;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;

        public static void Quit()
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> ask in wantsToQuit.GetInvocationList())
                {
                    // As the engine does, a handler that throws is logged and does not stop the quit.
                    try
                    {
                        if (!ask())
                        {
                            return;
                        }
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
            IsQuitting = true;
            quitting?.Invoke();
            PlayerLoopRunner.DestroyAll();
        }

        /// <summary>
        /// The exit code is dropped here, while Unity passes it to the process exit.
        /// </summary>
        public static void Quit(int exitCode) => Quit();

        /// <summary>
        /// No browser opens here; the URL is only logged through Debug.Log.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        internal static void Reload() => _values = null;

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Each Set, DeleteKey and DeleteAll rewrites the whole JSON file at once, while Unity
            // keeps changes in memory until Save or quit.
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) ? v?.ToString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is the host machine name, not the hashed hardware id Unity returns.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        /// <summary>
        /// This flag is stored apart from fullScreenMode, while in Unity setting one changes the
        /// other.
        /// </summary>
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };

        /// <summary>
        /// Only the stored width, height and mode change here; no window is resized, while Unity
        /// applies the change to the window.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = mode;
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// The body is empty, so the cursor image never changes, unlike in Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}

namespace UnityEngine.Device
{
    public static class Application
    {
        public static void Quit() => UnityEngine.Application.Quit();
    }
}
