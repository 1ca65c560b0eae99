// Replacement for the match-3 framework's ObjectTag: marks an object with a tag name so that code
// can find it (the first object of a tag).
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class ObjectTag : MonoBehaviour {
        static List<ObjectTag> all = new List<ObjectTag>();

        public string tagName;

        // Collects the tags of the scene, active or not.
        public static void Initialize() {
            all = new List<ObjectTag>(FindObjectsOfType<ObjectTag>(true));
        }

        public static GameObject GetFirst(string tag) {
            ObjectTag found = all.Find(t => t && t.tagName == tag);
            if (!found) {
                Initialize();
                found = all.Find(t => t.tagName == tag);
            }
            return found ? found.gameObject : null;
        }
    }
}
