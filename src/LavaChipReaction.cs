/*
 * Spreads lava by one cell per pass. Unless a crush was flagged, it picks a random matchable,
 * unblocked slot next to a matchable lava slot whose chip is destroyable, is not an ingredient and
 * is not already lava. It kills that chip, waits a frame, places a new lava chip there and then
 * asks for gravity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;

public class LavaChipReaction : Reaction 
{
	public override void MyInital()
	{
	}
	
	public override int GetPriority () {
		return int.MinValue + 2;
	}
	
	public override ReactionType GetReactionType () {
		return ReactionType.Move;
	}
	
	public override IEnumerator React () 
	{
		// A flagged crush clears the flag and skips spreading for this pass only.
		if (LavaChip.crushed) {
			LavaChip.crushed = false;
			yield break;
		}
		
		List<Slot> fireSlots = LavaChip.all.Where(x => x.slot.IsMatchable).Select(y => y.slot).ToList();
		if (fireSlots.Count == 0)
			yield break;
		
		List<Slot> freeSlots = fireSlots.SelectMany(x => x.nearStraightSlot.Where(y => y.Value != null && y.Value.IsMatchable).Select(z => z.Value))
										.Distinct()
										.Where(x => x != null && x.IsMatchable && x.block == false && x.chip && x.chip is IDestroyable && !(x.chip is IngredientChip) && !fireSlots.Contains(x))
										.ToList();
		if (freeSlots.Count == 0)
			yield break;
		
		Slot target = freeSlots.GetRandom();
		target.chip.Kill();
		
		yield return null;
		
		MonoBehaviourAssistant<FieldAssistant>.main.Add<LavaChip>(target.position, ItemColor.Unknown);
		
		yield return ReactionResult.Gravity;
	}
	
}
