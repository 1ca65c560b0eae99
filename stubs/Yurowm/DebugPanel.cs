// Replacement for the match-3 framework's DebugPanel: the developer actions that scripts register,
// by name. There is no debug overlay here; Run calls one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public static class DebugPanel {
        static readonly Dictionary<string, Action> delegates = new Dictionary<string, Action>();

        static DebugPanel() {
            EngineLoop.onReset += delegates.Clear;
        }

        public static void AddDelegate(string name, Action action) { delegates[name] = action; }

        public static void Run(string name) {
            if (delegates.TryGetValue(name, out Action action)) action();
            else Debug.LogError("DebugPanel has no action " + name);
        }
    }
}
