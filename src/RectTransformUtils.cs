using UnityEngine;

namespace MyUtils {
    /// <summary>
    /// RectTransform helpers for UI objects spawned at run time.
    /// </summary>
    public static class RectTransformUtils {
        /// <summary>
        /// Stretches the object's RectTransform over its whole parent: anchors at the corners, no offsets.
        /// </summary>
        public static void RectTransFillEntireScreen(GameObject go) {
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
        }
    }
}
