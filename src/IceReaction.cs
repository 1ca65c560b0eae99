/*
 * A move reaction that spreads ice to at most one slot per run and then asks for gravity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class IceReaction : Reaction {
	public override void MyInital() {
	}
	public override int GetPriority() {
		return 1;
	}
	public override ReactionType GetReactionType() {
		return ReactionType.Move;
	}
	public override IEnumerator React() {
		// If ice was crushed since the last run, the flag is reset and nothing spreads this time.
		if (Ice.crushed) {
			Ice.crushed = false;
			yield break;
		}

		List<Slot> icedSlots = Slot.allActive.Values.Where(x => x.IsMatchable && x.GetCurrentContent() is Ice).ToList();
		if (icedSlots.Count == 0)
			yield break;
		// Candidates are straight neighbours of iced slots that hold a chip, are matchable and
		// unblocked, hold no IMyInfectionExcept content and are not iced already.
		List<Slot> infectedSlots = icedSlots.SelectMany(x => x.nearSlot.Where(y => y.Key.IsStraight()).Select(z => z.Value)).Distinct().Where(x=>{
			if (x != null) {
				if(x.Content().Any(s=>s is IMyInfectionExcept) == false && x.IsMatchable && !x.block && x.chip && !icedSlots.Contains(x)) {
					return true;
				}
			}
			return false;
		}).ToList();

		if (infectedSlots.Count == 0)
			yield break;

		Slot target = infectedSlots.GetRandom();
		MonoBehaviourAssistant<FieldAssistant>.main.Add<Ice>(target.position, ItemColor.Unknown);
		yield return ReactionResult.Gravity;
	}
}
