// Stand-in for the match-3 framework's DebugPanel, a developer overlay that is not rebuilt: it keeps
// the actions that scripts register, by name.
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
    }
}
