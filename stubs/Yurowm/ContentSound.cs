// Replacement for the match-3 framework's ContentSound: maps a content's sound events to audio clips
// and shoots them through AudioAssistant, with the vibration of that name where the content has a
// ContentVibration. A sound plays for its length, or ends at once where it has none.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class ContentSound : MonoBehaviour {
        [Serializable]
        public class Sound {
            public string name;
            public string clip;
            public float length;
        }

        public List<Sound> sounds = new List<Sound>();

        string current;
        float endTime;

        public void Play(string name) {
            Sound s = sounds.Find(x => x.name == name);
            string clip = s != null && !string.IsNullOrEmpty(s.clip) ? s.clip : name;
            current = clip;
            endTime = Time.time + (s != null ? s.length : 0f);
            AudioAssistant.Shot(clip);
            ContentVibration vibration = GetComponent<ContentVibration>();
            if (vibration) vibration.Shot(name);
        }

        public bool IsPlaying() {
            return current != null && Time.time < endTime;
        }
    }
}
