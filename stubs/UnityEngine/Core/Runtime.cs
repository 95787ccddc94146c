// Stand-in for Unity's runtime services: Time, Input and KeyCode, Screen, Application,
// SystemInfo, Debug (to standard error), LayerMask and PlayerPrefs (a file in the data folder).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float lastReal;
        static float frameTime;
        static float frameDelta;
        static bool inFixed;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;
        /// <summary>
        /// maximumDeltaTime is a fixed constant here, where Unity exposes it as a settable
        /// property; each frame's unscaled step is capped at it.
        /// </summary>
        const float maximumDeltaTime = 1f / 3f;

        public static int frameCount { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        // Inside FixedUpdate, time and deltaTime read the fixed clock, as in Unity.
        public static float time
        {
            get { return inFixed ? fixedTime : frameTime; }
        }

        public static float deltaTime
        {
            get { return inFixed ? fixedDeltaTime : frameDelta; }
        }

        internal static void BeginFrame()
        {
            float now = realtimeSinceStartup;
            unscaledDeltaTime = frameCount == 0 ? 0f : Math.Min(now - lastReal, maximumDeltaTime);
            lastReal = now;
            unscaledTime += unscaledDeltaTime;
            frameDelta = unscaledDeltaTime * timeScale;
            frameTime += frameDelta;
            frameCount++;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixed = true;
        }

        internal static void EndFixedStep()
        {
            inFixed = false;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    // Keys are pressed by the stand-in player: down in one frame, up in the next.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();
        static HashSet<KeyCode> pending = new HashSet<KeyCode>();

        public static Vector3 mousePosition;

        internal static void Press(KeyCode key)
        {
            lock (pending)
            {
                pending.Add(key);
            }
        }

        internal static void BeginFrame()
        {
            up = down;
            held.ExceptWith(up);
            lock (pending)
            {
                down = pending;
                pending = new HashSet<KeyCode>();
            }
            held.UnionWith(down);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(KeyFromName(name));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        // Unity key names: "space", "w", "escape", "left shift", "up", "1" ...
        internal static KeyCode KeyFromName(string name)
        {
            string n = name.Replace(" ", "");
            if (n.Length == 1 && char.IsDigit(n[0]))
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            if (n == "up" || n == "down" || n == "left" || n == "right")
            {
                n += "arrow";
            }
            if (n == "enter")
            {
                n = "return";
            }
            if (Enum.TryParse(n, true, out KeyCode k) && Enum.IsDefined(typeof(KeyCode), k) && !char.IsDigit(n[0]))
            {
                return k;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    /// <summary>
    /// Screen size and density are fixed here: width is 1280, height is 720 and dpi is 96. Unity
    /// reports the real display instead, and fullScreen here is only stored.
    /// </summary>
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static float dpi
        {
            get { return 96f; }
        }

        public static bool fullScreen { get; set; }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string dataPath;
        internal static volatile bool quitRequested;

        public static bool isPlaying = true;
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        /// <summary>
        /// This always returns LinuxPlayer, and isMobilePlatform is always false, where Unity
        /// reports the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        // The player's data folder (--data), also home of the PlayerPrefs file.
        public static string persistentDataPath
        {
            // Unity gives a per-platform, per-application folder here. This stub instead falls
            // back to a folder named .player under the current working directory when SetDataPath
            // has not been called, and it creates that folder.
            get
            {
                if (dataPath == null)
                {
                    SetDataPath(".player");
                }
                return dataPath;
            }
        }

        internal static void SetDataPath(string dir)
        {
            dataPath = Path.GetFullPath(dir);
            Directory.CreateDirectory(dataPath);
        }

        /// <summary>
        /// Only Russian, Ukrainian and Belarusian are told apart here, and every other UI culture
        /// gives English, where Unity recognises many more languages.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru":
                        return SystemLanguage.Russian;
                    case "uk":
                        return SystemLanguage.Ukrainian;
                    case "be":
                        return SystemLanguage.Belarusian;
                    default:
                        return SystemLanguage.English;
                }
            }
        }

        /// <summary>
        /// This only writes the address to the log, where Unity opens it in the default browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        /// <summary>
        /// This only raises quitRequested for the host loop to see, where Unity shuts the player
        /// down (and ignores the call in the Editor).
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class SystemInfo
    {
        // Stable per data folder, so two players with two folders are two devices.
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Application.persistentDataPath));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public static class Debug
    {
        static void Write(string kind, object message)
        {
            Console.Error.WriteLine("[" + kind + "] " + (message == null ? "Null" : message.ToString()));
        }

        public static void Log(object message)
        {
            Write("Log", message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write("Log", string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write("Warning", message);
        }

        public static void LogError(object message)
        {
            Write("Error", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception", exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
        }

    }

    public struct LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, where Unity reads them from the project's tag
        /// and layer settings. Layers past index 8 have no name here.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "TutorialOverlay" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { value = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(names, layerName);
            return string.IsNullOrEmpty(layerName) ? -1 : i;
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length ? names[layer] : "";
        }
    }

    // Saved as JSON {key: [type, value]} to PlayerPrefs.json in the data folder on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    string file = FilePath();
                    prefs = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file))
                        : new Dictionary<string, string[]>();
                }
                return prefs;
            }
        }

        static string FilePath()
        {
            return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        }

        static void Set(string key, string type, string value)
        {
            Prefs[key] = new[] { type, value };
            Save();
        }

        static string Get(string key, string type)
        {
            return Prefs.TryGetValue(key, out string[] v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? "");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Prefs.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath(), JsonSerializer.Serialize(Prefs));
        }
    }
}
