/*
 * A match-phase reaction that removes ingredient chips standing on destroy holders. MyInital
 * caches the live holders and marks the reaction active only if at least one exists. React waits
 * 0.1 s, then kills the IngredientChip on every holder whose slot is matchable, playing each
 * holder's Get animation. It then advances the rule's matchDate and asks for gravity and another
 * pass.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyIngredientDestroyHolderReaction : Reaction
{
    private bool isActive = false;
    List<MyIngredientDestroyHolder> all = new List<MyIngredientDestroyHolder>();

    /// <summary>
    /// Cached in MyInital and reused on every React call.
    /// </summary>
    WaitForSeconds wfs;
    public override void MyInital()
    {
        wfs=new WaitForSeconds(0.1f);
        all.Clear();
        // The holder list is a snapshot taken here; holders added later are not seen by React.
        all = ILiveContent.GetAll<MyIngredientDestroyHolder>();

        isActive = all.Count > 0;
    }

    public override int GetPriority()
    {
        return -100;
    }

    public override bool IsSuitable()
    {
        return SessionInfo.current.IsLevelGoal<IngredientsGoal>()
            && ILiveContent.Contains<MyIngredientDestroyHolder>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Match;
    }

    public override IEnumerator React()
    {
     
        if (!isActive)
        {
            yield break;
        }

        yield return wfs;

        IngredientChip.lastDestroyDate = 0;

        // Holders on unmatchable slots or with no IngredientChip are skipped; if none qualify,
        // nothing is yielded.
        List<MyIngredientDestroyHolder> gets = all.Where(x =>  x.slot.IsMatchable &&x.slot.chip!=null&& x.slot.chip is IngredientChip).ToList();

        if (gets.Count == 0)
            yield break;

        for (int i = 0; i < gets.Count; i++)
        {
            
            gets[i].GetAnimation();
            gets[i].slot.chip.Kill();

        }
   
        // Advanced once per batch, however many chips were collected.
        SessionInfo.current.rule.matchDate++;

        yield return ReactionResult.GravityAndRepeate;

        // Runs only if the caller resumes the enumerator after the GravityAndRepeate result.
        yield return new WaitForSeconds(1f);
    }
}
