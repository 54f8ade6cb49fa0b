// Stand-in for the Unity engine's Input: no device is read; the state is what the host or a test
// sets (keys with SetKey, touches with SetTouches, acceleration, device orientation). A key set
// down between frames counts as pressed from the next frame on; GetKeyDown is true in that frame only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Space = 32,
        Escape = 27,
        LeftBracket = 91,
        RightBracket = 93,
        B = 98,
        C = 99,
        D = 100,
        G = 103,
        L = 108,
        M = 109,
        N = 110,
        P = 112,
        Q = 113,
        S = 115,
        U = 117,
        V = 118,
        W = 119,
        Y = 121,
        UpArrow = 273,
        JoystickButton0 = 330,
        JoystickButton1 = 331,
        JoystickButton3 = 333,
        JoystickButton4 = 334,
        JoystickButton5 = 335
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> pressedSince = new Dictionary<KeyCode, int>();
        static Touch[] touchList = new Touch[0];

        public static Vector3 acceleration { get; set; }
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static bool touchPressureSupported { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Lets every key and finger go (EngineLoop.Reset calls it).</summary>
        internal static void Reset()
        {
            pressedSince.Clear();
            touchList = new Touch[0];
        }

        /// <summary>For the host and tests: holds a key down, or lets it go.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                pressedSince.Remove(key);
            }
            else if (!pressedSince.ContainsKey(key))
            {
                pressedSince[key] = Time.frameCount + 1;
            }
        }

        /// <summary>For the host and tests: the fingers on the screen now (none to lift them all).</summary>
        public static void SetTouches(params Touch[] current)
        {
            touchList = current == null ? new Touch[0] : (Touch[])current.Clone();
        }

        public static bool GetKey(KeyCode key)
        {
            return pressedSince.TryGetValue(key, out int frame) && frame <= Time.frameCount;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressedSince.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }

        public static bool anyKey
        {
            get { return pressedSince.Keys.Any(GetKey) || touchList.Length > 0; }
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])touchList.Clone(); }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }
    }
}
