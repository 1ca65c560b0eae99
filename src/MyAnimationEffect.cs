/*
 * Waits until the Animator state statName on layerName's layer finishes, then fires onReach, waits
 * aniAfterDelay seconds and reports itself complete. Initialize must run before Launch, because it
 * resolves layerIndex.
 */
using System;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;
using TMPro;

public class MyAnimationEffect : IEffect
{
    [SerializeField]
    string layerName = "Base Layer";
    [SerializeField]
    Animator anim;
    public bool gravityLocker;

    private bool isComplete;
    public Action onReach = delegate { };

    public float aniAfterDelay = 0;

    int layerIndex;

    [SerializeField]
    string statName;

    public override void Initialize()
    {
        layerIndex = anim.GetLayerIndex(layerName);

        base.Initialize();
    }

    public override bool IsComplete()
    {
        return isComplete;
    }

    public override void Launch()
    {
        StartCoroutine(Logic());
    }

    bool isPlaying()
    {
        // A looping state passes normalizedTime 1 after its first cycle, so the wait ends there.
        if (anim.GetCurrentAnimatorStateInfo(layerIndex).IsName(statName))
        {
            if (anim.GetCurrentAnimatorStateInfo(layerIndex).normalizedTime < 1)
            {
                return true;
            }
        }
        return false;
    }

    IEnumerator Logic()
    {
        if (gravityLocker)
            ISlotContent.gravityLockers.Add(this);

        // This gives the Animator time to enter statName; an immediate check could see another
        // state and end the wait at once.
        yield return new WaitForSeconds(0.1f);
        while (isPlaying())
        {
            yield return null;
        }
        onReach.Invoke();

        yield return new WaitForSeconds(aniAfterDelay);

        ISlotContent.gravityLockers.Remove(this);
        isComplete = true;
        yield break;
    }
}
