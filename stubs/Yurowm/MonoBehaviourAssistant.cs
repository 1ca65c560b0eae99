// Replacement for the match-3 framework's MonoBehaviourAssistant<T>: `main` is the scene's instance
// of T, found on first use (active or not), so it needs no base Awake.
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class MonoBehaviourAssistant<T> : MonoBehaviour where T : MonoBehaviour {
        static T instance;

        public static T main {
            get {
                if (!instance) instance = FindObjectOfType<T>(true);
                return instance;
            }
        }
    }
}
