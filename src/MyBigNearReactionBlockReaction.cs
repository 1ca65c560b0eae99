/*
 * One match-type reaction step with priority 120, suitable while this block type is live on the
 * field. It collects blocks, builds one shared list of their matching neighbor slots, and shuffles
 * the blocks so the claiming order varies. Each block claims one slot, then the step waits for
 * every animation. It pauses 0.1 seconds, advances matchDate and asks for gravity and a repeat.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Linq;
using MyUtils;
using Yurowm.GameCore;

public class MyBigNearReactionBlockReaction : Reaction
{
    public override  void MyInital()
    {



        Debug.Log("MyInital      MyBigNearReactionBlockReaction ");
    }

    public override int GetPriority()
    {
        return 120;
    }

    public override bool IsSuitable()
    {
        return  ILiveContent.Contains<MyBigNearReactionBlock>(null, null);
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }

    public override IEnumerator React()
    {
        Debug.Log("MyBigNearReactionBlockReaction  React ");
        if ( MyBigNearReactionBlock.all.Count <= 0)
        {
            yield break;
        }

        var matchableBlocks = MyBigNearReactionBlock.all.Where(x => x.CheckAllMatchableSlots()).ToList();
        if (matchableBlocks.Count <= 0)
        {
            yield break;
        }


        // GetMatchNearSlot must run here, because Reaction reads the list it stores.
        var nearCheckSlots = matchableBlocks.SelectMany(x => x.GetMatchNearSlot().Where(y => y != null)).Distinct().ToList();
        if (nearCheckSlots.Count <= 0)
        {
            Debug.Log("MyNearReactionBlockReaction     매치되는 슬롯이 하나도 없다  ");
            yield break;
        }
        matchableBlocks.Shuffle();
        for (int i = 0; i < matchableBlocks.Count; i++)
        {
            matchableBlocks[i].Reaction(nearCheckSlots);

        }
        // Each block raises ReactionCount until its coroutine ends.
        while (MyBigNearReactionBlock.ReactionCount > 0)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        SessionInfo.current.rule.matchDate += 1;

        yield return ReactionResult.GravityAndRepeate;
    }
}
