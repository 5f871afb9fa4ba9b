// Stand-in for UnityEngine.Input: the host feeds keys (a key is down for one frame, then up).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), held = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> releaseNext = new HashSet<KeyCode>();

        /// <summary>The host presses a key: down this frame, released (up) the frame after.</summary>
        public static void Press(KeyCode key)
        {
            down.Add(key);
            held.Add(key);
            releaseNext.Add(key);
        }

        internal static void EndFrame()
        {
            up.Clear();
            foreach (var k in releaseNext) if (!down.Contains(k)) { held.Remove(k); up.Add(k); }
            releaseNext.RemoveWhere(k => up.Contains(k));
            down.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        KeypadEnter = 271,
        JoystickButton0 = 330, JoystickButton1 = 331,
    }
}
