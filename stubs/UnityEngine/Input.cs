// Stand-in for the game engine (UnityEngine): Input and the on-screen keyboard, whose state the host and the
// tests set (mouse position and buttons with per-frame down/up edges, axes, gamepad buttons, joystick names,
// typed text). There is no device here: no key is pressed and no screen touched.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, UpArrow, DownArrow, RightArrow, LeftArrow, Menu, JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, Mouse0, Mouse1 }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly bool[] held = new bool[3];
        private static readonly bool[] down = new bool[3];
        private static readonly bool[] up = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<string> buttonsUp = new HashSet<string>();
        private static string[] joysticks = new string[0];

        public static Vector3 mousePosition;

        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = false;
            axes.Clear(); buttonsUp.Clear();
            joysticks = new string[0];
            mousePosition = Vector3.zero;
            TouchScreenKeyboard.current = null;
        }

        /// <summary>Clears the edges at the end of each frame.</summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
            buttonsUp.Clear();
        }

        // Set by the host and the tests.
        public static void PressMouse(int button) { if (!held[button]) { held[button] = true; down[button] = true; } }
        public static void ReleaseMouse(int button) { if (held[button]) { held[button] = false; up[button] = true; } }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void ReleaseButton(string buttonName) { buttonsUp.Add(buttonName); }
        public static void SetJoystickNames(params string[] names) { joysticks = names; }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static bool GetButtonUp(string buttonName) { return buttonsUp.Contains(buttonName); }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static string[] GetJoystickNames() { return joysticks; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public enum TouchScreenKeyboardType { Default }

    /// <summary>The on-screen keyboard: the host's "type" command sets the text of the open one and marks it done.</summary>
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard current;
        public string text;
        public bool active = true;
        public bool done;
        public bool wasCanceled;

        public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type)
        {
            current = new TouchScreenKeyboard { text = text ?? "" };
            return current;
        }

        /// <summary>Types into the open keyboard and closes it; false when none is open.</summary>
        public static bool Type(string typed)
        {
            if (current == null || current.done) return false;
            current.text = typed;
            current.done = true;
            current.active = false;
            return true;
        }

        /// <summary>Sets the open keyboard's text as the user edits it, not yet done; false when none is open.</summary>
        public static bool Edit(string typed)
        {
            if (current == null || current.done) return false;
            current.text = typed;
            return true;
        }
    }
}
