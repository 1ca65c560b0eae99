/*
 * Pooled effect that flies from a start point to a target with DOTween. Call SetTweenInfo or
 * SetTarget before Play to set positions, time and ease. Logic plays the OnAwake sound and
 * animation, runs BeforeLogic, and tweens X and Y to targetPosition. It then fires onReach and
 * onReachCoroutine, runs Death, waits for the animator, and sets isComplete so MyIEffect can
 * return the object to the pool.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Juiceness
/// </summary>
public abstract class MyStrikeEffect : MyIEffect, ISounded, IAnimated
{
    public bool isComplete;
    public System.Action onReach = delegate { };
    public IEnumerator onReachCoroutine=null;
    protected Transform target;

    protected Vector3 targetPosition = Vector3.zero;

    protected Vector3 startPosition;
    protected Vector3 startPos = Vector3.zero;

    protected float tweenTime;

    protected Ease tweenType;


    public override bool IsComplete()
    {
        return isComplete;
    }

    /// <summary>
    /// Positions are copied at call time, so later movement of start or target does not change this
    /// flight.
    /// </summary>
    public void SetTweenInfo(Transform start, Transform target, float tweenTime, Ease tweenType)
    {
        this.target = target;
        this.targetPosition = target.position;
        this.startPos = start.position;
        this.tweenType = tweenType;
        this.tweenTime = tweenTime;
    }

    public void SetTarget(Vector3 start, Vector3 target, float tweenTime, Ease tweenType = Ease.Unset)
    {
        targetPosition = target;
        startPos = start;
        // Ease.Unset, the default, picks a random ease for this flight.
        if (tweenType == Ease.Unset)
            this.tweenType = MyGameAssistant.GetRandomEase();
        else
            this.tweenType = tweenType;
        this.tweenTime = tweenTime;
    }

    public override void BeforeLauch()
    {
        // Reset on each Play so a reused object is not killed at once by a flag left true from its
        // last run.
        isComplete = false;
    }

    public override void Launch()
    {
        StartCoroutine(Logic());
    }

    protected virtual IEnumerator BeforeLogic(Vector3 startPos)
    {
        transform.localScale = Vector3.one;
        transform.position = startPos;
        yield return null;
    }

    IEnumerator Logic()
    {
        if (sound)
            sound.Play("OnAwake");
        if (animator)
            animator.Play("OnAwake");
        yield return StartCoroutine(BeforeLogic(startPos));

        // A child named OnAwake is moved to this object's parent and shown, so it stays behind
        // while the effect flies; once moved, later runs on this object no longer find it.
        Transform trans = transform.Find("OnAwake");
        if (trans)
        {
            trans.SetParent(transform.parent);
            trans.gameObject.SetActive(true);
        }

        startPosition = transform.position;

        bool isWait = true;
        DoTween(() => { isWait = false; });

        // Waits the full tween time, then polls isWait in case the tweens have not finished yet.
        yield return new WaitForSeconds(tweenTime);
    
        while (isWait)
        {
            yield return 0;
        }

        trans = transform.Find("OnDeath");
        if (trans)
        {
            trans.SetParent(transform.parent);
            trans.gameObject.SetActive(true);
        }

        if (sound)
            sound.Play("OnDeath");
        if (animator)
            animator.Play("OnDeath");

        onReach.Invoke();

        if(onReachCoroutine != null)
        {
            yield return StartCoroutine(onReachCoroutine);
        }

        yield return StartCoroutine(Death());

        //เพื่อป้องกันการ Hide item ก่อนที่อนิเมชั่นจะเล่นเสร็จ
        while (animator && animator.IsPlaying())
        {
            yield return 0;
        }

        isComplete = true;

    }

    public IEnumerator GetSoundNames()
    {
        yield return "OnAwake";
        yield return "OnDeath";
    }

    public IEnumerator GetAnimationNames()
    {
        yield return "OnAwake";
        yield return "OnDeath";
    }

    public virtual IEnumerator Death()
    {
        yield break;
    }

    public virtual void DoTween(Action action)
    {
        // Both tweens call action, and the first to finish ends the wait in Logic; Z is left
        // unchanged.
        transform.DOMoveX(targetPosition.x, tweenTime, false).SetEase(tweenType).OnComplete(() => { action.Invoke(); });
        transform.DOMoveY(targetPosition.y, tweenTime, false).SetEase(tweenType).OnComplete(() => { action.Invoke(); });
    }
}
