// Replaces DOTween's shortcut extensions (ShortcutExtensions for Transform and Component, the sprite
// and UI modules' DOColor) and DOVirtual. Each reads its start value when the tween starts and sets
// the eased value every frame; the tween's target is the component.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public static class ShortcutExtensions {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }

        static Color Lerp(Color a, Color b, float t) {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        static Vector3 Snap(Vector3 v, bool snapping) {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.position,
                e => target.position = Snap(Lerp(start, endValue, e), snapping));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.position.x, e => {
                Vector3 p = target.position;
                p.x = Lerp(start, endValue, e);
                target.position = Snap(p, snapping);
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.position.y, e => {
                Vector3 p = target.position;
                p.y = Lerp(start, endValue, e);
                target.position = Snap(p, snapping);
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localPosition,
                e => target.localPosition = Snap(Lerp(start, endValue, e), snapping));
        }

        // numJumps hops of height jumpPower on the way to endValue; the whole jump eases OutQuad.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) {
            return Jump(target, false, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false) {
            return Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);
        }

        /// <summary>
        /// One tween moves all three axes here, where DOTween's jump Sequence joins a separate move
        /// for each axis with a Y hop that plays forward and back numJumps * 2 times; the returned
        /// Sequence holds this tween as its only child.
        /// </summary>
        static Sequence Jump(Transform target, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping) {
            if (numJumps < 1) numJumps = 1;
            Vector3 start = Vector3.zero;
            Tweener move = new Tweener(target, duration, () => start = local ? target.localPosition : target.position, e => {
                float halves = Mathf.Clamp01(e) * numJumps * 2;
                int half = Mathf.Min((int) halves, numJumps * 2 - 1);
                float hop = EaseManager.Evaluate(Ease.OutQuad, half % 2 == 0 ? halves - half : 1f - (halves - half));
                Vector3 p = Lerp(start, endValue, e);
                p.y = start.y + (endValue.y - start.y) * EaseManager.Evaluate(Ease.OutQuad, e) + jumpPower * hop;
                if (local) target.localPosition = Snap(p, snapping);
                else target.position = Snap(p, snapping);
            }).SetEase(Ease.Linear);
            return DOTween.Sequence().Append(move).SetTarget(target).SetEase(DOTween.defaultEaseType);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) {
            return Rotate(target, true, endValue, duration, mode);
        }

        static Tweener Rotate(Transform target, bool local, Vector3 endValue, float duration, RotateMode mode) {
            Quaternion startRotation = Quaternion.identity;
            Vector3 start = Vector3.zero, change = Vector3.zero;
            return new Tweener(target, duration, () => {
                startRotation = local ? target.localRotation : target.rotation;
                start = startRotation.eulerAngles;
                change = endValue - start;
                if (mode == RotateMode.Fast) change = new Vector3(Shortest(endValue.x - start.x), Shortest(endValue.y - start.y), Shortest(endValue.z - start.z));
            }, e => {
                Quaternion r;
                if (mode == RotateMode.LocalAxisAdd) r = startRotation * Quaternion.Euler(endValue * e);
                else if (mode == RotateMode.WorldAxisAdd) r = Quaternion.Euler(endValue * e) * startRotation;
                else r = Quaternion.Euler(start + change * e);
                if (local) target.localRotation = r;
                else target.rotation = r;
            });
        }

        static float Shortest(float delta) {
            delta = Mathf.Repeat(delta, 360f);
            return delta > 180f ? delta - 360f : delta;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localScale, e => target.localScale = Lerp(start, endValue, e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.localScale.y, e => {
                Vector3 s = target.localScale;
                s.y = Lerp(start, endValue, e);
                target.localScale = s;
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) {
            Color start = Color.white;
            return new Tweener(target, duration, () => start = target.color, e => target.color = Lerp(start, endValue, e));
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) {
            Color start = Color.white;
            return new Tweener(target, duration, () => start = target.color, e => target.color = Lerp(start, endValue, e));
        }

        // Kills the tweens whose target is this component; complete first moves them to their end.
        public static int DOKill(this Component target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }
    }

    public static class DOVirtual {
        // Tweens a value that belongs to no object and hands it to onVirtualUpdate each frame.
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) {
            return new Tweener(null, duration, null, e => onVirtualUpdate(from + (to - from) * e));
        }

    }
}
