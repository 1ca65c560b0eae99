/*
 * A move-phase reaction that spreads clouds across the board. MyInital raises MyCloud.crushed,
 * caches the live cloud count and finds the collection goal whose target is a cloud. While crushed
 * is set, React only clears it and returns without spreading. Otherwise React collects the active
 * slots that hold a cloud, picks one random matchable straight neighbour that is not already
 * clouded, adds a new MyCloud there and adds one to the goal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyCloudReaction : Reaction
{
    CollectionGoal cGoal;
    bool isAntigravitationMode;
    int curCount;

    public override void MyInital()
    {
        MyCloud.crushed = true;
        isAntigravitationMode = SessionInfo.current.isAntigravitationMode;
        curCount = MyCloud.all.Count;

       // Null when no collection goal targets clouds; React then still adds the cloud but counts
       // nothing.
       cGoal= ILiveContent.GetAll<CollectionGoal>().FirstOrDefault(x => x.target is MyCloud);

    }
    public override int GetPriority()
    {
        return 10000;
    }
    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }
    public override IEnumerator React()
    {
        if (MyCloud.all.Count <= 0)
        {
            yield break;
        }
        if (MyCloud.crushed)
        {
            MyCloud.crushed = false;
            yield break;
        }
        List<Slot> cloudSlot = Slot.allActive.Values.Where(x => x.isTotalActiveSlot&&x.Content().Any(y => y is MyCloud)).ToList();
        if (cloudSlot.Count == 0) yield break;
        // Candidates are straight neighbours of cloud slots, deduplicated, that are matchable, not
        // clouded themselves, hold at least one content item and hold no IMyInfectionExcept
        // content.
        List<Slot> candidates = cloudSlot.SelectMany(x => x.nearSlot.Where(y => y.Key.IsStraight()).Select(z => z.Value)).Distinct().Where(x => x != null && x.IsMatchable&&!cloudSlot.Contains(x)&&(x.Content().Count()>0&&!x.Content().Any(y => y is IMyInfectionExcept))).ToList();
        if (candidates.Count == 0) yield break;
        Slot target = candidates.GetRandom();
        FieldAssistant.main.Add<MyCloud>(target.position,ItemColor.Unknown);
        if (cGoal) cGoal.AddCount(1);

    }
}
