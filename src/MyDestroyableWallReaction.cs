/*
 * A match-phase reaction, suitable only while a MyDestroyableWall is live, that flushes the work
 * queued by RemoveWall. It recalculates falling for each queued slot, kills walls with no parts
 * left, clears the queue and yields a gravity result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyDestroyableWallReaction : Reaction
{
    public override void MyInital()
    {
      
    }

    public override int GetPriority()
    {
        return -999999;
    }
    
    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyDestroyableWall>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }
    public override IEnumerator React()
    {
        // An empty queue ends the reaction with no result, so no gravity is requested.
        if (MyDestroyableWall.lRequireCulculate.Count <= 0)
        {
            yield break;
        }
        for (int i = 0; i < MyDestroyableWall.lRequireCulculate.Count; i++)
        {
            // Each queued slot is recalculated before empty walls are detached.
            MyDestroyableWall.lRequireCulculate[i].CulculateFallingSlot();
        }
        for (int i = 0; i < MyDestroyableWall.all.Count; i++)
        {
            MyDestroyableWall.all[i].CheckandKill();
        }
        MyDestroyableWall.lRequireCulculate.Clear();


        yield return ReactionResult.Gravity;
    }
}
