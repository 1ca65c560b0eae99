// Replacement for the match-3 framework's CPanel: a UI panel that UIAssistant shows and hides. A
// change plays for animationTime (unscaled), during which uiAnimation counts it.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public class CPanel : MonoBehaviour {
        // How many panels are animating now.
        public static int uiAnimation;

        public float animationTime = 0.25f;
        public bool isPlaying;
        internal bool freezed;

        internal void SetVisible(bool visible, bool immediate) {
            if (freezed || (gameObject.activeSelf == visible && !isPlaying)) return;
            if (immediate || animationTime <= 0f) {
                gameObject.SetActive(visible);
                return;
            }
            UIAssistant.main.StartCoroutine(Animate(visible));
        }

        IEnumerator Animate(bool visible) {
            while (isPlaying) yield return null;
            if (gameObject.activeSelf == visible) yield break;
            isPlaying = true;
            uiAnimation++;
            if (visible) gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(animationTime);
            if (!visible && this) gameObject.SetActive(false);
            isPlaying = false;
            uiAnimation--;
        }
    }
}
