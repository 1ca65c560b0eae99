// Replacement for the match-3 framework's FloatRange: a serialized min/max pair.
using System;

namespace Yurowm.GameCore {
    [Serializable]
    public class FloatRange {
        public float min;
        public float max;

        public FloatRange() { }

        public FloatRange(float min, float max) {
            this.min = min;
            this.max = max;
        }

        public float interval { get { return max - min; } }

        public float Random() { return UnityEngine.Random.Range(min, max); }

        public float Lerp(float t) { return min + (max - min) * t; }
    }
}
