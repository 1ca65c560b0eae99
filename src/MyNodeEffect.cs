/*
 * Strike effect that first scatters from the start point to a random point, then flies to the
 * target as MyStrikeEffect does, and waits at the end until its trail has faded.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Juiceness
/// </summary>
public class MyNodeEffect : MyStrikeEffect
{
    public FloatRange speedTime;
    public Vector3 offsetRange;

    private float scatterTime;
    Vector3 offsetPos;
    public override void BeforeLauch()
    {
        scatterTime = UnityEngine.Random.Range(speedTime.min, speedTime.max);
        // With offsetRange (2, 1, 0), x is drawn from -2 to 2 and y from -1 to 1; DOMoveX and
        // DOMoveY treat these as world coordinates.
        offsetPos = new Vector3(UnityEngine.Random.Range(-offsetRange.x, offsetRange.x), UnityEngine.Random.Range(-offsetRange.y, offsetRange.y), this.transform.localPosition.z);
        base.BeforeLauch();
    }

    protected override IEnumerator BeforeLogic(Vector3 startPos)
    {
        transform.localScale = Vector3.one;
        transform.position = startPos;
        bool isTween = true;
        // Only the X tween ends the wait; both tweens use scatterTime, and DOKill below stops
        // anything still running.
        transform.DOMoveX(offsetPos.x, scatterTime, false).SetEase(MyGameAssistant.GetRandomEase()).OnComplete(() => { isTween = false; });
        transform.DOMoveY(offsetPos.y, scatterTime, false).SetEase(MyGameAssistant.GetRandomEase());
        while (isTween)
        {
            yield return null;
        }
        transform.DOKill();
        yield return null;
    }

    public override IEnumerator Death()
    {
        if (trail)
            yield return new WaitForSeconds(trail.time);
    }

}
