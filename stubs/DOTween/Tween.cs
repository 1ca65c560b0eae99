// Replaces DOTween's core (DG.Tweening: Tween, Tweener, Sequence, DOTween, the callbacks and enums):
// tweens advance on EngineLoop's frames (onTweens, once a frame after the coroutines). A tween made
// during a frame starts on the next one, so a tween of d seconds ends when Time.time has moved d on.
// Start values are read when a tween starts (after its delay), and a tween whose target object has
// been destroyed is killed without its callbacks, as in DOTween's safe mode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween {
        internal object target;
        internal Ease easeType;
        internal float duration, delay;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal Sequence owner;
        internal bool active = true, started, completed;
        internal int createdFrame;
        double delayElapsed, position;

        internal abstract void Startup();
        internal abstract void Evaluate(float eased);

        // Moves to pos seconds after the start (delay not counted) and calls OnComplete at the end.
        internal void Goto(double pos) {
            if (!started) {
                started = true;
                Startup();
            }
            float f = pos + 1e-6 >= duration ? 1f : (float) Math.Max(0, pos / duration);
            Evaluate(EaseManager.Evaluate(easeType, f));
            if (pos + 1e-6 >= duration && !completed && active) {
                completed = true;
                Call(onComplete);
            }
        }

        internal void Advance(float dt) {
            if (delayElapsed + 1e-6 < delay) {
                delayElapsed += dt;
                if (delayElapsed + 1e-6 < delay) return;
                dt = (float) (delayElapsed - delay);
            }
            position += dt;
            Goto(position);
            if (completed) DoKill();
        }

        internal void DoComplete() {
            if (!active || owner != null) return;
            delayElapsed = delay;
            position = duration;
            Goto(position);
            DoKill();
        }

        internal virtual void DoKill() { active = false; }


        // Callbacks' errors are logged and the tween goes on, as DOTween's safe mode does.
        internal static void Call(TweenCallback callback) {
            if (callback == null) return;
            try {
                callback();
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
    }

    public class Tweener : Tween {
        readonly Action startup;
        readonly Action<float> setter;

        // setter gets the eased progress: 0 at the start value, 1 at the end value.
        internal Tweener(object target, float duration, Action startup, Action<float> setter) {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.setter = setter;
            easeType = DOTween.defaultEaseType;
            DOTween.Add(this);
        }

        internal override void Startup() { if (startup != null) startup(); }

        internal override void Evaluate(float eased) {
            if (target is UnityEngine.Object o && !o) return;
            setter(eased);
        }
    }

    public sealed class Sequence : Tween {
        class Entry {
            public float at;
            public Tween tween;
            public double last = -1;
        }

        readonly List<Entry> entries = new List<Entry>();

        internal Sequence() {
            easeType = Ease.Linear;
            DOTween.Add(this);
        }

        internal void Place(float at, Tween t) {
            if (t == null || t.owner != null || !t.active) return;
            t.owner = this;
            entries.Add(new Entry { at = at + t.delay, tween = t });
            duration = Math.Max(duration, at + t.delay + t.duration);
        }

        internal override void Startup() { }

        internal override void Evaluate(float eased) {
            double time = eased * duration;
            foreach (Entry e in entries) {
                if (e.tween.active && (e.tween.started || time + 1e-6 >= e.at)) {
                    double local = Math.Max(0, Math.Min(time - e.at, e.tween.duration));
                    if (local != e.last) {
                        e.last = local;
                        e.tween.Goto(local);
                    }
                }
            }
        }

        internal override void DoKill() {
            base.DoKill();
            foreach (Entry e in entries) e.tween.DoKill();
        }
    }

    public static class DOTween {
        public static Ease defaultEaseType = Ease.OutQuad;

        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() {
            EngineLoop.onTweens += Update;
            EngineLoop.onReset += () => {
                foreach (Tween t in tweens) t.active = false;
                tweens.Clear();
            };
        }

        internal static void Add(Tween t) {
            t.createdFrame = Time.frameCount;
            tweens.Add(t);
        }

        public static Sequence Sequence() { return new Sequence(); }

        // Kills the running tweens of this target; complete first moves them to their end.
        public static int Kill(object target, bool complete = false) {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && t.owner == null && ReferenceEquals(t.target, target)) {
                    if (complete) t.DoComplete();
                    else t.DoKill();
                    count++;
                }
            return count;
        }

        static void Update() {
            foreach (Tween t in tweens.ToArray()) {
                if (!t.active || t.owner != null || t.createdFrame == Time.frameCount) continue;
                if (t.target is UnityEngine.Object o && !o) {
                    t.DoKill();
                    continue;
                }
                try {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                } catch (Exception e) {
                    Debug.LogException(e);
                    t.DoKill();
                }
            }
            tweens.RemoveAll(t => !t.active || t.owner != null);
        }
    }
}
