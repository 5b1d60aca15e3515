// Stand-in for UnityEngine.Input, Touch, KeyCode, TouchScreenKeyboard (engine core): fed by the host through Engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Return = 13,
        Escape = 27,
        KeypadEnter = 271
    }

    public static class Input
    {
        private static Touch[] s_Touches = new Touch[0];
        private static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();

        // This frame's touches (see Engine.Touches for how phases move on).
        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static Vector3 mousePosition => Engine.MousePosition;
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);

        // No virtual buttons are mapped on the device.
        public static bool GetButton(string buttonName) => false;

        // The game runs as on Android: input comes as touches, never as mouse buttons.
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        internal static void BeginFrame()
        {
            s_Touches = Engine.Touches.ToArray();
            // The mouse is simulated by the first touch, as the engine does on a device.
            if (s_Touches.Length > 0)
            {
                Engine.MousePosition = s_Touches[0].position;
            }
            List<Touch> next = Engine.Touches;
            for (int i = next.Count - 1; i >= 0; i--)
            {
                Touch t = next[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    next.RemoveAt(i);
                }
                else if (t.phase != TouchPhase.Stationary)
                {
                    t.phase = TouchPhase.Stationary;
                    next[i] = t;
                }
            }
            s_PrevKeys = s_Keys;
            s_Keys = new HashSet<KeyCode>(Engine.Keys);
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    // The on-screen keyboard; the host types into Current and closes it (done or cancelled).
    public class TouchScreenKeyboard
    {
        private static TouchScreenKeyboard s_Last;

        public string text { get; set; }
        public bool active { get; set; }
        public bool wasCanceled { get; set; }
        public static TouchScreenKeyboard Current => s_Last != null && s_Last.active ? s_Last : null;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            s_Last = new TouchScreenKeyboard { text = text ?? "", active = true };
            return s_Last;
        }
    }
}
