/*
 * Implements a multi-cell rainbow bomb whose layers are coloured items set in a ring, one per
 * colour. Setup picks the colours from level data and the session's colour mask, destroys unused
 * items and spare ring backgrounds, and sets layer to the number of items kept. A matched chip
 * beside the bomb whose colour still has an item records that colour and hits the bomb.
 * IChangeLayer then plays an axe effect and removes that item and one layer. With no layers left,
 * destruction launches a firework that strikes every other active slot holding hitable content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;
using Random = UnityEngine.Random;

public class MyBigRainbowBomb : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyGetIcon, ILayeredEditorExclusive, IMyBoosterException, IMyBlockHitProcess
{
	public static readonly string LayerKey = "layer";
	public static readonly string ColorKeyPrefix = "color_";
	public static readonly string ColorKeyIndex = "{0}";

	public static readonly string ColorKeyFormat = ColorKeyPrefix + ColorKeyIndex;

	public int2 size = new int2(2, 3);

	private int matchData = -1;

	[SerializeField]
	private MyBlockRandomAni mbdAni;

	[SerializeField]
	private Transform bodyRoot;

	private Slot destroyStartSlot;

	private bool isHitted;

	/// <summary>
	/// Colour of the chip whose match triggered the pending hit; Hit accepts only while an item
	/// exists for it, and IChangeLayer resets it to Uncolored.
	/// </summary>
	private ItemColor targetColor = ItemColor.Uncolored;

	[ContentSelector]
	public MyAxeEffect axeEffect;

	[ContentSelector]
	public RocketEffect startBombEffect;

	[ContentSelector]
	public StrikeEffect spreadBombEffect;

	[SerializeField]
	private Transform flipRoot;

	[SerializeField]
	private int minSlotCount = 3;

	[SerializeField]
	private List<Transform> lslotBG;

	public RainbowItem[] rItem;

	/// <summary>
	/// Remaining items keyed by their own colour; after setup its count equals layer, and each
	/// removed entry takes one layer away.
	/// </summary>
	private Dictionary<ItemColor, RainbowItem> dRainbowItem = new Dictionary<ItemColor, RainbowItem>();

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

	public int destroyReward => 8;

	public int destroyLayerReward => 2;

	public int GetLayerCount()
	{
		return 6;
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

	public virtual List<Slot> GetTargets()
	{
		// Every active slot whose content includes something hitable; the explosion strikes these,
		// minus the bomb's own cells.
		return (from x in Slot.allActive.Values
				where x.isTotalActiveSlot && x.Content().Any((ISlotContent y) => y.IsTotalHitable())
				select x).ToList();
	}

	private void OnPlayingModeChanged(PlayingMode m)
	{
	}

	private bool CanHit()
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
		// Uses the same adjacency filter as the big block and also requires a coloured chip; a
		// colour with no remaining item is ignored, so only matches in the ring's colours remove
		// layers.
		if (isHitted || destroying || layer <= 0 || content.context == null || content.context.reason != HitReason.Matching || !(content is IChip) || content is StoneChip || content is IBomb || !content.slot.nearStraightSlot.Values.Any((Slot x) => GetSlots().Where((Slot s) => s.IsMatchable).Contains(x)) || !(content is IColored))
		{
			return;
		}
		ItemColor color = (content as IColored).color;
		if (dRainbowItem.ContainsKey(color))
		{
			targetColor = color;
			slot.HitAndScore(content.context);
		}
	}

	public override int Hit(HitContext context, bool isForceDestroy = false)
	{
		if (destroying || layer <= 0 || context == null || isHitted)
		{
			return 0;
		}
		// Any other reason, or a colour already removed, does nothing; each accepted hit removes
		// exactly one item, whatever the group size.
		if (context.reason == HitReason.Matching && dRainbowItem.ContainsKey(targetColor))
		{
			isHitted = true;
			destroyStartSlot = context.myStartSlot;
			return base.Hit(context);
		}
		return 0;
	}

	public void OnChangeLayer(int layer)
	{
		if (layer >= 0)
		{
			StartCoroutine(IChangeLayer(layer));
		}
	}

	private IEnumerator IChangeLayer(int layer)
	{
		if (destroyStartSlot)
		{
			// Registers in gravityLockers while the axe flies from the match's start slot and
			// removes itself once the axe arrives.
			ISlotContent.gravityLockers.Add(this);
			MyAxeEffect e = Content.Emit(axeEffect);
			e.SetChipColor(destroyStartSlot.color);
			e.transform.position = destroyStartSlot.transform.position;
			e.SetTarget(GetSlots().GetRandom().transform);
			e.Play();
			bool isWait = true;
			e.onReach += delegate
			{
				isWait = false;
			};
			while (isWait)
			{
				yield return null;
			}
			destroyStartSlot = null;
			ISlotContent.gravityLockers.Remove(this);
		}
		mbdAni.SetState(MyRandomAniBase.StateType.Hit);
		RemoveRainbowItem();
		isHitted = false;
		targetColor = ItemColor.Uncolored;
		// This tests the argument passed in, not the property that RemoveRainbowItem just lowered;
		// zero or less calls MyDestroy.
		if (layer > 0)
		{
			sound.Play("Hit");
		}
		else
		{
			MyDestroy();
		}
	}

	public IEnumerator Destroying()
	{
		DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyRainbowBomb, 1);
		yield return StartCoroutine(IMyExplosion());
	}

	private IEnumerator IMyExplosion()
	{
		sound.Play("Destroying");
		mbdAni.SetState(MyRandomAniBase.StateType.Destroy);
		yield return StartCoroutine(mbdAni.ICheckDestroyAniFinish());
		List<Slot> targets = GetTargets();
		// Leaves out the bomb's own cells so the explosion does not strike the bomb.
		targets.RemoveAll((Slot x) => GetSlots().Contains(x));
		new HitContext(targets, HitReason.BombExplosion);
		bool exploded = false;
		RocketEffect firework = Content.Emit(startBombEffect);
		Vector3 endPosition = GameCamera.mTrans.position;
		// End point lies 3 to 5 units above the camera and up to 1 unit to either side, then is
		// scaled by (1, 1, 0).
		endPosition += new Vector3(Random.Range(-1f, 1f), Random.Range(3f, 5f), 0f);
		endPosition = endPosition.Scale(1f, 1f, 0f);
		firework.transform.position = mbdAni.transform.position;
		firework.SetTarget(endPosition);
		firework.onReach += delegate
		{
			exploded = true;
		};
		firework.Play();
		while (!exploded)
		{
			yield return null;
		}
		// After the firework arrives, one strike per target starts from the firework's position
		// and hits and scores that slot when it reaches it.
		foreach (Slot item in targets)
		{
			StrikeEffect strike = Content.Emit(spreadBombEffect);
			strike.transform.position = firework.transform.position;
			strike.SetTarget(item.transform);
			strike.Play();
			strike.onReach += item.HitAndScoreBooster;
		}
		SessionInfo.current.rule.matchDate++;
	}

	private void RemoveRainbowItem()
	{
		if (dRainbowItem.ContainsKey(targetColor))
		{
			RainbowItem rainbowItem = dRainbowItem[targetColor];
			// Spawns the item's destroy effect at its position before the item object is destroyed
			// and one layer is taken.
			MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, rainbowItem.destroyEffectKey).position = rainbowItem.itemRoot.transform.position;
			dRainbowItem.Remove(targetColor);
			UnityEngine.Object.Destroy(rainbowItem.itemRoot);
			layer--;
		}
	}

	public override IEnumerator GetSoundNames()
	{
		yield return "Hit";
		yield return "Destroying";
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
		layer = Mathf.Max(1, layer);
		// Layer is clamped between 1 and the level's colour count before colours are read: a
		// requested 8 with 5 colours becomes 5.
		layer = Mathf.Min(layer, SessionInfo.current.design.colorCount);
		Dictionary<ItemColor, ItemColor> mColors = SessionInfo.current.colorMask;
		List<ItemColor> iColorKey = (from x in info.parameters
									 where x.name.Contains(ColorKeyPrefix)
									 select x.ItemColor).ToList();
		// Trims colour parameters beyond the layer count, so layer entries survive, for example 3
		// entries when layer is 3.
		for (int i = iColorKey.Count - 1; i >= 0; i--)
		{
			if (i >= layer)
			{
				iColorKey.RemoveAt(i);
			}
		}
		for (int i = 0; i < iColorKey.Count; i++)
		{
			if (iColorKey[i] == ItemColor.Unknown)
			{
				// Each Unknown entry becomes a random mask colour not yet in the list, so it
				// cannot repeat a colour already chosen.
				iColorKey[i] = mColors.Keys.Except(iColorKey).GetRandom();
			}
		}
		iColorKey = iColorKey.Distinct().ToList();
		iColorKey.RemoveAll((ItemColor x) => !mColors.Keys.Contains(x));
		// After duplicates and colours outside the mask are removed, layer becomes the number of
		// colours left, which can be below the clamped value.
		layer = iColorKey.Count;
		// Items are selected by mask value, not by key, so dRainbowItem is keyed by mask values;
		// ToDictionary throws if two rItem entries share a colour.
		List<ItemColor> lColorValue = (from x in mColors
									   where iColorKey.Contains(x.Key)
									   select x.Value).ToList();
		dRainbowItem = (from x in rItem
						where lColorValue.Contains(x.color)
						select x).ToDictionary((RainbowItem p) => p.color);
		dRainbowItem.ForEach(delegate(KeyValuePair<ItemColor, RainbowItem> x)
		{
			x.Value.sSColor.SetColor(x.Value.color, changeAlpha: false);
		});
		for (int i = 0; i < rItem.Length; i++)
		{
			if (!dRainbowItem.ContainsKey(rItem[i].color))
			{
				// Items whose colour was not chosen are destroyed, so only the ring's colours
				// remain.
				UnityEngine.Object.Destroy(rItem[i].itemRoot);
			}
		}
		// The ring keeps at least minSlotCount positions; surplus backgrounds are destroyed from
		// the end of lslotBG.
		int slotCount = Mathf.Max(minSlotCount, dRainbowItem.Count);
		int tDestroy = lslotBG.Count - slotCount;
		for (int i = 0; i < tDestroy; i++)
		{
			UnityEngine.Object.Destroy(lslotBG[lslotBG.Count - 1].gameObject);
			lslotBG.RemoveAt(lslotBG.Count - 1);
			lslotBG.TrimExcess();
		}
		// With 7 slots the step is 51.43 degrees.
		float tAngle = 360f / slotCount;
		int index = 0;
		// Items take the first positions in dictionary order and backgrounds fill every position:
		// 2 items with minSlotCount 3 give a 120 degree step, items at 0 and 120, backgrounds at
		// 0, 120 and 240.
		foreach (KeyValuePair<ItemColor, RainbowItem> item in dRainbowItem)
		{
			Quaternion mAngle = Quaternion.Euler(0f, 0f, tAngle * index);
			item.Value.itemRoot.transform.rotation = mAngle;
			index++;
		}
		index = 0;
		for (int i = 0; i < lslotBG.Count; i++)
		{
			Quaternion mAngle = Quaternion.Euler(0f, 0f, tAngle * index);
			lslotBG[index].rotation = mAngle;
			index++;
		}
	}

	public void OnSetup(Slot slot, ItemColor c)
	{
	}

	public Sprite GetIcon(ItemColor c)
	{
		return icon;
	}
}
