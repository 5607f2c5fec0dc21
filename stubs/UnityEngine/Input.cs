// Stand-in for UnityEngine (engine not available here): input state set by the host for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get { return touchList; } }
        public static int touchCount { get { return touchList.Length; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            if (axes.TryGetValue(axisName, out v)) return v;
            if (axisName == "Horizontal") return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
            if (axisName == "Vertical") return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
            // An axis that is neither set by the host nor one of the two built-in names gives 0
            // here, whereas Unity throws an ArgumentException for an input axis that is not set
            // up.
            return 0f;
        }

        /// <summary>
        /// The raw value is returned with no smoothing, unlike Unity, where GetAxis eases keyboard
        /// axes toward their target using the input manager's sensitivity and gravity.
        /// </summary>
        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        static float Pair(KeyCode a, KeyCode b) { return held.Contains(a) || held.Contains(b) ? 1f : 0f; }

        // Host side: a key (or KeyCode.Mouse0 + button) goes down and stays held until SetKeyUp.
        public static void SetKeyDown(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void SetKeyUp(KeyCode key)
        {
            if (held.Remove(key)) up.Add(key);
        }

        public static void SetMouseButtonDown(int button) { SetKeyDown(KeyCode.Mouse0 + button); }
        public static void SetMouseButtonUp(int button) { SetKeyUp(KeyCode.Mouse0 + button); }

        // Axis value kept until changed; null removes it.
        public static void SetAxis(string axisName, float? value)
        {
            if (value.HasValue) axes[axisName] = value.Value;
            else axes.Remove(axisName);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            touchList = new Touch[0];
        }

        internal static void Clear()
        {
            EndFrame();
            held.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
