// Stand-in for UnityEngine.Input: a key that the console presses is down for one frame, and
// types its character in that frame's inputString.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();

        /// <summary>The console's "key": the key is down during the next frame.</summary>
        public static void Press(KeyCode key) { lock (s_Pending) s_Pending.Add(key); }

        internal static void BeginFrame()
        {
            lock (s_Pending) { s_Down.Clear(); s_Down.UnionWith(s_Pending); s_Pending.Clear(); }
        }
        internal static void EndFrame() { s_Up.Clear(); s_Up.UnionWith(s_Down); s_Down.Clear(); }

        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        /// <summary>
        /// A key counts as held only in the frame it is pressed, so GetKey equals GetKeyDown;
        /// Unity's stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
        public static bool GetKey(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKey(k);
        /// <summary>The characters that this frame's pressed keys type.</summary>
        public static string inputString
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (var k in s_Down)
                {
                    if (k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) sb.Append((char)('0' + (k - KeyCode.Alpha0)));
                    else if (k >= KeyCode.Keypad0 && k <= KeyCode.Keypad9) sb.Append((char)('0' + (k - KeyCode.Keypad0)));
                    else if (k >= KeyCode.A && k <= KeyCode.Z) sb.Append((char)('a' + (k - KeyCode.A)));
                    else if (k == KeyCode.Space) sb.Append(' ');
                    else if (k == KeyCode.Backspace) sb.Append('\b');
                    else if (k == KeyCode.Return || k == KeyCode.KeypadEnter) sb.Append('\n');
                }
                return sb.ToString();
            }
        }
    }
}
