/*
 * Base for pooled effects. Play clears the trail, calls BeforeLauch and then Launch, and starts
 * KillTimer. KillTimer checks IsComplete once per frame and, once it is true, returns the object
 * to the pool through Kill.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public abstract class MyIEffect : MySpawnPoolEffect
{
    protected ContentSound sound;
    protected ContentAnimator animator;
    protected TrailRenderer trail;

    public abstract bool IsComplete();

    public abstract void Launch();

    public abstract void BeforeLauch();

    protected override void OnAwake()
    {
        sound = GetComponent<ContentSound>();
        animator = GetComponent<ContentAnimator>();
        trail = GetComponent<TrailRenderer>();
        base.OnAwake();
    }

    public void Play()
    {
        // Clears trail points left over from this object's previous use in the pool.
        if (trail)
            trail.Clear();

        BeforeLauch();
        Launch();

        StartCoroutine(KillTimer());
    }

    IEnumerator KillTimer()
    {
        while (!IsComplete())
        {
            yield return 0;
        }
        Kill();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        transform.Reset();
    }

}
