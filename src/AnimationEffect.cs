/*
 * Plays one named clip on the ContentAnimator as an effect, optionally holding a gravity lock
 * while it runs, and reports completion only after the clip ends and a trailing delay passes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Solsalor.GameCore;

[RequireComponent(typeof(ContentAnimator))]
public class AnimationEffect : IEffect, IAnimated {
    public string clipName = "Effect";

    public Action onReach = () => {};

    public bool gravityLocker = false;
    
    private bool isComplete = false;
    public float aniAfterDelay =0f;
    public IEnumerator GetAnimationNames() {
        yield return clipName;
    }

    public override void Initialize() {
        if (!animator)
            animator = GetComponent<ContentAnimator>();
        base.Initialize();
    }

    public override bool IsComplete() {
        return isComplete;
    }

    public override void Launch() {
        // Fetches the animator lazily, so Launch works even if Initialize was never called.
        if (!animator)
            Initialize();
        StartCoroutine(Logic());
    }

    protected virtual IEnumerator Logic() {
        animator.Play(clipName);
        if (gravityLocker)
            ISlotContent.gravityLockers.Add(this);
        // The first IsPlaying check comes at least 0.1 s after Play.
        yield return new WaitForSeconds(0.1f);
        while (animator.IsPlaying())
            yield return null;
        onReach();
        // onReach has already fired, but the gravity lock and the incomplete state last through
        // this extra delay.
        yield return new WaitForSeconds(aniAfterDelay);
        ISlotContent.gravityLockers.Remove(this);
        isComplete = true;
    }
}
