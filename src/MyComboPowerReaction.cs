/*
 * A match reaction with priority 999 that applies while a MyComboPower instance exists, runs its
 * reward coroutine and then requests gravity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class MyComboPowerReaction : Reaction
{
    public override void MyInital()
    {
    }
    public override int GetPriority()
    {
        return 999;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }

    public override bool IsSuitable()
    {
        return MyComboPower.main;
    }

    public override IEnumerator React()
    {
        yield return MyComboPower.main.MakeReward();
        // Gravity is requested even when no reward ran.
        yield return ReactionResult.Gravity;
    }
}
