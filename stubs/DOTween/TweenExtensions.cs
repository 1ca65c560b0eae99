// Replaces DOTween's TweenSettingsExtensions (chained setters, Sequence building) and
// TweenExtensions (Kill, Complete, IsActive, IsPlaying). A null or dead tween is ignored, as in DOTween.
namespace DG.Tweening {
    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            if (t != null) t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            if (t != null && !t.started && t.owner == null) t.delay = delay;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween {
            if (t != null) t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) {
            s.Place(s.duration, t);
            return s;
        }
    }

    public static class TweenExtensions {
        // complete: moves the tween to its end (firing OnComplete) before killing it.
        public static void Kill(this Tween t, bool complete = false) {
            if (t == null || !t.active) return;
            if (complete) t.DoComplete();
            if (t.active) t.DoKill();
        }

        public static void Complete(this Tween t) {
            if (t != null) t.DoComplete();
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }

        public static bool IsPlaying(this Tween t) { return t != null && t.active && !t.completed; }
    }
}
