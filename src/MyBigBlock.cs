/*
 * Implements a blocker that fills a size.x by size.y rectangle of slots, holds no chip, and loses
 * layers when chips are matched next to it. Setup reads the layer count and flip mode from level
 * data and builds hitterSlots, the ring of outside neighbours. A hit arrives either from a match
 * group or from the project-wide destroy event for a matched chip beside the block. Hit records
 * how many layers to remove; IChangeLayer, started by OnChangeLayer, plays the effects, applies
 * the loss and destroys the block at zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;
using Random = UnityEngine.Random;

public class MyBigBlock : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyHealerTarget, IMyGetIcon, IMyBlockHitProcess
{
	public static string LayerKey = "layer";

	public int2 size = new int2(2, 3);

	[SerializeField]
	private MyBlockBody mbdAni;

	[SerializeField]
	private Transform missionMarkParent;

	[ContentSelector]
	public Transform dailyMissionMark;

	public int MaxLayer = 8;

	private int matchData = -1;

	private Slot destroyStartSlot;

	/// <summary>
	/// Distinct straight neighbours outside the block, filled by OnSetup; each one inside a match
	/// group adds one to hitCount.
	/// </summary>
	public List<Slot> hitterSlots;

	/// <summary>
	/// Set when Hit accepts a hit and cleared at the end of IChangeLayer, so further hits and
	/// neighbour events are ignored while a hit animates.
	/// </summary>
	private bool isHitted;

	/// <summary>
	/// Layer captured when the hit is accepted; IChangeLayer subtracts hitCount from this value.
	/// </summary>
	private int tLife;

	private WaitForSeconds wfs = new WaitForSeconds(0.1f);

	public int hitCount;

	[ContentSelector]
	public MyAxeEffect axeEffect;

	[ContentSelector]
	public BlockCarrierEffect carrierEffect;

	[SerializeField]
	private Transform flipRoot;

	/// <summary>
	/// Layer count from setup; Heal never raises layer above it, and CanHeal refuses once layer
	/// equals it.
	/// </summary>
	private int initalLayer;

	[SerializeField]
	private Sprite icon;

	public override IEnumerator<int2> Shape()
	{
		for (int x = 0; x < size.x; x++)
		{
			for (int y = 0; y < size.y; y++)
			{
				yield return new int2(x, y);
			}
		}
	}

	public int layer { get; set; }

	public int destroyReward => 3;

	public int destroyLayerReward => 1;

	public int GetLayerCount()
	{
		return MaxLayer;
	}

	public override bool CanItContainChip()
	{
		return false;
	}

	public override void Initialize()
	{
		base.Initialize();
		Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
		Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
	}

	public override void OnKill()
	{
		Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
		Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
		base.OnKill();
	}

	private void OnPlayingModeChanged(PlayingMode m)
	{
	}

	private bool CanHitBomb()
	{
		if (matchData == SessionInfo.current.rule.matchDate)
		{
			return false;
		}
		matchData = SessionInfo.current.rule.matchDate;
		return true;
	}

	private void OnContentDestroyed(ISlotContent content)
	{
		// Reacts only to a matched ordinary chip (not a stone or bomb) with a straight neighbour
		// among this block's matchable cells, while the block has layers and is neither hit nor
		// being destroyed; the block then hits its own anchor slot with that match's context.
		if (!isHitted && !destroying && layer > 0 && content.context != null && content.context.reason == HitReason.Matching && content is IChip && !(content is StoneChip) && !(content is IBomb) && content.slot.nearStraightSlot.Values.Any((Slot x) => GetSlots().Where((Slot s) => s.IsMatchable).Contains(x)))
		{
			slot.HitAndScore(content.context);
		}
	}

	public override int Hit(HitContext context, bool isForceDestroy = false)
	{
		if (destroying || layer <= 0 || context == null || context.group == null || isHitted)
		{
			return 0;
		}
		if (context.reason == HitReason.Matching)
		{
			destroyStartSlot = context.myStartSlot;
			// Counts each outside neighbour in hitterSlots plus each of the block's own matchable
			// cells found in the group, ignoring null entries: 2 neighbours and 1 own cell give
			// hitCount 3. Any other hit reason counts 1.
			hitCount = hitterSlots.Count((Slot x) => context.group.Where((Slot y) => y != null).Contains(x));
			hitCount += GetSlots().Where((Slot x) => x.IsMatchable).Count((Slot x) => context.group.Where((Slot y) => y != null).Contains(x));
		}
		else
		{
			destroyStartSlot = null;
			hitCount = 1;
		}
		if (hitCount <= 0)
		{
			return 0;
		}
		isHitted = true;
		tLife = layer;
		return base.Hit(context);
	}

	public void OnChangeLayer(int layer)
	{
		if (layer >= 0)
		{
			StartCoroutine(IChangeLayer(layer));
		}
	}

	private IEnumerator IChangeLayer(int _layer)
	{
		// One axe effect per hit, 0.1 seconds apart, flies from the match's start slot; each
		// arrival lowers the shown hearts by one. Non-match hits have no start slot and skip to
		// the result.
		int tHit = hitCount;
		int reachCount = 0;
		if (destroyStartSlot && tHit > 0)
		{
			for (int i = 0; i < tHit; i++)
			{
				MyAxeEffect e = Content.Emit(axeEffect);
				e.SetChipColor(destroyStartSlot.color);
				e.transform.position = destroyStartSlot.transform.position;
				e.SetTarget(GetSlots().GetRandom().transform);
				e.Play();
				e.onReach += delegate
				{
					reachCount++;
					mbdAni.SetHeart(layer - reachCount);
				};
				yield return wfs;
			}
			while (tHit != reachCount)
			{
				yield return null;
			}
		}
		sound.Play("Hit");
		animator.Play("Hit");
		isHitted = false;
		destroyStartSlot = null;
		// Applies the loss to the layer captured in Hit, clamped at zero: 5 layers hit 2 times
		// leaves 3, while 2 layers hit 4 times leaves 0 and destroys the block.
		layer = tLife - hitCount;
		layer = Mathf.Max(0, layer);
		hitCount = 0;
		if (layer <= 0 && !destroying)
		{
			missionMarkParent.gameObject.SetActive(false);
			MyDestroy();
		}
		else
		{
			mbdAni.SetLayer(layer);
		}
	}

	public IEnumerator Destroying()
	{
		missionMarkParent.gameObject.SetActive(false);
		DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyBigBlock, 1);
		mbdAni.SetLayer(0);
		bool wait = true;
		// The body jumps off the field if the level target is reached, otherwise half the time;
		// the other half, a carrier effect takes it toward one of its cells. Both paths clear wait
		// in a completion callback, and the coroutine ends only after that.
		if (SessionInfo.current.rule.targetIsReached || Random.value > 0.5f)
		{
			mbdAni.mTrans.DOJump(MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide(2f, 2f), 1f, 1, 1.2f).OnComplete(delegate
			{
				wait = false;
			});
			mbdAni.mTrans.DORotate(Vector3.forward * Random.Range(10, 90), 1.2f);
			mbdAni.mTrans.DOScale(Vector3.one * 2f, 1.2f).SetEase(MyGameAssistant.GetRandomEase());
			sound.Play("Destroy");
		}
		else
		{
			sound.Play("Sleep");
			BlockCarrierEffect effect = Content.Emit(carrierEffect);
			effect.SetTarget(GetSlots().GetRandom().transform.position, mbdAni.mTrans, delegate
			{
				wait = false;
			});
			effect.Play();
			yield return StartCoroutine(mbdAni.ICheckDestroyAni());
		}
		while (wait)
		{
			yield return null;
		}
	}

	public override IEnumerator GetAnimationNames()
	{
		yield return "Hit";
	}

	public override IEnumerator GetSoundNames()
	{
		yield return "Hit";
		yield return "Destroy";
		yield return "Sleep";
	}

	public override void Serialize(XElement xContent)
	{
		xContent.Add(new XAttribute(LayerKey, layer));
	}

	public override void Deserialize(XElement xContent, SlotContent slotContent)
	{
		slotContent[LayerKey].Int = int.Parse(xContent.Attribute(LayerKey).Value);
	}

	public void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		IBigBlock.FlipMode flipMode = IBigBlock.FlipMode.None;
		// Takes the first FMode entry whose parameter is present and casts its index to FlipMode,
		// so FMode must list modes in enum order; with none present the mode stays None.
		for (int i = 0; i < IBigBlock.FMode.Length; i++)
		{
			string prameter = string.Format(IBigBlock.FlipModePara, IBigBlock.FMode[i].ToString());
			if (info.HasParameter(prameter))
			{
				flipMode = (IBigBlock.FlipMode)i;
				break;
			}
		}
		if ((flipMode == IBigBlock.FlipMode.Random && Random.value >= 0.5f) || flipMode == IBigBlock.FlipMode.Reverse)
		{
			if (flipRoot)
			{
				Puppet2D.Puppet2D_GlobalControl tPuppet = flipRoot.GetComponent<Puppet2D.Puppet2D_GlobalControl>();
				if (tPuppet != null)
				{
					tPuppet.flip = true;
				}
			}
		}
		layer = info[LayerKey].Int;
		// A layer of zero or less in the data becomes one, and the result is the healing cap.
		layer = Mathf.Max(1, layer);
		initalLayer = layer;
		mbdAni.SetInit(layer);
		OnSetup(slot, ItemColor.Unknown);
		if (DailyMissionGoal.isActiveGoal && missionMarkParent)
		{
			Transform tTrans = DailyMissionGoal.main.GetMissionMark();
			tTrans.SetParent(missionMarkParent);
			tTrans.Reset();
		}
	}

	public void OnSetup(Slot slot, ItemColor c)
	{
		List<Slot> slots = GetSlots();
		// Gathers the straight neighbours of every cell, removes duplicates, then drops the
		// block's own cells, leaving the outer ring: a 2 by 3 block gets at most 10 slots (2
		// above, 2 below, 3 on each side).
		hitterSlots = slots.SelectMany((Slot s) => s.nearSlot).Where((KeyValuePair<Side, Slot> s) => s.Key.IsStraight()).Select((KeyValuePair<Side, Slot> s) => s.Value)
			.Distinct()
			.ToList();
		hitterSlots.RemoveAll((Slot s) => slots.Contains(s));
	}

	public bool CanHeal()
	{
		if (initalLayer == layer)
		{
			return false;
		}
		if (destroying)
		{
			return false;
		}
		return true;
	}

	public void Heal()
	{
		layer++;
		layer = Mathf.Min(layer, initalLayer);
		mbdAni.SetLayer(layer);
	}

	public Slot GetSlot()
	{
		return slot;
	}

	public Sprite GetIcon(ItemColor c)
	{
		return icon;
	}
}
