// Stand-in for UnityEngine.Time: the clock of EngineLoop's frames (a fixed 1/60 s a frame, scaled
// by timeScale; the unscaled clock ignores it).
namespace UnityEngine {
    public static class Time {
        static double time_, unscaledTime_;
        static float deltaTime_, unscaledDeltaTime_;

        public static float timeScale = 1f;
        public static float time { get { return (float) time_; } }
        public static double timeAsDouble { get { return time_; } }
        /// <summary>
        /// Here the summed frame steps, unchanged within a frame; Unity reads the real clock, which
        /// moves mid-frame.
        /// </summary>
        public static double realtimeSinceStartupAsDouble { get { return unscaledTime_; } }
        public static float deltaTime { get { return deltaTime_; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaTime_; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) {
            frameCount++;
            unscaledDeltaTime_ = dt;
            unscaledTime_ += dt;
            deltaTime_ = dt * timeScale;
            time_ += deltaTime_;
        }

        internal static void Reset() {
            time_ = unscaledTime_ = 0;
            deltaTime_ = unscaledDeltaTime_ = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
