/*
 * Reaction-pass hook that moves the jumping big blocks: it is suitable while any such block is
 * alive, runs at priority 200, and gathers the free matchable slots they may land on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;


public class BigJumpNMoveBlcokReaction : Reaction
{
    public override void MyInital()
    {
        UnityEngine.Debug.Log("MyInital      BigJumpNMoveBlcokReaction ");
    }
    public override int GetPriority()
    {
        return 200;
    }

    // 리액션 필요여부 //
    public override bool IsSuitable()
    {
        return ILiveContent.Contains<BigJumpNMoveBlcok>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    /// <summary>
    /// Skips when no block passes CheckAllMatchableSlots. Targets are active, matchable, non-moving
    /// slots holding no block, big object or modifier; after all blocks react in turn it returns
    /// Gravity.
    /// </summary>
    public override IEnumerator React()
    {
            
        if ((BigJumpNMoveBlcok.all.Count <= 0) ||
            (BigJumpNMoveBlcok.all.Count(x => x.CheckAllMatchableSlots()) == 0))
            yield break;

        var targets = Slot.allActive.Values.Where(x =>
                (x.IsMatchable && !x.isMovingSlot) &&
                (!x.Content().Any(y =>  (y is IBlock || y is IBigObject ||  y is IBigModifier || y is ISlotModifier))))
            .ToList();

        if (targets.Count <= 0)
        {
            UnityEngine.Debug.Log("BigJumpNMoveBlcokReaction  React 333 ");
            yield break;
        }
        
        yield return BigJumpNMoveBlcok.ReactionAll(false, targets);

        yield return ReactionResult.Gravity;
    }
}
