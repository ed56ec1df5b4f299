// Stand-in for the Unity engine: UnityEngine.Input (keys, axes, buttons, joysticks and touches) as
// state that the host or a test sets, the Touch struct and the TouchPhase enum.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public partial struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }

        /// <summary>
        /// fingerId is discarded and the struct has no fingerId property, unlike Unity's Touch.
        /// </summary>
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.position = position;
            this.phase = phase;
        }
    }

    public static partial class Input
    {
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        // Buttons held now; pressed since the last frame began; pressed in this frame.
        static readonly HashSet<string> s_Buttons = new HashSet<string>(), s_PendingDown = new HashSet<string>(), s_Down = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string[] s_JoystickNames = new string[0];
        static Touch[] s_Touches = new Touch[0];

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }

        /// <summary>
        /// An axis never set gives 0 here, where Unity throws an ArgumentException for an axis not
        /// defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static bool GetButton(string buttonName) { return s_Buttons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_Down.Contains(buttonName); }

        public static string[] GetJoystickNames() { return (string[])s_JoystickNames.Clone(); }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }

        // ---- host / test controls ----

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) s_Keys.Add(key);
            else s_Keys.Remove(key);
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        public static void SetButton(string buttonName, bool pressed)
        {
            if (!pressed) s_Buttons.Remove(buttonName);
            else if (s_Buttons.Add(buttonName)) s_PendingDown.Add(buttonName);
        }

        public static void SetJoystickNames(params string[] names) { s_JoystickNames = names ?? new string[0]; }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_PendingDown);
            s_PendingDown.Clear();
        }

        internal static void ResetState()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            s_PendingDown.Clear();
            s_Down.Clear();
            s_Axes.Clear();
            s_JoystickNames = new string[0];
            s_Touches = new Touch[0];
        }
    }
}
