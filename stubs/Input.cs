// Stand-in for the Unity engine: UnityEngine.Input (keys, axes, buttons, joysticks, touches and the
// mouse simulated from the first touch) as state that the host or a test sets, the Touch struct and
// the TouchPhase enum.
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
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }

        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
        }
    }

    public static partial class Input
    {
        // Each control: held now; changed since the last frame began; changed in this frame.
        sealed partial class Switches<T>
        {
            public readonly HashSet<T> held = new HashSet<T>();
            readonly HashSet<T> pendingDown = new HashSet<T>(), pendingUp = new HashSet<T>();
            public readonly HashSet<T> down = new HashSet<T>(), up = new HashSet<T>();

            public void Set(T key, bool pressed)
            {
                if (pressed == held.Contains(key)) return;
                if (pressed)
                {
                    held.Add(key);
                    pendingDown.Add(key);
                }
                else
                {
                    held.Remove(key);
                    pendingUp.Add(key);
                }
            }

            public void BeginFrame()
            {
                down.Clear();
                up.Clear();
                down.UnionWith(pendingDown);
                up.UnionWith(pendingUp);
                pendingDown.Clear();
                pendingUp.Clear();
            }

            public void Clear()
            {
                held.Clear();
                pendingDown.Clear();
                pendingUp.Clear();
                down.Clear();
                up.Clear();
            }
        }

        static readonly Switches<KeyCode> s_Keys = new Switches<KeyCode>();
        static readonly Switches<string> s_Buttons = new Switches<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static string[] s_JoystickNames = new string[0];
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_MousePosition;

        public static bool GetKey(KeyCode key) { return s_Keys.held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Keys.up.Contains(key); }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static bool GetButton(string buttonName) { return s_Buttons.held.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return s_Buttons.down.Contains(buttonName); }
        public static bool GetButtonUp(string buttonName) { return s_Buttons.up.Contains(buttonName); }

        public static string[] GetJoystickNames() { return (string[])s_JoystickNames.Clone(); }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static Vector3 mousePosition
        {
            get
            {
                if (s_Touches.Length > 0) s_MousePosition = s_Touches[0].position;
                return s_MousePosition;
            }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Touches.Length > 0 && s_Touches[0].phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_Touches.Length > 0 && (s_Touches[0].phase == TouchPhase.Ended || s_Touches[0].phase == TouchPhase.Canceled);
        }

        // ---- host / test controls ----

        public static void SetKey(KeyCode key, bool pressed) { s_Keys.Set(key, pressed); }
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }
        public static void SetButton(string buttonName, bool pressed) { s_Buttons.Set(buttonName, pressed); }
        public static void SetJoystickNames(params string[] names) { s_JoystickNames = names ?? new string[0]; }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            s_Keys.BeginFrame();
            s_Buttons.BeginFrame();
        }

        internal static void ResetState()
        {
            s_Keys.Clear();
            s_Buttons.Clear();
            s_Axes.Clear();
            s_JoystickNames = new string[0];
            s_Touches = new Touch[0];
            s_MousePosition = Vector3.zero;
        }
    }
}
