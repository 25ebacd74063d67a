// Stand-in for the engine's static services: Time (a fixed step per frame), Input (fed by Engine), Application,
// Screen, Cursor, QualitySettings, Debug, GUILayout (no-ops) and Random (seedable xorshift).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Time
    {
        // Realtime per frame; the game clock advances by this times timeScale.
        internal const float Step = 0.02f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Each frame here lasts exactly Step, and fixedTime just copies time; in Unity, deltaTime
        /// and realtimeSinceStartup follow the real clock, and fixedTime moves in fixedDeltaTime
        /// steps.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            deltaTime = Step * timeScale;
            realtimeSinceStartup += Step;
            time += deltaTime;
            fixedTime = time;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            fixedTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
    }

    // Keys and buttons pressed through Engine are down for one frame; held keys stay until released.
    public class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<int> _mouseDown = new HashSet<int>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return _down.Contains(key) || _held.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _mouseDown.Contains(button);
        }

        /// <summary>
        /// An axis name that was never set gives 0 here, unlike Unity, which throws
        /// ArgumentException for an axis not in the input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        internal static void Press(KeyCode key)
        {
            _down.Add(key);
        }

        internal static void Hold(KeyCode key, bool held)
        {
            if (held && _held.Add(key))
            {
                _down.Add(key);
            }
            else if (!held)
            {
                _held.Remove(key);
            }
        }

        internal static void PressMouse(int button)
        {
            _mouseDown.Add(button);
        }

        internal static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _mouseDown.Clear();
            _axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            _held.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>
        /// A fixed value here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version
        {
            get { return "1.0"; }
        }

        // GAME_DATA_DIR as it was at Engine.Reset (two instances may share one process, each in its
        // own load context), else ~/.local/share/hexwargame; made when missing, as the engine does.
        private static string _dataDir;

        public static string persistentDataPath
        {
            get
            {
                string dir = _dataDir ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "hexwargame");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // GAME_STREAMING_ASSETS, else the first StreamingAssets folder found walking up from the program's
        // folder, then from the current directory.
        public static string streamingAssetsPath
        {
            // Unity's value is fixed: the StreamingAssets folder under Application.dataPath, with
            // no environment variable or upward search.
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS");
                if (!string.IsNullOrEmpty(dir))
                {
                    return dir;
                }
                return FindUp(AppContext.BaseDirectory) ?? FindUp(Directory.GetCurrentDirectory())
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
            }
        }

        private static string FindUp(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string candidate = Path.Combine(d.FullName, "StreamingAssets");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the link here; Unity opens it in the system's default browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                // A failing log handler must not recurse into the log.
                Console.Error.WriteLine("log handler failed: " + e);
            }
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            _dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public sealed class Screen
    {
        private static readonly Resolution[] _resolutions =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// A fixed list of three sizes here; Unity lists the sizes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions
        {
            get { return (Resolution[])_resolutions.Clone(); }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }

        /// <summary>
        /// Takes effect at once here; in Unity, the change is applied only when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public sealed class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// An empty body here; Unity replaces the cursor image with the given texture.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public sealed class QualitySettings
    {
        private static readonly string[] _names = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int _level = 5;

        /// <summary>
        /// Fixed names here; Unity returns the quality levels set up in the project.
        /// </summary>
        public static string[] names
        {
            get { return (string[])_names.Clone(); }
        }

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index)
        {
            _level = Mathf.Clamp(index, 0, _names.Length - 1);
        }

        internal static void Reset()
        {
            _level = 5;
            vSyncCount = 1;
        }
    }

    // Log lines go to stderr, so that stdout stays the host's screen.
    public class Debug
    {
        public static void Log(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(text);
            Application.RaiseLog(text, "", LogType.Log);
        }

        /// <summary>
        /// Internal here, unlike Unity's public Debug.LogError.
        /// </summary>
        internal static void LogError(object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine("Error: " + text);
            Application.RaiseLog(text, "", LogType.Error);
        }
    }

    public sealed class GUILayoutOption
    {
    }

    // Immediate-mode GUI is never drawn here (OnGUI is not called).
    public class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }
    }

    public static class Random
    {
        private static uint _x;
        private static uint _y;
        private static uint _z;
        private static uint _w;

        /// <summary>
        /// Seeded with 0 here, so every run gives the same sequence; Unity seeds its generator from
        /// an arbitrary value at startup.
        /// </summary>
        static Random()
        {
            InitState(0);
        }

        public static void InitState(int seed)
        {
            // Spread the seed over the four words (a linear congruential step each).
            _x = (uint)seed;
            _y = _x * 1812433253u + 1u;
            _z = _y * 1812433253u + 1u;
            _w = _z * 1812433253u + 1u;
        }

        private static uint Next()
        {
            uint t = _x ^ (_x << 11);
            _x = _y;
            _y = _z;
            _z = _w;
            _w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
            return _w;
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; }
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            if (minInclusive > maxExclusive)
            {
                return maxExclusive + 1 + (int)(Next() % (uint)(minInclusive - maxExclusive));
            }
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
