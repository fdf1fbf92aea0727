// Stand-in for Unity's Input, Time, Debug, Gizmos and Application: input is what the host sets,
// with per-frame Down/Up edges; time is a fixed step per frame scaled by timeScale.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Holds the input the host has set and takes a copy of keys and buttons once per frame, so
    /// Down and Up compare this frame with the last; time, logging, gizmos and application settings
    /// are fixed or recorded values.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, RightControl, LeftAlt,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();
        internal static readonly HashSet<string> buttons = new HashSet<string>();
        static HashSet<string> buttonsLastFrame = new HashSet<string>();
        static HashSet<string> buttonsThisFrame = new HashSet<string>();

        internal static void Reset()
        {
            axes.Clear(); held.Clear(); heldLastFrame.Clear(); heldThisFrame.Clear();
            buttons.Clear(); buttonsLastFrame.Clear(); buttonsThisFrame.Clear();
        }

        internal static void SetAxis(string name, float value) => axes[name] = value;

        // Joystick1ButtonN also presses JoystickButtonN, as on a real pad.
        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key); else held.Remove(key);
            string n = key.ToString();
            if (n.StartsWith("Joystick1Button"))
                SetKey((KeyCode)Enum.Parse(typeof(KeyCode), "JoystickButton" + n.Substring("Joystick1Button".Length)), down);
        }

        internal static void BeginFrame()
        {
            heldLastFrame = heldThisFrame;
            heldThisFrame = new HashSet<KeyCode>(held);
            buttonsLastFrame = buttonsThisFrame;
            buttonsThisFrame = new HashSet<string>(buttons);
        }

        /// <summary>
        /// An axis that was never set gives 0 here, and GetAxisRaw returns the same value; Unity
        /// throws for an axis that is not defined, and it smooths GetAxis but not GetAxisRaw.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static bool GetKey(KeyCode key) => heldThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => heldThisFrame.Contains(key) && !heldLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !heldThisFrame.Contains(key) && heldLastFrame.Contains(key);

        /// <summary>
        /// A button name that was never set gives false here, whereas Unity throws for a button
        /// that is not defined in its input settings.
        /// </summary>
        public static bool GetButton(string name) => buttonsThisFrame.Contains(name);
        public static bool GetButtonDown(string name) => buttonsThisFrame.Contains(name) && !buttonsLastFrame.Contains(name);
        public static bool GetButtonUp(string name) => !buttonsThisFrame.Contains(name) && buttonsLastFrame.Contains(name);
    }

    public static class Time
    {
        internal const float step = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; } = step;
        public static float fixedDeltaTime { get; internal set; } = step;
        public static float time => Engine.time;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message == null ? "Null" : message.ToString());
        public static void LogError(object message) => Engine.Log("error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    // Gizmos draw nothing here; there is no editor view.
    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        static string dataPath;
        public static int targetFrameRate = -1;

        // A folder the host chooses; by default one under the user's home.
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".platformer");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            internal set => dataPath = value;
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
            Engine.Log("Application.Quit");
        }
    }
}
