/*
 * A turn reaction with priority -9999 that runs while any MyHealer is live. On every third turn
 * that finds a healer on a matchable slot, it lets one random healer heal damaged blocks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyHealerReaction : Reaction
{
    private int WaitTurnCount = 2;
    private int curCount = 0;

    public override void MyInital()
    {
    }

    public override int GetPriority()
    {
        return -9999;
    }

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyHealer>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        Debug.Log("MyHealerReaction  React ");

        if (MyHealer.all.Count <= 0)
        {
            yield break;
        }

        var healers = MyHealer.all.Where(x => { return x.slot.IsMatchable; }).ToList();

        if (healers.Count <= 0)
        {
            yield break;
        }

        Debug.Log("MyHealerReaction  리액션 시작  " + curCount);

        // curCount counts eligible turns. With WaitTurnCount 2, turns 1 and 2 exit early, and turn
        // 3 resets the count and heals.
        curCount++;
        if (WaitTurnCount >= curCount)
        {
            yield break;
        }

        curCount = 0;

        MyHealer healer = healers.GetRandom();

        if (healer == null)
        {
            yield break;
        }

        Debug.Log("MyHealerReaction  리액션 시작 22  " + curCount);


        yield return healer.ICheckAndReaction();

    }
}
