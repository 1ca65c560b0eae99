// Replacement for the match-3 framework's ContentAnimator: plays a content's named clips. A clip
// plays for its length (the clips list, set by the scene), or ends at once where it has none.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class ContentAnimator : MonoBehaviour {
        [Serializable]
        public class Clip {
            public string name;
            public float length;
        }

        public List<Clip> clips = new List<Clip>();

        string current;
        float endTime;

        public float GetLength(string clip) {
            Clip c = clips.Find(x => x.name == clip);
            return c != null ? c.length : 0f;
        }

        public void Play(string clip) {
            current = clip;
            endTime = Time.time + GetLength(clip);
        }

        public bool IsPlaying() {
            return current != null && Time.time < endTime;
        }

        public bool IsPlaying(string clip) {
            return current == clip && IsPlaying();
        }

        public void Stop() {
            current = null;
        }

        public IEnumerator PlayAndWait(string clip) {
            Play(clip);
            while (IsPlaying(clip)) yield return null;
        }

        void OnDisable() {
            current = null;
        }
    }
}
