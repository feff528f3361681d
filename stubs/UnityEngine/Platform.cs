// Stand-in for the Unity engine's input, time, screen, application and cursor state (not the real
// UnityEngine.dll). It holds state only: the host program writes it each frame, as Unity's player
// loop does, and the plugin reads it. The platform is a Linux player.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        A = 97, D = 100, F = 102, I = 105, J = 106, K = 107, L = 108, R = 114, S = 115, W = 119,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F8 = 289,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton7 = 337,
    }

    public enum RuntimePlatform { WindowsEditor = 7, WindowsPlayer = 2, LinuxPlayer = 13 }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Input
    {
        /// <summary>Keys that went down this frame, keys held this frame, and the axes' raw values.</summary>
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static string[] JoystickNames = new string[0];

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key);
        public static float GetAxisRaw(string axisName) => Axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static string[] GetJoystickNames() => (string[])JoystickNames.Clone();

        /// <summary>As in Unity, all keys and axes read as released for the rest of the frame.</summary>
        public static void ResetInputAxes() { KeysDown.Clear(); KeysHeld.Clear(); Axes.Clear(); }
    }

    public static class Time
    {
        public static int frameCount { get; set; }
        public static float unscaledTime { get; set; }
        public static float unscaledDeltaTime { get; set; }
        public static float realtimeSinceStartup { get; set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 800;
    }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isFocused { get; set; } = true;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
