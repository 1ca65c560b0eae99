/*
 * Runs the match-phase reaction for the egg blocks. It gathers every matchable egg's same-colour
 * neighbour slots into one shared list and lets the eggs pick targets in random order. It waits
 * until all their hit coroutines finish, then advances the rule's matchDate and returns
 * GravityAndRepeate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class MyEggNearReactionBlockReaction : Reaction
{
	
	public override void MyInital()
	{}
	
	public override int GetPriority()
	{
		return 110;
	}
	
	public override ReactionType GetReactionType()
	{
		return ReactionType.Match;
	}
	
	public override bool IsSuitable()
	{
		return ILiveContent.Contains<MyEggNearReactionBlock>(null, null);
	}
	
	public override IEnumerator React()
	{
		Debug.Log("MyEggNearReactionBlockReaction  React ");

		
		if (MyEggNearReactionBlock.all.Count <= 0)
		{
			yield break;
		}


		List<MyEggNearReactionBlock> blocks = MyEggNearReactionBlock.all.Where(x => x.slot.IsMatchable).ToList();
		if (blocks.Count <= 0)
		{
			yield break;
		}

		List<Slot> matchSlots = blocks.SelectMany(x=>x.GetMatchNearSlot().Where(y => y != null && y.IsMatchable)).Distinct().ToList();
		if (matchSlots.Count <= 0)
		{
			Debug.Log("MyNearReactionBlockReaction     매치되는 슬롯이 하나도 없다  ");
			yield break;
		}
		
		blocks.Shuffle();

		for (int i = 0; i < blocks.Count; i++)
		{ 
			blocks[i].Reaction(matchSlots);
		}

		while (MyEggNearReactionBlock.ReactionCount > 0) yield return null;
		
		yield return new WaitForSeconds(0.1f);
		
		// Advancing matchDate lets each egg's CanHit accept one more count in the next wave.
		SessionInfo.current.rule.matchDate++;
		
		yield return ReactionResult.GravityAndRepeate;
	}
}
