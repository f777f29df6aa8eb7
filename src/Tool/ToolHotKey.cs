/*
 * Maps configuration strings to Win32 hot key modifiers and Windows Forms key codes, and exposes
 * user32's RegisterHotKey and UnregisterHotKey. GetAKey and GetKeys supply the fsModifiers and vk
 * arguments for RegisterHotKey, and the same hWnd and id are later passed to UnregisterHotKey.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace RaldaBex.Common.Tool
{

    class ToolHotKey
    {
        /// <summary>
        /// Registers a system-wide hot key for the window hWnd under id. SetLastError lets the
        /// failure code be read with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, Keys vk);
        /// <summary>
        /// Frees a hot key registered earlier with the same window handle and id. The enum values
        /// below are bit flags, so they can be combined with | to require several modifiers at
        /// once.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// 热键控制(Ctrl、Alt、Shift、Windows等)
        /// </summary>
        [Flags()]
        public enum KeyModifiers
        {
            /// <summary>
            /// 不限制
            /// </summary>
            None = 0,
            /// <summary>
            /// 同时按Alt
            /// </summary>
            Alt = 1,
            /// <summary>
            /// 同时按Ctrl
            /// </summary>
            Ctrl = 2,
            /// <summary>
            /// 同时按Shift
            /// </summary>
            Shift = 4,
            /// <summary>
            /// 同时按Windows徽标键
            /// </summary>
            WindowsKey = 8
        }
        /// <summary>
        /// Matching is exact and case-sensitive, and the result holds one modifier only. "ctrl" and
        /// "Windows" both give None, meaning no modifier is required.
        /// </summary>
        public static KeyModifiers GetAKey(string st)
        {
            switch (st)
            {
                case "Shift":
                    return KeyModifiers.Shift;
                case "Ctrl":
                    return KeyModifiers.Ctrl;
                case "Alt":
                    return KeyModifiers.Alt;
                default:
                    return KeyModifiers.None;
            }
        }
        /// <summary>
        /// Only single uppercase letters A to Z are mapped. Input such as "a", "F1" or "1" gives
        /// Keys.None.
        /// </summary>
        public static Keys GetKeys(string st)
        {
            switch (st)
            {
                case "A":
                    return Keys.A;
                case "B":
                    return Keys.B;
                case "C":
                    return Keys.C;
                case "D":
                    return Keys.D;
                case "E":
                    return Keys.E;
                case "F":
                    return Keys.F;
                case "G":
                    return Keys.G;
                case "H":
                    return Keys.H;
                case "I":
                    return Keys.I;
                case "J":
                    return Keys.J;
                case "K":
                    return Keys.K;
                case "L":
                    return Keys.L;
                case "M":
                    return Keys.M;
                case "N":
                    return Keys.N;
                case "O":
                    return Keys.O;
                case "P":
                    return Keys.P;
                case "Q":
                    return Keys.Q;
                case "R":
                    return Keys.R;
                case "S":
                    return Keys.S;
                case "T":
                    return Keys.T;
                case "U":
                    return Keys.U;
                case "V":
                    return Keys.V;
                case "W":
                    return Keys.W;
                case "X":
                    return Keys.X;
                case "Y":
                    return Keys.Y;
                case "Z":
                    return Keys.Z;
                default:
                    return Keys.None;
            }
        }
    }
}
