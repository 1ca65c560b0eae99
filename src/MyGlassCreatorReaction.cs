/*
 * Reaction that, when any MyGlassCreator is live, runs MyGlassCreator.ReactionAll without forcing,
 * so each creator advances its cooldown and spawns Glass when ready.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyGlassCreatorReaction : Reaction
{
    
    public override void MyInital ()
    {
    }

    public override int GetPriority()
    {
        return 111;
    }

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyGlassCreator>(null);
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        Debug.Log("MyGlassCreatorReaction  React ");
        if (MyGlassCreator.all.Count <= 0)
        {
            yield break;
        }

        // Skips the pass when no creator stands on a matchable slot.
        if (MyGlassCreator.all.Where((x) => x.slot.IsMatchable).Count() <= 0)
        {
            yield break;
        }

        

        yield return MyGlassCreator.ReactionAll(false);
    }
}
