// Stand-in for UnityEngine.Input: keys come from the player's typed commands and count as pressed
// for one frame.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode { None, Escape, Return, Space }

    public static class Input {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        // The player's `key` command.
        public static void PressKey(KeyCode key) { down.Add(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        internal static void EndFrame() { down.Clear(); }

        internal static void Reset() { down.Clear(); }
    }
}
