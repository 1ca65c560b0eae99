/*
 * Runs as a match reaction when MyColorChangeBucket is in the live content, draining the buckets
 * queued in MyColorChangeBucket.listTriggerdBucket. React stores matchable active slots in the
 * static alSlot and calls ChangeColor on each queued bucket, highest position.y first, 0.1 seconds
 * apart. It waits for every completion callback, then clears the queue and alSlot, increments
 * matchDate and yields Gravity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Solsalor.GameCore;

public class MyColorChangeBucketReaction : Reaction {
    public static List<Slot> alSlot = new List<Slot>();
    
    WaitForSeconds wfs;

    public override void MyInital()
    {
        // Clearing here keeps triggers queued before initialisation from being processed.
        MyColorChangeBucket.listTriggerdBucket.Clear();
        wfs = new WaitForSeconds(0.1f);
    }

    public override int GetPriority() {
        return 99;
    }

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyColorChangeBucket>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }

    public override IEnumerator React() {
        if (MyColorChangeBucket.listTriggerdBucket.Count > 0)
        {
            alSlot = Slot.allActive.Where(x => x.Value.IsMatchable).Select(y => y.Value).ToList();
            MyColorChangeBucket.listTriggerdBucket.Sort((x, y) => y.slot.position.y.CompareTo(x.slot.position.y));
            // Each ChangeColor callback decrements this counter, and the loop below polls once per
            // frame until it reaches zero.
            int waitcount = MyColorChangeBucket.listTriggerdBucket.Count;
            for (var i = 0; i < MyColorChangeBucket.listTriggerdBucket.Count; i++)
            {
                MyColorChangeBucket.listTriggerdBucket[i].ChangeColor(() => { waitcount--; });
                yield return wfs;
            }
            while (waitcount > 0)
            {
                yield return null;
            }

            MyColorChangeBucket.listTriggerdBucket.Clear();
            alSlot.Clear();
            SessionInfo.current.rule.matchDate++;
            yield return ReactionResult.Gravity;
        }
    }
}
