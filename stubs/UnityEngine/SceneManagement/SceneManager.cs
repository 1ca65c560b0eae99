// Stand-in for UnityEngine.SceneManagement.SceneManager: builds the scene that the player
// registered under a name. LoadSceneAsync reports progress over a few frames, then the old scene's
// objects are destroyed and the new scene goes live.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string loading;
        static AsyncOperation operation;

        // The player's registration of a scene and the code that builds it.
        public static void Register(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string sceneName) {
            if (!scenes.TryGetValue(sceneName, out Action build))
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            EngineLoop.BuildScene(sceneName, build);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) {
            if (!scenes.ContainsKey(sceneName)) {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            loading = sceneName;
            operation = new AsyncOperation();
            return operation;
        }

        // Called by EngineLoop at the end of each frame: 10 % a frame up to 90 %, then the switch.
        internal static void Progress() {
            if (operation == null) return;
            if (operation.progress < 0.9f - 1e-4f) {
                operation.progress = Math.Min(0.9f, operation.progress + 0.1f);
                return;
            }
            if (!operation.allowSceneActivation) return;
            AsyncOperation done = operation;
            string name = loading;
            operation = null;
            loading = null;
            LoadScene(name);
            done.progress = 1f;
            done.isDone = true;
        }

        internal static void Reset() {
            operation = null;
            loading = null;
        }
    }
}
