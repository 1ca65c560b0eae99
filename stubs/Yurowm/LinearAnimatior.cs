// Replacement for the match-3 framework's LinearAnimatior: while enabled, it pulses its object's
// Image (alpha between minAlpha and 1, period seconds), and leaves it as it is when disabled.
using UnityEngine;
using UnityEngine.UI;

namespace Yurowm.GameCore {
    public class LinearAnimatior : MonoBehaviour {
        public float period = 1f;
        public float minAlpha = 0.3f;

        Image image;
        float time;

        void OnEnable() {
            image = GetComponent<Image>();
            time = 0f;
        }

        void Update() {
            if (!image || period <= 0f) return;
            time += Time.deltaTime;
            float t = Mathf.PingPong(time * 2f / period, 1f);
            Color c = image.color;
            c.a = Mathf.Lerp(1f, minAlpha, t);
            image.color = c;
        }
    }
}
