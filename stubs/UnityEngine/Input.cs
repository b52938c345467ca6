// A plain stand-in for the Unity engine, not the engine: Input whose state is set by the host or a test.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        // state set by the host/test, and the state seen by the current frame
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_FrameKeys = new HashSet<KeyCode>(),
            s_KeysDown = new HashSet<KeyCode>();
        static readonly bool[] s_Buttons = new bool[3], s_FrameButtons = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static string s_PendingString = "";

        /// <summary>Settable; origin bottom-left, in pixels.</summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>The characters typed during this frame (set with SetInputString before the frame).</summary>
        public static string inputString { get; private set; } = "";

        // ---- setters for the host and the tests ----
        public static void SetMouseButton(int button, bool down) { if (button >= 0 && button < 3) s_Buttons[button] = down; }
        public static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }
        public static void SetInputString(string typed) { s_PendingString = typed ?? ""; }

        /// <summary>Called by Engine.Frame: the Down/Up edges hold during the first frame after a change.</summary>
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_Down[i] = s_Buttons[i] && !s_FrameButtons[i];
                s_Up[i] = !s_Buttons[i] && s_FrameButtons[i];
                s_FrameButtons[i] = s_Buttons[i];
            }
            s_KeysDown.Clear();
            foreach (KeyCode k in s_Keys) if (!s_FrameKeys.Contains(k)) s_KeysDown.Add(k);
            s_FrameKeys.Clear(); s_FrameKeys.UnionWith(s_Keys);
            inputString = s_PendingString; s_PendingString = "";
        }

        internal static void Reset()
        {
            s_Keys.Clear(); s_FrameKeys.Clear(); s_KeysDown.Clear();
            for (int i = 0; i < 3; i++) s_Buttons[i] = s_FrameButtons[i] = s_Down[i] = s_Up[i] = false;
            s_PendingString = ""; inputString = "";
            mousePosition = Vector3.zero;
            acceleration = new Vector3(0, 0, -1);
            gyro = new Gyroscope();
            multiTouchEnabled = true;
        }

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_FrameButtons[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_Up[button];

        public static bool GetKey(KeyCode key) => s_FrameKeys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
    }
}
