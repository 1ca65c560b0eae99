/*
 * Reaction at priority 80 that runs every wizard passing CheckAllMatchableSlots concurrently over
 * one shared list of matchable slots.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MyBigChangeContentWizardReaction : Reaction
{
    public override void MyInital()
    {
    }

    public override int GetPriority()
    {
        return 80;
    }

    // 타입 //
    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    // 리액션 필요여부 //
    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyBigChangeContentWizard>();
    }

    /// <summary>
    /// Each wizard runs as its own coroutine, and its callback decrements count; the loop waits
    /// until every started wizard has reported back. The targets list is shared, so any change one
    /// wizard makes to it is seen by the others.
    /// </summary>
    public override IEnumerator React()
    {
        Debug.Log("MyBigChangeContentWizardReaction  React ");
        if (MyBigChangeContentWizard.all.Count <= 0)
            yield break;

        var targets = new List<Slot>(
            Slot.allActive.Values.Where(x => x.IsMatchable));
        int count = 0;
        var bigs = MyBigChangeContentWizard.all.Where(x => x.CheckAllMatchableSlots()).ToList();
        for (int i = 0; i < bigs.Count; i++)
        {
            count++;
            bigs[i].StartCoroutine(
                bigs[i].ICheckAndReaction(targets, false, () =>
                {
                    count--;
                }));
        }
        while (count > 0)
            yield return null;
    }
}
