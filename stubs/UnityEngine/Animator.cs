// Stand-in for UnityEngine.Animator, kept plain: parameters are stored, and the current state is the one
// that the last trigger (or bool set to true) names, entered at that moment; Play enters a state by name, and
// the default state is entered whenever the animator goes live.
// A state lasts as long as the clip of the same name (none: it is over at once), counted in scaled time.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public struct AnimatorStateInfo {
        internal string layerName;
        internal string stateName;
        internal float stateLength;
        internal float stateTime;

        public int fullPathHash { get { return Animator.StringToHash(layerName + "." + stateName); } }
        public float length { get { return stateLength; } }
        public float normalizedTime { get { return stateLength > 0f ? stateTime / stateLength : 1f; } }

        // The state's name, or its layer-qualified name ("Base Layer.hit").
        public bool IsName(string name) { return name == stateName || name == layerName + "." + stateName; }

        public override string ToString() { return layerName + "." + stateName; }
    }

    public struct AnimatorClipInfo {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour {
        static readonly List<Animator> all = new List<Animator>();

        [SerializeField] string[] m_Layers = { "Base Layer" };
        [SerializeField] string m_DefaultState = "Idle";
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] float m_Speed = 1f;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state;
        [NonSerialized] double stateStart;
        [NonSerialized] bool wasLive;

        static Animator() { EngineLoop.onTweens += Tick; }

        public Animator() { all.Add(this); }

        public int layerCount { get { return m_Layers.Length; } }
        public bool isInitialized { get { return awoken; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public static int StringToHash(string name) {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int) ~crc;
        }

        public int GetLayerIndex(string layerName) { return Array.IndexOf(m_Layers, layerName); }

        public void SetTrigger(string name) {
            parameters[name] = true;
            Enter(name);
        }

        public void SetBool(string name, bool value) {
            parameters[name] = value;
            if (value) Enter(name);
            else if (CurrentState() == name) Enter(m_DefaultState);
        }

        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }

        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        public void Play(string stateName) { Enter(stateName); }
        public void Play(string stateName, int layer) { Enter(stateName); }
        public void Play(string stateName, int layer, float normalizedTime) {
            Enter(stateName);
            stateStart -= normalizedTime * StateLength(stateName) / (m_Speed != 0f ? m_Speed : 1f);
        }

        // Back to the default state, with the parameters cleared.
        public void Rebind() {
            parameters.Clear();
            Enter(m_DefaultState);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            string current = CurrentState();
            return new AnimatorStateInfo {
                layerName = layerIndex >= 0 && layerIndex < m_Layers.Length ? m_Layers[layerIndex] : "",
                stateName = current,
                stateLength = StateLength(current),
                stateTime = (float) (Time.timeAsDouble - stateStart) * m_Speed
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) {
            AnimationClip clip = m_Clips.Find(c => c != null && c.name == CurrentState());
            return clip != null ? new[] { new AnimatorClipInfo { clip = clip, weight = 1f } } : new AnimatorClipInfo[0];
        }

        string CurrentState() { return state ?? m_DefaultState; }

        void Enter(string name) {
            state = name;
            stateStart = Time.timeAsDouble;
            wasLive = isActiveAndEnabled;
        }

        // An animator that goes live (its object activated or itself enabled) starts over in its default state.
        static void Tick() {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray()) {
                bool live = a.isActiveAndEnabled;
                if (live && !a.wasLive) a.Enter(a.m_DefaultState);
                a.wasLive = live;
            }
        }

        float StateLength(string name) {
            AnimationClip clip = m_Clips.Find(c => c != null && c.name == name);
            return clip != null ? clip.length : 0f;
        }
    }
}
