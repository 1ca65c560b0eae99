// Stand-in for UnityEngine.ParticleSystem as a data holder: Play makes it play for its duration plus the
// lifetime of its last particles (scaled time), then it stops; it stops too when its object is deactivated. Its renderer is a ParticleSystemRenderer
// on the same object, added with it.
using System;

namespace UnityEngine {
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component {
        [SerializeField] float m_Duration = 5f;
        [SerializeField] float m_StartLifetime = 5f;
        [SerializeField] bool m_Looping;
        [SerializeField] MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] uint m_RandomSeed;
        [NonSerialized] bool playing;
        [NonSerialized] double playStart;

        public struct MainModule {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public float duration { get { return system.m_Duration; } set { system.m_Duration = value; } }
            public float startLifetimeMultiplier { get { return system.m_StartLifetime; } set { system.m_StartLifetime = value; } }
            public bool loop { get { return system.m_Looping; } set { system.m_Looping = value; } }
            public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
        }

        [Serializable]
        public struct MinMaxGradient {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public MainModule main { get { return new MainModule(this); } }

        public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }

        public bool isPlaying {
            get {
                if (!gameObject.activeInHierarchy || !m_Looping && Time.timeAsDouble >= playStart + m_Duration + m_StartLifetime) playing = false;
                return playing;
            }
        }

        // An inactive object does not play, as in Unity.
        public void Play() {
            if (!gameObject.activeInHierarchy) return;
            playing = true;
            playStart = Time.timeAsDouble;
        }

        public void Stop() { playing = false; }
    }

    public class ParticleSystemRenderer : Renderer { }
}
