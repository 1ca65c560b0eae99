// Stand-in for UnityEngine.Input: keys and the pointer (mouse button 0) come from the player's
// typed commands; a key or a press/release counts for one frame.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode { None, Escape, Return, Space }

    public static class Input {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool pressed, pressedNow, releasedNow;

        public static Vector3 mousePosition { get; private set; }

        // The player's `key` command.
        public static void PressKey(KeyCode key) { down.Add(key); }

        // The player's `tap` and `drag` commands, at screen positions.
        public static void PointerDown(Vector3 position) {
            mousePosition = position;
            pressed = pressedNow = true;
        }

        public static void PointerMove(Vector3 position) { mousePosition = position; }

        public static void PointerUp(Vector3 position) {
            mousePosition = position;
            pressed = false;
            releasedNow = true;
        }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return button == 0 && pressedNow; }

        public static bool GetMouseButton(int button) { return button == 0 && pressed; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && releasedNow; }

        internal static void EndFrame() {
            down.Clear();
            pressedNow = releasedNow = false;
        }

        internal static void Reset() {
            EndFrame();
            pressed = false;
        }
    }
}
