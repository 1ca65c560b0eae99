/*
 * On each turn, drives the guarded-slot modifiers that sit on active slots. It then waits for
 * their tweens, recalculates falling slots and asks for gravity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MySlotActiveModifierReaction : Reaction
{
	readonly int AllActiveCount = 5;

	bool isActive;
	WaitForSeconds wfs;

	bool isAllActiveCount;

	public override void MyInital()
	{
		wfs = new WaitForSeconds(0.05f);
		// Checked only once, here, so modifiers registered after setup do not wake this reaction.
		isActive = MySlotActiveModifier.all.Count > 0;
		isAllActiveCount = false;
	}

	public override int GetPriority()
	{
		return 10001;
	}

	public override bool IsSuitable()
	{
		return ILiveContent.Contains<MySlotActiveModifier>();
	}

	public override ReactionType GetReactionType()
	{
		return ReactionType.Move;
	}

	public override IEnumerator React()
	{
		Debug.Log("MySlotActiveModifierReaction  React ");
		if(!isActive)
			yield break;
		if(isAllActiveCount){
			yield break;
		}
		// Once the moves count is five or less, this pass opens every guarded slot and later
		// passes return at once, so turn-based toggling stops.
		if(SessionInfo.current.GetMovesCount() <= AllActiveCount){
			isAllActiveCount = true;
		}
		List<MySlotActiveModifier> activeAll = MySlotActiveModifier.all.Where(x=>x.slot.isActiveSlot).ToList();
		if(activeAll.Count <= 0)
			yield break;
		for(int i = 0 ; i < activeAll.Count ; i++){
			if(isAllActiveCount){
				activeAll[i].SetActiveState();
			}else{
				activeAll[i].Reaction();
			}
		}
		// No result is returned when no modifier started a tween.
		if(activeAll.Count(x=>x.isProcessing) > 0){
			while(activeAll.Count(x=>x.isProcessing) > 0){
				yield return null;
			}
			yield return wfs;
			Slot.AllCulculateFallingSlot();
			yield return wfs;
			yield return ReactionResult.Gravity;
		}
	}
}
