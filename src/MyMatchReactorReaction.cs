/*
 * Spawns match reactors onto chips and fires them after each match pass. React adds the latest
 * player match count and the previous pass's reactor score to a running total, which is mirrored
 * on MatchReactorSpawner. Once that total reaches the design threshold and fewer than five
 * reactors exist, spawn effects fly from the spawner to random plain chips and drop reactors
 * there. Each reactor that finds two or more matching slots then runs a hit and a match, and what
 * it scores feeds the next pass's total. MyInital must run before React, since it creates the
 * spawner and caches the rule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class MyMatchReactorReaction : Reaction
{
	private int _totalMatchCount;

	private int requireMatchCount;

	private int reactorMatchCount;

	private MatchClickRule rule;

	private WaitForSeconds wfs;

	private List<Slot> lMatchingSlots;

	public static int MinMatchReactionCount = 4;

	public static int MaxMatchReactionCount = 60;

	private readonly int MaxReactor = 5;

	/// <summary>
	/// Setting the total also pushes it to the spawner, when one exists, so its counter follows
	/// every change, including the reset to zero.
	/// </summary>
	private int totalMatchCount
	{
		get
		{
			return this._totalMatchCount;
		}
		set
		{
			this._totalMatchCount = value;
			if (MatchReactorSpawner.main)
			{
				MatchReactorSpawner.main.ChangeCount(value);
			}
		}
	}

	public override void MyInital()
	{
		this.requireMatchCount = SessionInfo.current.design.requireMatchReactionCount;
		this.lMatchingSlots = new List<Slot>();
		MatchReactorSpawner matchReactorSpawner = Content.Emit<MatchReactorSpawner>(null);
		matchReactorSpawner.transform.SetParent(ObjectTag.GetFirst("RuleHelpers").transform);
		matchReactorSpawner.transform.Reset();
		this.rule = SessionInfo.current.rule as MatchClickRule;
		this.wfs = new WaitForSeconds (0.01f);
	}

	public override int GetPriority()
	{
		return int.MaxValue;
	}

	public override bool IsSuitable()
	{
		return SessionInfo.current.design.isActiveMatchReaction && SessionInfo.current.rule is MatchClickRule;
	}

	public override ReactionType GetReactionType()
	{
		return ReactionType.Match;
	}

	public override IEnumerator React()
	{
		int waitCount = 0;
		bool isSpawned = false;
		// reactorMatchCount still holds what reactors scored on the previous pass, so chain
		// reactions count towards the next spawn.
		this.totalMatchCount += MatchClickRule.MyMatchingCount + this.reactorMatchCount;
		if (this.requireMatchCount <= this.totalMatchCount && this.MaxReactor > MyMatchReactor.all.Count)
		{
			// Random.Range with ints excludes its top value. With 7 matches the roll is 0 to 6,
			// which halves to 0 to 3. A result of 0 spawns nothing and leaves the total in place
			// for the next pass.
			int spawnCount = Mathf.Min(3, UnityEngine.Random.Range(0, MatchClickRule.MyMatchingCount + this.reactorMatchCount) / 2);
			if (spawnCount > 0)
			{
				List<Slot> slots;
				int spawnWaitCount;
				isSpawned = true;
				this.totalMatchCount = 0;
				// Targets are matchable slots holding a SimpleChip whose slot has no reactor yet,
				// picked at random up to spawnCount.
				slots = Slot.allActive.Values.Where((Slot x) => x.IsMatchable && x.GetCurrentContent() is SimpleChip && !MyMatchReactor.all.Any((MyMatchReactor y) => y.parentChip.slot == x)).ToList().PickRandom(spawnCount).ToList ();
				spawnWaitCount =0;
				for (int i = 0; i < slots.Count; i++) {
					MatchReactorSpawnEffect spawnEffect;
					MyMatchReactor prefab;
					spawnEffect = Content.Emit<MatchReactorSpawnEffect>();
					if (spawnEffect) {
						Slot slot;
						spawnWaitCount++;
						MatchReactorSpawner.main.TrySpawn(true);
						spawnEffect.transform.position = MatchReactorSpawner.main.spawnPos.position;
						slot = slots [i];
						spawnEffect.SetTarget(slot.transform);
						prefab = Content.GetPrefab<MyMatchReactor>((MyMatchReactor x) => true);
						spawnEffect.onReach = () =>
						{
							MonoBehaviourAssistant<FieldAssistant>.main.Add(prefab, slot, ItemColor.Unknown);
							spawnWaitCount--;
						};
						spawnEffect.Play();
						yield return this.wfs;
					}
				}
				// Each onReach callback decrements the counter after it adds its reactor, so the
				// pass holds here until every reactor is on the field.
				while (spawnWaitCount > 0) {
					yield return null;
				}
			}
			else
			{
				MatchReactorSpawner.main.TrySpawn(false);
			}
		}
		// Cleared once added to the total, so a later pass does not count the same matches again.
		MatchClickRule.MyMatchingCount = 0;
		if (MyMatchReactor.all.Count > 0)
		{
			List<MyMatchReactor> reactorAll;
			int index;
			waitCount = 0;
			this.reactorMatchCount = 0;
			reactorAll = new List<MyMatchReactor>(from x in MyMatchReactor.all
			where x.slot.IsMatchable
			select x);
			// Walks from the end. RemoveAll below can shrink the list, so the index is clamped
			// back into range on each step.
			index = reactorAll.Count - 1;
			while (index >= 0)
			{
				List<Slot> matchSlot;
				if (reactorAll.Count - 1 < index)
				{
					index = reactorAll.Count - 1;
				}
				if (reactorAll.Count > 0)
				{
					MyMatchReactor reactor = reactorAll [index];
					if (!(reactor == null || reactor.destroying || reactor.parentChip == null)) {
						matchSlot = new List<Slot>();
						this.rule.MyMatcher(matchSlot, reactor.parentChip.slot);
						if (matchSlot.Count >= 2) {
							// HitReaction
							waitCount++;
							// Reactors caught in this match are dropped so they are not fired on
							// their own later in the same pass.
							reactorAll.RemoveAll((MyMatchReactor x) => matchSlot.Contains(x.slot));
							Slot reactorSlot;
							int maxValue;
							reactorSlot = reactor.parentChip.slot;
							maxValue = Mathf.CeilToInt(matchSlot.Count * 0.5f);
							// Scores half the matched slots, rounded up, with a 10% chance of a
							// bonus. With 5 slots, maxValue is 3 and the bonus is 1 to 26.
							this.reactorMatchCount += maxValue + ((UnityEngine.Random.value > 0.9f) ? UnityEngine.Random.Range (1, maxValue * 9) : 0);
							reactor.HitReaction(() =>
							{
								this.rule.MyMatch(reactorSlot, matchSlot, () => waitCount--);
							});
							yield return this.wfs;
						}
					}
				}
				index--;
			}
		}
		else
		{
			this.reactorMatchCount = 0;
			yield break;
		}
		while (waitCount > 0) {
			yield return null;
		}
		// Any reactor score or newly spawned reactor asks for gravity and another round of
		// reactions.
		if (this.reactorMatchCount > 0 || isSpawned)
		{
			SessionInfo.current.rule.matchDate += 1;
			yield return ReactionResult.GravityAndRepeate;
		}
		else
		{
			yield return ReactionResult.Complete;
		}
	}
}
