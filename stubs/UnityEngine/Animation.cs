// Stand-in for Unity's legacy animation as a data holder: an Animation plays a clip for the clip's length
// (advanced each frame by the scaled delta time while the component is enabled and live), then stops; a
// clip of no length ends at once. A clip's events call their function on the object (SendMessage) when
// the time passes them. AnimationCurve evaluates by linear interpolation between its keys.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object {
        [SerializeField] float m_Length;
        [SerializeField] WrapMode m_WrapMode;

        public float length { get { return m_Length; } set { m_Length = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public AnimationEvent[] events { get { return m_Events.ToArray(); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
    }

    public class AnimationEvent {
        public float time;
        public string functionName;
    }

    public class AnimationState {
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable {
        static readonly List<Animation> running = new List<Animation>();

        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Animations = new List<AnimationClip>();
        [SerializeField] WrapMode m_WrapMode;
        [NonSerialized] Dictionary<string, AnimationState> states;

        static Animation() {
            EngineLoop.onTweens += Tick;
            EngineLoop.onReset += running.Clear;
        }

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public bool isPlaying {
            get {
                foreach (AnimationState s in States().Values)
                    if (s.enabled) return true;
                return false;
            }
        }

        public AnimationState this[string name] {
            get {
                AnimationState s;
                return States().TryGetValue(name, out s) ? s : null;
            }
        }

        public bool IsPlaying(string name) {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() { return m_Animation != null && Play(m_Animation.name); }

        // Plays the named clip from its start and stops the others; an inactive object plays nothing.
        public bool Play(string animation) {
            if (!gameObject.activeInHierarchy) return false;
            AnimationState state = this[animation];
            if (state == null) {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States().Values) {
                s.enabled = false;
                s.time = 0f;
            }
            state.enabled = state.length > 0f;
            // Tick advances only the components added to running here, so a state enabled by
            // setting its enabled flag without Play does not advance, while in Unity an enabled
            // state plays.
            if (state.enabled && !running.Contains(this)) running.Add(this);
            return true;
        }

        /// <summary>
        /// fadeLength is ignored and the clip starts at once, where Unity blends it in and the
        /// others out over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() {
            foreach (AnimationState s in States().Values) {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Applies the current state's pose at once; a data holder has no pose to apply.
        public void Sample() { }

        public IEnumerator GetEnumerator() { return States().Values.GetEnumerator(); }

        Dictionary<string, AnimationState> States() {
            if (states == null) {
                states = new Dictionary<string, AnimationState>();
                List<AnimationClip> clips = new List<AnimationClip>(m_Animations);
                if (m_Animation != null && !clips.Contains(m_Animation)) clips.Insert(0, m_Animation);
                foreach (AnimationClip c in clips)
                    if (c != null && !states.ContainsKey(c.name))
                        states[c.name] = new AnimationState { clip = c, name = c.name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode };
            }
            return states;
        }

        static void Tick() {
            foreach (Animation a in running.ToArray()) {
                if (!a) {
                    running.Remove(a);
                    continue;
                }
                if (!a.isActiveAndEnabled) continue;
                bool any = false;
                foreach (AnimationState s in a.States().Values) {
                    if (!s.enabled) continue;
                    float from = s.time;
                    s.time += Time.deltaTime * s.speed;
                    foreach (AnimationEvent e in s.clip.events)
                        if (e.time > from && e.time <= s.time) a.SendMessage(e.functionName);
                    if (s.time >= s.length) {
                        // PingPong falls to the last branch and stops like Once, where Unity plays
                        // the clip back and forth.
                        if (s.wrapMode == WrapMode.Loop) s.time = s.length > 0f ? s.time % s.length : 0f;
                        else if (s.wrapMode == WrapMode.ClampForever) s.time = s.length;
                        else {
                            s.enabled = false;
                            s.time = 0f;
                        }
                    }
                    any |= s.enabled;
                }
                if (!any) running.Remove(a);
            }
        }
    }

    [Serializable]
    public struct Keyframe {
        public float time;
        public float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    [Serializable]
    public class AnimationCurve {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) {
            m_Keys = (Keyframe[]) (keys ?? new Keyframe[0]).Clone();
            Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
        }

        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys { get { return (Keyframe[]) m_Keys.Clone(); } }
        public int length { get { return m_Keys.Length; } }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        // Linear between the keys; before the first key and after the last, the end value holds.
        public float Evaluate(float time) {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Length; i++) {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                // Unity curves use each key's in and out tangents rather than straight lines, so
                // only straight-line curves such as Linear evaluate the same here.
                if (time <= b.time) return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
    }
}
