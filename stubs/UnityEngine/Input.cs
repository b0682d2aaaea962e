// Stand-in for the Unity engine: Input (keys, mouse buttons and pointer position), fed by the host through StandIn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys and mouse state the host set; the down/up-this-frame flags last one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
    }

    /// <summary>Key and mouse-button codes (Unity's numbering).</summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
