/*
 * Clears ingredient chips from matchable ingredient-holder slots as a match reaction, on levels
 * whose goal is ingredients. MyInital caches the holders and the active flag that React reads, so
 * it must run first. React waits briefly, hits each filled holder's chip, then yields
 * GravityAndRepeate.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class IngredientReaction : Reaction
{
    bool isActive = false;
    WaitForSeconds wfs;
    public override void MyInital()
    {
        wfs = new WaitForSeconds(0.1f);
        all.Clear();
        all = ILiveContent.GetAll<IngredientHolder>(null, null);
        // With no holders on the board, React ends at once.
        isActive = all.Count > 0;
        Debug.Log("MyInital      IngredientReaction " + isActive);
    }
    List<IngredientHolder> all = new List<IngredientHolder>();
    public override int GetPriority()
    {
        return int.MinValue;
    }
    public override bool IsSuitable()
    {
        return SessionInfo.current.IsLevelGoal<IngredientsGoal>();
    }
    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }
    public override IEnumerator React()
    {
        if (!isActive)
            yield break;
        yield return wfs;
        IngredientChip.lastDestroyDate = 0;
        // ToList captures the filled holders before any hit changes a slot's chip.
        var filledHolders = all.Where(x => x.slot.IsMatchable && x.slot.chip != null && x.slot.chip is IngredientChip).ToList();
        if (filledHolders.Count == 0)
            yield break;
        HitContext context = new HitContext(HitReason.Reaction, Side.none);
        for (int i = 0; i < filledHolders.Count; i++)
        {
            filledHolders[i].GetAnimation();
            filledHolders[i].slot.chip.Hit(context, false);
        }
        yield return ReactionResult.GravityAndRepeate;

        yield return new WaitForSeconds(1);
    }
}
