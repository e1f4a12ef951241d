// Stand-in for Unity's engine: Time, Screen, Input, Application, Debug and Resources, simulated.
// The host (EngineHost, the start, the tests) drives and reads them through the members marked "host".
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime;
        internal static float _fixedPending;

        public static float time { get { return (float)_time; } }
        public static float unscaledTime { get { return (float)_unscaledTime; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = EngineHost.FrameSeconds;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            _unscaledTime += unscaled;
            deltaTime = unscaled * timeScale;
            _time += deltaTime;
        }

        internal static void Reset()
        {
            _time = _unscaledTime = 0;
            _fixedPending = 0f;
            deltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = EngineHost.FrameSeconds;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, whereas Unity reports the current screen or window
        /// size in pixels.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Home = 278,
    }

    public static class Input
    {
        static readonly bool[] _hostButtons = new bool[3], _buttons = new bool[3], _down = new bool[3], _up = new bool[3];
        static readonly HashSet<KeyCode> _hostKeys = new HashSet<KeyCode>(), _keys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Screen position in pixels (host: settable; takes effect at once).</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) { return Valid(button) && _buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return Valid(button) && _down[button]; }
        public static bool GetMouseButtonUp(int button) { return Valid(button) && _up[button]; }
        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        /// <summary>
        /// This uses the same test as GetKey, so both are true for one frame after PressKey; in
        /// Unity GetKeyDown is true only in the frame the key goes down, while GetKey stays true as
        /// long as it is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        /// <summary>Host: the button is held (true) or released (false) from the next frame on.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (Valid(button)) _hostButtons[button] = down;
        }

        /// <summary>Host: GetKeyDown and GetKey report the key during the next frame only.</summary>
        public static void PressKey(KeyCode key) { _hostKeys.Add(key); }

        static bool Valid(int button) { return button >= 0 && button < 3; }

        internal static void NextFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                _down[i] = _hostButtons[i] && !_buttons[i];
                _up[i] = !_hostButtons[i] && _buttons[i];
                _buttons[i] = _hostButtons[i];
            }
            _keys.Clear();
            _keys.UnionWith(_hostKeys);
            _hostKeys.Clear();
        }

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) _hostButtons[i] = _buttons[i] = _down[i] = _up[i] = false;
            _hostKeys.Clear();
            _keys.Clear();
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer,
    }

    public enum SystemLanguage
    {
        English,
        Russian,
    }

    public static class Application
    {
        static string _persistentDataPath;

        /// <summary>Host: when true, internetReachability reports NotReachable.</summary>
        public static bool Offline { get; set; }

        /// <summary>Host: set by Quit(); the host ends its loop.</summary>
        public static bool IsQuitRequested { get; set; }

        public static NetworkReachability internetReachability
        {
            get { return Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>
        /// Always LinuxPlayer in this stub, whereas Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
        }

        /// <summary>
        /// Only logs the URL in this stub, whereas Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>
        /// Only sets a flag for the host here, whereas Unity's Quit shuts the player down.
        /// </summary>
        public static void Quit() { IsQuitRequested = true; }
    }

    public static class Debug
    {
        static TextWriter _output;

        /// <summary>Host: where logs go (Console.Out unless set).</summary>
        public static TextWriter Output { get { return _output ?? Console.Out; } set { _output = value; } }

        /// <summary>Host: every LogError and LogException text, for tests to check (cleared by the tests).</summary>
        public static readonly List<string> Errors = new List<string>();

        public static void Log(object message) { Output.WriteLine(Text(message)); }

        public static void LogWarning(object message) { Output.WriteLine("Warning: " + Text(message)); }

        public static void LogError(object message)
        {
            var text = "Error: " + Text(message);
            Errors.Add(text);
            Output.WriteLine(text);
        }

        public static void LogException(Exception exception)
        {
            var text = "Exception: " + exception;
            Errors.Add(text);
            Output.WriteLine(text);
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public static class Resources
    {
        /// <summary>Every live object of type T: active or not, prefabs (assets) included.</summary>
        public static T[] FindObjectsOfTypeAll<T>()
        {
            var list = new List<T>();
            foreach (var o in World.Find(typeof(T), true)) list.Add((T)(object)o);
            return list.ToArray();
        }
    }
}
