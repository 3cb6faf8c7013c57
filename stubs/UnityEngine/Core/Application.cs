// Stand-in for the game engine's Application, Screen and SystemInfo (not the engine): platform facts of this machine, settable.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Application, Screen and SystemInfo values are plain static properties with fixed defaults,
    /// and most of them are settable. Data paths come from environment variables or the user and
    /// temp folders, and reading them creates those folders. Quitting, pausing and focus changes go
    /// through Lifecycle.BroadcastAll to reach scripts.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ApplicationInstallMode { Unknown, Store, DeveloperBuild, Adhoc, Enterprise, Editor }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action lowMemory;

        static string persistent, streaming, data;
        static string Ensure(string dir) { try { Directory.CreateDirectory(dir); } catch (Exception) { } return dir; }

        // A folder on this machine: GAME_DATA_DIR, else ~/.local/share/game-data.
        public static string persistentDataPath
        {
            get => persistent ?? (persistent = Ensure(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string e && e.Length > 0 ? e
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data")));
            // Unity's persistentDataPath is read-only; this setter creates the folder and then
            // calls PlayerPrefs.Reload.
            set { persistent = Ensure(value); PlayerPrefs.Reload(); }
        }
        public static string temporaryCachePath => Ensure(Path.Combine(Path.GetTempPath(), "game-cache"));
        // The folder that ships with the program: GAME_CONTENT_DIR, else "Data" next to the program.
        public static string dataPath
        {
            get => data ?? (data = Environment.GetEnvironmentVariable("GAME_CONTENT_DIR") is string e && e.Length > 0 ? e : Path.Combine(AppContext.BaseDirectory, "Data"));
            set => data = value;
        }
        public static string streamingAssetsPath { get => streaming ?? Path.Combine(dataPath, "StreamingAssets"); set => streaming = value; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2019.4.0f1";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier { get; set; } = "com.company.game";
        public static string bundleIdentifier => identifier;
        public static string buildGUID => "00000000000000000000000000000000";
        public static string cloudProjectId => "";
        public static ApplicationInstallMode installMode => ApplicationInstallMode.Store;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; set; } = true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isConsolePlatform => false;
        public static bool genuine => true;
        public static bool genuineCheckAvailable => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string absoluteURL => "";
        public static bool isQuitting { get; internal set; }

        internal static void RaiseLog(string text, string stack, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(text, stack, type);
                logMessageReceivedThreaded?.Invoke(text, stack, type);
            }
            catch (Exception e) { Console.Error.WriteLine("[Exception in log handler] " + e); }
        }

        public static void Quit() => Quit(0);
        /// <summary>
        /// Unlike Unity, the process keeps running. This only sets isQuitting, sends
        /// OnApplicationQuit, raises quitting, saves PlayerPrefs and logs, and a second call does
        /// nothing.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (isQuitting) return;
            isQuitting = true;
            Lifecycle.BroadcastAll(Lifecycle.M.OnApplicationQuit, null);
            quitting?.Invoke();
            PlayerPrefs.Save();
            Debug.Log("Application.Quit(" + exitCode + ")");
        }
        // Sends OnApplicationPause / OnApplicationFocus to every active script (for the start and tests).
        public static void SetPaused(bool paused) => Lifecycle.BroadcastAll(Lifecycle.M.OnApplicationPause, paused);
        public static void SetFocus(bool focus)
        {
            isFocused = focus;
            focusChanged?.Invoke(focus);
            Lifecycle.BroadcastAll(Lifecycle.M.OnApplicationFocus, focus);
        }
        internal static void RaiseLowMemory() => lowMemory?.Invoke();
        /// <summary>
        /// Only logs the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        /// <summary>
        /// Always true here, unlike Unity, which checks whether the level is in the build.
        /// </summary>
        public static bool CanStreamedLevelBeLoaded(string levelName) => true;
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => true;
        public static bool RequestAdvertisingIdentifierAsync(Action<string, bool, string> callback) { callback?.Invoke("", false, "unsupported"); return false; }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        /// <summary>
        /// Holds only the current resolution, unlike Unity, which lists every supported mode.
        /// </summary>
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static bool showCursor { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        /// <summary>
        /// preferredRefreshRate is ignored here, unlike Unity, which applies it.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceUniqueIdentifier { get; set; } = "0000000000000000";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>
        /// Always Linux here whatever the machine runs, unlike Unity, which reports the actual
        /// family.
        /// </summary>
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystemFamily.Linux;
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 2000;
        public static string processorType => "CPU";
        public static string graphicsDeviceName => "Stand-in";
        public static string graphicsDeviceVendor => "Stand-in";
        public static string graphicsDeviceVersion => "Stand-in";
        public static int graphicsShaderLevel => 30;
        public static int maxTextureSize => 4096;
        public static bool supportsVibration { get; set; }
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsShadows => true;
        public static bool supportsInstancing => true;
        public static bool supportsImageEffects => true;
        public static bool supportsRenderTextures => true;
        public static bool supportsComputeShaders => false;
    }
}
