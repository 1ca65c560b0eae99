// Replacement for the match-3 framework's Utils (Yurowm.GameCore): the helpers and extension
// methods that the scripts call.
using UnityEngine;

namespace Yurowm.GameCore {
    public static class Utils {
        // Puts a transform back to its parent's origin, unrotated and at unit scale.
        public static void Reset(this Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
    }
}
