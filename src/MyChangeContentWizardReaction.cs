/*
 * A move-type reaction with priority 100 that applies whenever a wizard is live. It gives the
 * wizards on matchable slots a non-forced turn, passing them one shared list of matchable slots,
 * and finishes once every wizard has called back.
 */
using System;
using System.Collections;
using System.Linq;
using Yurowm.GameCore;

public class MyChangeContentWizardReaction : Reaction
{
    public override void MyInital()
    {
    }

    public override int GetPriority()
    {
        return 100;
    }

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyChangeContentWizard>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        if (MyChangeContentWizard.all.Count <= 0)
            yield break;
        
        var allTargets = Slot.allActive.Values.Where(x => x.IsMatchable).ToList();
        // Counts the running wizards; each completion callback lowers it, and the loop below waits
        // for zero.
        var count = 0;

        var all = MyChangeContentWizard.all.Where(x => x.slot.IsMatchable).ToList();
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].slot.IsMatchable)
            {
                count += 1;
                all[i].StartCoroutine(all[i].ICheckAndReaction(allTargets, false, () => { count -= 1; }));    
            }
        }

        while (count > 0)
            yield return null;
    }
}
