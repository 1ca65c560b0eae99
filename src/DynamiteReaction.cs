/*
 * A move-type reaction with priority 200 that lowers the layer of each dynamite on a matchable
 * slot. Once any dynamite reaches zero, it burns moves until none remain, detonates those
 * dynamites and asks for gravity.
 */
using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;

public class DynamiteReaction : Reaction
{
    public override void MyInital()
    {

    }

    public override int GetPriority()
    {
        return 200;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        var dynamites = ILiveContent.GetAll<Dynamite>(x => x.slot.IsMatchable);
        if (dynamites.Count == 0) yield break;
        var exprodeDynamites = new List<Dynamite>();
        foreach (var d in dynamites)
        {
            // Each pass lowers the layer by one and reports it, so a dynamite at layer 1 drops to
            // 0 and is queued.
            d.layer--;
            d.OnChangeLayer(d.layer);
            if (d.layer <= 0)
            {
                exprodeDynamites.Add(d);
            }
        }
        if (exprodeDynamites.Count == 0) yield break;
        // Moves are burned before any explosion, repeating while GetMovesCount stays above zero.
        while (SessionInfo.current.GetMovesCount() > 0)
            SessionInfo.current.BurnMove(MyComboPower.Combo.None);

        foreach (var d in exprodeDynamites)
        {
            d.Explosion();
        }
        yield return ReactionResult.Gravity;
    }
}
