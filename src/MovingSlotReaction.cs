/*
 * A board reaction that shifts every movable moving-slot chain forward by one slot. Moving-slot
 * items in each slot go to the next slot, and the last slot's items wrap around to the first.
 * Items get BeforeMoving, each slot animates, and the coroutine waits until no slot reports
 * IsProcessMovingSlot. Then it re-links content, calls AfterMoving, recomputes falling where
 * needed, and gives ingredients a chance to react. It ends by returning ReactionResult.Gravity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;
public class MovingSlotReaction : Reaction
{
    bool isActive;
    WaitForSeconds wfs;
    public override void MyInital()
    {
        wfs = new WaitForSeconds(0.01f);
        // Checked once at init: if MyMovingSlot.main is set later, React still exits at once.
        isActive = MyMovingSlot.main != null;
    }

    public override int GetPriority()
    {
        return int.MaxValue - 1;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override bool IsSuitable()
    {
        return SessionInfo.current.design.extensions.Any(x => x.prefab is MyMovingSlot);
    }

    /// <summary>
    /// A slot is movable only if it is matchable and all of its content, other than
    /// IMyMovingSlotExclusive content, is an IMyMovingSlotItem that is not a lock item. For
    /// example, one plain non-item piece of content blocks the slot.
    /// </summary>
    bool CheckMovable(Slot slot)
    {
        if (slot.IsMatchable)
            return false == slot.Content().Where(x => x is IMyMovingSlotExclusive == false)
                .Any(x => x is IMyMovingSlotItem == false || (x as IMyMovingSlotItem).IsMovingSlotLockItem());

        return false;
    }

    public override IEnumerator React()
    {
        if (isActive == false)
            yield break;

        if (MyMovingSlot.lMovingSlotChain.Count <= 0)
            yield break;

        List<List<Slot>> movableChains = new List<List<Slot>>();
        
        foreach(var chain in MyMovingSlot.lMovingSlotChain)
        {
            // One blocked slot freezes its whole chain; other chains still move.
            bool isMovable = false == chain.Any(x=>false==CheckMovable(x) );
            if (isMovable)
                movableChains.Add(chain);
        }

        movableChains.ForEach(x =>
        {
            x.ForEach(y =>
            {
                y.Content().ForEach(z =>
                {
                    if (z is IMyMovingSlotItem)
                        (z as IMyMovingSlotItem).BeforeMoving();
                });
            });
        });

        movableChains.ForEach(x =>
        {
            x.ForEach(y =>
            {
                y.ActiveMovingSlot();
            });
        });

        // Waits briefly after starting the animations, before IsProcessMovingSlot is polled.
        yield return wfs;

        // The break makes this act as an if, so the "moving" sound plays at most once per
        // reaction.
        while (movableChains.Any(x=>x.Any(y=>y.IsProcessMovingSlot)))
        {
            MyMovingSlot.main.sound.Play("moving");
            break;
        }
        while (movableChains.Any(x => x.Any(y => y.IsProcessMovingSlot)))
        {
            yield return null;
        }

        foreach(var chain in movableChains)
        {
            if(chain.Count>0)
            { 
                // The last slot's items are detached first so they can wrap around to chain[0]
                // after the shift.
                var lastItems = chain[chain.Count - 1].Content().Where(x => x is IMyMovingSlotItem).ToList();
                for(int j=0;j<lastItems.Count;j++)
                {
                    lastItems[j].slot.DetachContent(lastItems[j]);
                    lastItems[j].slot = null;
                }
                // Working backwards stops items from moving twice. For chain A,B,C: C's items are
                // held aside, B's go to C, A's go to B, then the held items go to A.
                for (int i=chain.Count-2; i >= 0; i--)
                {
                    List<ISlotContent> childList = chain[i].Content().Where(x => x is IMyMovingSlotItem).ToList();
                    for (int j = 0; j < childList.Count; j++)
                    {
                        chain[i].DetachContent(childList[j]);
                        childList[j].slot = null;
                        chain[i + 1].AttachContent(childList[j]);
                        childList[j].slot = chain[i + 1];
                    }
                }
                for (int j = 0; j < lastItems.Count; j++)
                {
                    chain[0].AttachContent(lastItems[j]);
                    lastItems[j].slot = chain[0];
                }

            }
        }



        yield return null; // delay for falling


        movableChains.ForEach(x =>
        {
            x.ForEach(y =>
            {
                y.Content().ForEach(z =>
                {
                    if (z is IMyMovingSlotItem)
                        (z as IMyMovingSlotItem).AfterMoving();
                });
            });
        });

        // Falling paths are recomputed for all total-active slots only if some moved content
        // implements IMyRefreshCulculateFallingSlot.
        if (movableChains.SelectMany(x => x).SelectMany(x => x.Content()).Any(z => z is IMyRefreshCulculateFallingSlot))
        {
            Slot.allActive.Where(x => x.Value.isTotalActiveSlot).ForEach(x =>
            {
                x.Value.CulculateFallingSlot();
            });
        }

        yield return wfs;
        if(IngredientsGoal.IsActive)
        {
            var ingredients = ILiveContent.GetAll<IngredientChip>(isSuit: null);
            if (ingredients.Count > 0)
            {
                bool isIngredientReaction = false;
                for (int i = 0; i < ingredients.Count; i++)
                {
                    // The callback sets the flag if any ingredient reports true; one extra short
                    // wait follows in that case.
                    ingredients[i].CheckHolder(b => 
                    { 
                        if (b) 
                            isIngredientReaction = true; 
                    }, false);
                }
                if (isIngredientReaction)
                    yield return wfs;
            }
        }


        SessionInfo.current.rule.requireAddMatchReaction = true;


        yield return (ReactionResult.Gravity);

    }
}
