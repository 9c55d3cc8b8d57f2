// Stand-in for the Unity engine (UnityEngine.dll): Input (mouse, touches, keys), fed by the Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool[] buttons = new bool[3];
        private static bool[] previousButtons = new bool[3];
        private static bool[] buttonsDown = new bool[3];
        private static bool[] buttonsUp = new bool[3];
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        internal static List<Touch> touchList = new List<Touch>();

        // Screen pixels, origin bottom-left.
        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }

        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        // At the start of each frame: the presses and releases since the frame before.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttonsDown[i] = buttons[i] && !previousButtons[i];
                buttonsUp[i] = !buttons[i] && previousButtons[i];
            }
        }

        internal static void EndFrame()
        {
            buttons.CopyTo(previousButtons, 0);
            previousKeys = new HashSet<KeyCode>(keys);
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            buttons = new bool[3];
            previousButtons = new bool[3];
            buttonsDown = new bool[3];
            buttonsUp = new bool[3];
            keys.Clear();
            previousKeys.Clear();
            touchList.Clear();
        }
    }

    /// <summary>
    /// Only four of the fields of Unity's Touch are kept here; Unity's also has tapCount,
    /// deltaTime, pressure and more.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// Only five key codes exist here, with the same numbers as in Unity, whose KeyCode has many
    /// more.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319
    }
}
