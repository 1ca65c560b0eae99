// Replacement for the match-3 framework's IEffect: live content that plays once (Launch) and goes
// back to the pool when it reports completion.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class IEffect : ILiveContent {
        public ContentAnimator animator;
        public ContentSound sound;

        public override void Initialize() {
            if (!animator) animator = GetComponent<ContentAnimator>();
            if (!sound) sound = GetComponent<ContentSound>();
        }

        public abstract bool IsComplete();

        public abstract void Launch();

        public void Play() {
            Launch();
            if (gameObject.activeInHierarchy) StartCoroutine(KillWhenComplete());
        }

        IEnumerator KillWhenComplete() {
            while (!IsComplete()) yield return null;
            Kill();
        }

        // Tints the effect's sprites with the colour of the content it stands for.
        public virtual void Repaint(ItemColor color) {
            if (!ItemColorUtils.IsPhysicalColor(color)) return;
            foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>(true))
                r.color = RealColors.Get(color);
        }
    }
}
