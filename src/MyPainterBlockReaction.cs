/*
 * Runs after painter blocks lose layers. It counts flagged painters on matchable slots and clears
 * their flags, then builds a chain of coloured board slots sized by that count. Rockets then
 * repaint each chosen slot with one random session colour, and the step waits until all have
 * landed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class MyPainterBlockReaction : Reaction
{
    private int MultiplyCount = 3;

    public override void MyInital() {}

    public override int GetPriority() => 10;

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyPainterBlock>();
    }

    public override ReactionType GetReactionType() => ReactionType.Move;

    public override IEnumerator React()
    {
        Debug.Log("MyPainterBlockReaction  React ");
        if (MyPainterBlock.all.Count <= 0) yield break;
        var painters = MyPainterBlock.all.Where(x => x.slot.IsMatchable).ToList();

        if (painters.Count <= 0) yield break;
        // Only painters on matchable slots are counted and reset.
        var reactionCount =
            painters.Count(x => x.slot.IsMatchable && x.isReactionTarget);

        painters.ForEach(x => x.isReactionTarget = false);

        if (reactionCount <= 0) yield break;


        // Three times the square of the count: one flagged painter gives 3 slots, two give 12.
        var multiply = MultiplyCount * reactionCount * reactionCount;
        var tSlots = Slot.allActive.Values
            .Where(x => x.isTotalActiveSlot && x.color.IsPhysicalColor()).ToList();
        
         List<Slot> targets = new List<Slot>();
         
        // Each next slot is a random unclaimed neighbour of the last one added, or any unclaimed
        // slot when none is nearby, until the count is used up or no slot remains.
        var target = tSlots.GetRandom();
        tSlots.Remove(target);
        targets.Add(target);
        multiply--;
        for (;multiply > 0&&tSlots.Count>0; multiply--)
        {
            target = targets.Last();

              var neighbours = target.nearSlot.Values.Where(x => x!=null&&x.isTotalActiveSlot&&tSlots.Contains(x) )
                .ToList();

             if (neighbours.Count == 0)
             {
                 target = tSlots.GetRandom();
             }
             else
             {
                 target = neighbours.GetRandom();
             }
            tSlots.Remove(target);
            targets.Add(target);
        }


        var color = SessionInfo.current.colorMask.Values.GetRandom();

        var wfs = new WaitForSeconds(0.07f);
        yield return wfs;

        // A copy is iterated because each arrival removes its slot from targets, and the final
        // loop waits for that list to empty.
        foreach (var t in targets.ToArray())
        {
            var effect = Content.Emit<RocketEffect>(MonoBehaviourAssistant<MyGameAssistant>.main.painterBlockRocketEffect);
            effect.transform.position = ObjectTag.GetFirst("BottomDeep").transform.position;
            effect.Repaint(color);
            effect.SetTarget(t.transform);
            Slot slot = t;
            effect.onReach += () =>
            {
                slot.Repaint(color);
                AudioAssistant.Shot("WeedCrush");
                targets.Remove(slot);
            };
           
            effect.Play();
            yield return wfs;
        }

        while (targets.Count>0) yield return null;
    }
}
