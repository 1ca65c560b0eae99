/*
 * Places lifebuoy chips on random slots during a flood-goal level as a Move reaction. React stops
 * early if a lifebuoy already sits on a matchable slot or the cached goal is complete, otherwise
 * it adds chips and returns Gravity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class SodaGoalReaction : Reaction

{
	private FloodGoal fGoal;
	public override void MyInital()
	{
		Debug.Log("MyInital      SodaGoalReaction " );
		// Null when no FloodGoal is live.
		fGoal = ILiveContent.GetAll<FloodGoal>().FirstOrDefault();
	}
	public override int GetPriority()
	{
		return 0;
	}
	
	public override bool IsSuitable()
	{
		return SessionInfo.current.IsLevelGoal<FloodGoal>() && !FloodGoal.isSkipCreateLifeBuoy;
	}
	
	public override ReactionType GetReactionType()
	{
		return ReactionType.Move;
	}
	
	public override IEnumerator React()
	{
		Debug.Log("SodaGoalReaction  React 11");
		if (ILiveContent.Contains<LifeBuoyChip>(x => x.slot.IsMatchable))
		{
			yield break;
		}
		if (fGoal && fGoal.IsComplete())
		{
			yield break;
		}
		// Candidates are matchable slots holding a SimpleChip, at row FloodGoal.Count or above.
		IEnumerable<Slot> candidates = (from x in from y in Slot.allActive
			where y.Value.IsMatchable && y.Value.GetCurrentContent() is SimpleChip
			select y.Value
		where x.position.y >= FloodGoal.Count
		select x);
		List<Slot> ltarget = new List<Slot>();
		if (candidates.Count() > 0)
		{
			// Picks at most two: 5 candidates with 1 remaining gives one.
			ltarget = candidates.PickRandom(Mathf.Min(candidates.Count(), fGoal.GetRemainCount(), 2)).ToList();
			
		}
		
		for (int i = 0; i < ltarget.Count; i++)
		{
			MonoBehaviourAssistant<FieldAssistant>.main.Add<LifeBuoyChip>(ltarget[i], ItemColor.Unknown);
			// Adds the chips 0.1 seconds apart.
			yield return new WaitForSeconds(0.1f);
		}
		Debug.Log("SodaGoalReaction  React  222");
		yield return ReactionResult.Gravity;
	}
}
