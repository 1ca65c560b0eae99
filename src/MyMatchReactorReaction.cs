using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Spawns match reactors once enough matches accumulate, then fires each reactor that has at least
/// two matching neighbours.
/// </summary>
public class MyMatchReactorReaction : Reaction
{
	private int _totalMatchCount;

	private int requireMatchCount;

	private int rMCount;

	private MatchClickRule rule;

	private WaitForSeconds wfs;

	private List<Slot> lMatchingSlots;

	public static int MinMatchReactionCount = 4;

	public static int MaxMatchReactionCount = 60;

	private readonly int MaxReactor = 5;

	/// <summary>
	/// Every write also pushes the new total to the spawner display, including the reset to zero.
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
			if ((bool)MatchReactorSpawner.main)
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
		// Reactor-triggered matches from the previous pass count toward the spawn threshold too.
		this.totalMatchCount += MatchClickRule.MyMatchingCount + this.rMCount;
		// Spawning stops once five reactors exist, even if the threshold is met.
		if (this.requireMatchCount <= this.totalMatchCount && this.MaxReactor > MyMatchReactor.all.Count)
		{
			// Spawns at most three; e.g. 9 matches gives a roll of 0..8, halved to 0..4, capped at
			// 3, so a small roll spawns nothing.
			int num = Mathf.Min(3, UnityEngine.Random.Range(0, MatchClickRule.MyMatchingCount + this.rMCount) / 2);
			if (num > 0)
			{
				List<Slot> slots;
				int wCount;
				isSpawned = true;
				this.totalMatchCount = 0;
				// Only matchable slots holding a simple chip and no reactor yet are candidates, so
				// two reactors never share a slot.
				slots = Slot.allActive.Values.Where((Slot x) => x.IsMatchable && x.GetCurrentContent() is SimpleChip && !MyMatchReactor.all.Any((MyMatchReactor y) => y.parentChip.slot == x)).ToList().PickRandom(num).ToList ();
				wCount =0;
				for (int i = 0; i < slots.Count; i++) {
					MatchReactorSpawnEffect miniCandy;
					MyMatchReactor prefab;
					miniCandy = Content.Emit<MatchReactorSpawnEffect>();
					if ((bool)miniCandy) {
						Slot slot;
						wCount++;
						MatchReactorSpawner.main.TrySpawn(true);
						miniCandy.transform.position = MatchReactorSpawner.main.spawnPos.position;
						slot = slots [i];
						miniCandy.SetTarget(slot.transform);
						prefab = Content.GetPrefab<MyMatchReactor>((MyMatchReactor x) => true);
						miniCandy.onReach = () =>
						{
							MonoBehaviourAssistant<FieldAssistant>.main.Add(prefab, slot, ItemColor.Unknown);
							// The wait below ends only after every effect has placed its reactor.
							wCount--;
						};
						miniCandy.Play();
						yield return this.wfs;
					}
				}
				while (wCount > 0) {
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
			int num2;
			waitCount = 0;
			this.rMCount = 0;
			reactorAll = new List<MyMatchReactor>(from x in MyMatchReactor.all
			where x.slot.IsMatchable
			select x);
			// Walks backwards because matched reactors are removed from the list while iterating;
			// the index is clamped after each removal.
			num2 = reactorAll.Count - 1;
			while (num2 >= 0)
			{
				List<Slot> matchSlot;
				Action hitReaction;
				if (reactorAll.Count - 1 < num2)
				{
					num2 = reactorAll.Count - 1;
				}
				if (reactorAll.Count > 0)
				{
					MyMatchReactor react = reactorAll [num2];
					if (!(react == null || react.destroying || !(react.parentChip != null))) {
						matchSlot = new List<Slot>();
						this.rule.MyMatcher(matchSlot, react.parentChip.slot);
						if (matchSlot.Count >= 2) {
							// HitReaction
							waitCount++;
							// Reactors caught in this match are dropped so they are not fired
							// again in the same pass.
							reactorAll.RemoveAll((MyMatchReactor x) => matchSlot.Contains(x.slot));
							Slot oSlot;
							int maxValue;
							oSlot = react.parentChip.slot;
							// Half the matched slots, rounded up, feed the next count; e.g. 5
							// slots give 3, with a 10% chance of a bonus of 1..26.
							maxValue = Mathf.CeilToInt((float)matchSlot.Count * 0.5f);
							this.rMCount += maxValue + ((UnityEngine.Random.value > 0.9f) ? UnityEngine.Random.Range (1, maxValue * 9) : 0);
							hitReaction = () =>
							{
								this.rule.MyMatch(oSlot, matchSlot, () => waitCount--);
							};
							react.HitReaction(hitReaction);
							yield return this.wfs;
						}
					}
				}
				num2--;
			}
		}
		else
		{
			this.rMCount = 0;
			yield break;
		}
		while (waitCount > 0) {
			yield return null;
		}
		// Any reactor match or spawn requests gravity and another reaction pass.
		if (this.rMCount > 0 || isSpawned)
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
