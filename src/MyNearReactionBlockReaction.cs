/*
 * Runs the match-phase step for all near-reaction blocks. It gathers the matching neighbours of
 * blocks on matchable slots and lets each block, in shuffled order, claim one. It then waits for
 * every strike to end before bumping the match counter and requesting gravity and a repeat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class MyNearReactionBlockReaction : Reaction
{
    public override void MyInital()
    {
    }

    public override int GetPriority() => 111;
    public override ReactionType GetReactionType() => ReactionType.Match;

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyNearReactionBlock>();
    }

    public override IEnumerator React()
    {
        if (MyNearReactionBlock.all.Count <= 0) yield break;
        var blocks = MyNearReactionBlock.all.Where(x => x.slot.IsMatchable).ToList();

        if (blocks.Count <= 0) yield break;

        // GetMatchNearSlot also fills the per-block list that Reaction reads.
        var matchSlots = blocks.SelectMany(x => x.GetMatchNearSlot().Where(y => y != null && y.IsMatchable))
            .Distinct().ToList();


        var count = matchSlots.Count;
        if (count <= 0) yield break;

        blocks.Shuffle();

        for (int i = 0; i < blocks.Count; i++) blocks[i].Reaction(matchSlots);

        // Reaches zero once every started strike has cleared its flag.
        while (MyNearReactionBlock.ReactionCount >0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        SessionInfo.current.rule.matchDate++;
        yield return ReactionResult.GravityAndRepeate;
    }
}
