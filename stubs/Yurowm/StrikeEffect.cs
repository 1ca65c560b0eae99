// Replacement for the match-3 framework's StrikeEffect: an effect that flies from where it is to a
// target (a transform or a point) along GetNewPosition, calls onReach there, then dies.
using System;
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class StrikeEffect : IEffect {
        protected Transform target;
        protected Vector3 targetPosition;
        protected Vector3 startPosition;

        public Action onReach = delegate { };
        public IEnumerator onReachCoroutine { get; set; }
        public float defaultSpeed = 10f;

        bool complete;

        public override void Initialize() {
            base.Initialize();
            complete = false;
            target = null;
            onReach = delegate { };
            onReachCoroutine = null;
        }

        public void SetTarget(Transform target) {
            this.target = target;
            if (target) targetPosition = target.position;
        }

        public void SetTarget(Vector3 position) {
            target = null;
            targetPosition = position;
        }

        public override bool IsComplete() { return complete; }

        public virtual void PreLaunch() { }

        public override void Launch() {
            complete = false;
            startPosition = transform.position;
            PreLaunch();
            if (sound) sound.Play("Launch");
            StartCoroutine(Logic());
        }

        IEnumerator Logic() {
            while (true) {
                if (target) targetPosition = target.position;
                transform.position = GetNewPosition(targetPosition);
                if ((transform.position - targetPosition).magnitude < 0.01f) break;
                yield return null;
            }
            transform.position = targetPosition;
            onReach();
            if (onReachCoroutine != null) yield return StartCoroutine(onReachCoroutine);
            DeathEffect();
            yield return StartCoroutine(Death());
            complete = true;
        }

        public virtual Vector3 GetNewPosition(Vector3 targetPosition) {
            return Vector3.MoveTowards(transform.position, targetPosition, defaultSpeed * Time.deltaTime);
        }

        protected virtual void DeathEffect() {
            if (animator) animator.Play("Death");
            if (sound) sound.Play("Reach");
        }

        public virtual IEnumerator Death() {
            if (animator) while (animator.IsPlaying()) yield return null;
        }

        public override void OnKill() {
            target = null;
            base.OnKill();
        }
    }
}
