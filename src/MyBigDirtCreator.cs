/*
 * Implements a multi-slot block that loses layers when matches touch it and, on a cooldown,
 * spreads Dirt onto other board slots. OnSetupByContentInfo reads layer, cooldown and spawn count
 * from level data, registers the block in the static all list and builds the ring of neighbouring
 * hitter slots. Hit counts how many matched slots touch the block and locks further hits with
 * isHitted. IChangeLayer animates those hits, applies them to the layer saved at hit time and
 * releases the lock. MyBigDirtCreatorReaction drives ReactionAll, where each creator in turn
 * advances its cooldown and, when it is due, adds Dirt to randomly picked slots.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using MyUtils;
public class MyBigDirtCreator : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyHealerTarget, IMyInfectionExcept, IMyGetIcon, IMyBlockHitProcess {
	/// <summary>
	/// Each key names both an XML attribute and a SlotContent parameter, so Serialize, Deserialize
	/// and OnSetupByContentInfo must share it.
	/// </summary>
	public const string CoolTimeKey = "CT_count";
	public const string MakeItemCountKey = "CR_makeCount";
	[Sirenix.OdinInspector.ShowInInspector]
	public static List<MyBigDirtCreator> all = new List<MyBigDirtCreator>();
	public static readonly int MinimumLayerCount = 4;
	[SerializeField]
	MyBlockBody mbdAni;
	/// <summary>
	/// Footprint in slots; Shape yields each offset, so 2x3 covers six slots.
	/// </summary>
	public int2 size = new int2(2, 3);
	public int MaxLayer = 8;
	public int layer {get; set;}
	public int destroyReward { get { return 5; } }
	public int destroyLayerReward {get {return 1; } }
	public int coolTimeCount;
	public int curCooltimeCount;
	public int makeItemCount;
	CollectionGoal cGoal;
	Slot destroyStartSlot;
	/// <summary>
	/// Straight neighbours outside the footprint, built in OnSetup; a matched slot in this list
	/// counts toward hitCount.
	/// </summary>
	public List<Slot> hitterSlots;
	/// <summary>
	/// Set in Hit and cleared at the end of IChangeLayer; while it is set, Hit and
	/// OnContentDestroyed drop new hits so one hit finishes animating first.
	/// </summary>
	bool isHitted;
	/// <summary>
	/// Layer snapshot taken in Hit; IChangeLayer subtracts hitCount from it, not from the live
	/// layer.
	/// </summary>
	int tLife;
	int matchData = -1;
	public int hitCount;
	[ContentSelector]
	public MyAxeEffect axeEffect;
	[ContentSelector]
	public BlockCarrierEffect carrierEffect;
	[ContentSelector]
	public NodeEffect nodeEffect;
	WaitForSeconds wfs = new WaitForSeconds(0.1f);
	WaitForSeconds waitEfs;
	[SerializeField]
	MyGageOnOff mgage;
	[SerializeField]
	Transform flipRoot;
	int initalLayer;
	/// <summary>
	/// Yields x in the outer loop: (0,0),(0,1),(0,2),(1,0),(1,1),(1,2) for the default size.
	/// </summary>
	public override IEnumerator<int2> Shape()
	{
		for  (int x = 0; x < size.x; x++)
			for (int y = 0; y < size.y; y++)
				yield return new int2(x, y);
	}

	public int GetLayerCount(){
	 	return MaxLayer;
	}
	public override bool CanItContainChip()
	{return false;}
	public override void Initialize() {
	 	base.Initialize();
		// Each listener added here is removed in OnKill.
		Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
		Project.onMySessionStart.AddListener(OnMySessionStart);
		Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
		waitEfs = new WaitForSeconds(0.1f);

	 }
	public override void OnKill() {
		Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
		Project.onMySessionStart.RemoveListener(OnMySessionStart);
		Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
		all.Remove(this);
		base.OnKill();
	}
	void OnMySessionStart () {
		// Null when no goal targets Dirt, and SpawnItem then skips goal counting.
		cGoal = ILiveContent.GetAll<CollectionGoal>().FirstOrDefault(x => x.target is Dirt);
	}
	void OnPlayingModeChanged (PlayingMode m) {
	}
	bool CanHitBomb () {
		// Returns true only once for each value of rule.matchDate, remembering the last value in
		// matchData.
		if (matchData == SessionInfo.current.rule.matchDate) {
			return false;
		}
		matchData = (SessionInfo.current.rule.matchDate);
		return true;
	}
	/// <summary>
	/// Turns a matched ordinary chip's destruction into a hit on this block when one of the chip's
	/// straight neighbours is a matchable slot of the block; stones and bombs are excluded.
	/// </summary>
	void OnContentDestroyed (ISlotContent content) {
		if (isHitted)
			return;
		if (destroying)
			return;
		if (layer <= 0)
			return;
		if (content.context == null || content.context.reason != HitReason.Matching)
			return;
		if (! (content is IChip))
			return;
		if (content is StoneChip || content is IBomb)
			return;
		if (content.slot.nearStraightSlot.Values.Any(x => GetSlots().Where(s => s.IsMatchable).Contains(x)) == false)
			return;
		// Passing the chip's context lets Hit see reason Matching and the matched group.
		slot.HitAndScore(content.context);
	}
	public override int Hit(HitContext context, bool isForceDestroy = false)
	{
		if (destroying)
			return 0;
		if (layer <= 0)
			return 0;
		if (context == null)
			return 0;
		if (context.group == null)
			return 0;
		if (isHitted)
			return 0;
		
		// For a match, hitCount is the number of group slots in hitterSlots plus those among the
		// block's own matchable slots. Example: a three-match with two slots beside the block
		// gives 2. Any other reason counts as 1.
		if (context.reason == HitReason.Matching) {
			destroyStartSlot = context.myStartSlot;
			hitCount = hitterSlots.Count(x => context.group.Where(y => y != null).Contains(x));
			hitCount += GetSlots().Where(x=>x.IsMatchable).Count(x=>context.group.Where(y => y != null).Contains(x));
		}else{
			destroyStartSlot = null;
			hitCount = 1;
		}
		// A match that touches no counted slot returns 0 without taking the lock.
		if (hitCount <= 0)
			return 0;
		isHitted = true;
		tLife = layer;
		return base.Hit(context);
	}

	public void OnChangeLayer(int layer)
	{
		if (layer < 0)
			return;
		StartCoroutine(IChangeLayer(layer));
		
	}

	IEnumerator IChangeLayer(int _layer)
	{
		// Sends one axe effect per hit from the match's start slot, 0.1 s apart. Each arrival
		// lowers the heart display. Example: layer 5 and two hits show 4, then 3, and the layer
		// becomes 3.
		int tHit = hitCount;
		if (destroyStartSlot && tHit > 0)
		{
			int reachCount = 0;
			for (int i = 0; i < tHit; i++) {
				MyAxeEffect c = Content.Emit(axeEffect);
				c.SetChipColor(destroyStartSlot.color);
				c.transform.position = destroyStartSlot.transform.position;
				c.SetTarget(GetSlots().GetRandom().transform);
				c.Play();
				c.onReach += () => {
					// layer stays unchanged until the loop ends, so the display counts down from
					// the pre-hit value.
					mbdAni.SetHeart(layer - ++reachCount);
				};
				yield return wfs;
			}
			// Waits frame by frame until every effect's onReach has fired before damage applies.
			while(tHit != reachCount){yield return null;}
		}
		isHitted = false;
		destroyStartSlot = null;
		this.layer = tLife - hitCount;
		// Clamps to 0 so extra hits beyond the remaining layers are discarded.
		this.layer = Mathf.Max(0, this.layer);
		if (this.layer <= 0 && !destroying)
			{sound.Play("Destroy"); MyDestroy();}
		else{
			sound.Play("Hit");
			mbdAni.SetLayer(layer);
		}

	}
	/// <summary>
	/// Picks one of two exits with equal odds: a jump out of the field with rotation and scaling,
	/// or a carrier effect to a random own slot plus the body's destroy animation. Either path
	/// clears wait in a callback, and the coroutine ends only then.
	/// </summary>
	public IEnumerator Destroying() {
		DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard, 1);
		mbdAni.SetLayer(0);
		bool wait = true;
		if (UnityEngine.Random.value > 0.5f) {

				mbdAni.mTrans.DOJump(MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide(2,2), 1, 1, 1.2f, false).OnComplete(()=>{
					wait = false;	
				});
				mbdAni.mTrans.DORotate(Vector3.forward * UnityEngine.Random.Range(10, 90), 1.2f, RotateMode.Fast);
				mbdAni.mTrans.DOScale(Vector3.one * 2, 1.2f).SetEase(MyGameAssistant.GetRandomEase());
				sound.Play("Destroy");
		}else {
				sound.Play("Sleep");
				BlockCarrierEffect eff = Content.Emit(carrierEffect);
				eff.SetTarget(GetSlots().GetRandom().transform.position, mbdAni.mTrans, () =>{
					wait = false;
				});
				eff.Play();
				yield return StartCoroutine(mbdAni.ICheckDestroyAni());
		}
		while (wait) { yield return null; }
	}
	public static IEnumerator ReactionAll(bool isForce)
	{
		// One shared list of active slots with content, minus slots holding MySlotActiveModifier
		// or IMyInfectionExcept content. Each creator removes its own slots and its picks, so
		// creators later in the pass cannot target the same slots.
		List<Slot> targetsAll = new List<Slot>(
			Slot.allActive.Values.Where(
				x => x.isTotalActiveSlot && x.GetCurrentContent() != null &&
				!x.Content().Any(y => y is MySlotActiveModifier || y is IMyInfectionExcept)));

		for(var i = 0; i < all.Count; i++)
			yield return all[i].ICheckAndReaction(targetsAll, isForce);
	}
	IEnumerator ICheckAndReaction(List<Slot> allTargets, bool isForce) {
		
		// An inactive or unmatchable anchor slot skips the whole turn, cooldown included.
		if (!(slot.isTotalActiveSlot && slot._IsMatchable))
			yield break;

		allTargets.RemoveAll(x => GetSlots().Contains(x));

		// With coolTimeCount 3, counts 1 and 2 return early and the third pass resets to 0 and
		// spawns; isForce spawns every pass.
		curCooltimeCount++;
		mgage.SetGageOn(curCooltimeCount);

		if (!isForce && curCooltimeCount < coolTimeCount) yield break;
		curCooltimeCount = 0;
		// Takes min(makeItemCount, candidates) distinct slots.
		var picked = allTargets.PickRandom(allTargets.Count > makeItemCount ? makeItemCount : allTargets.Count).ToList();	
		// The gravity lock is held for the whole emission loop and released at the end.
		ISlotContent.gravityLockers.Add(this);	
		for (var i = 0; i < picked.Count; i++) {
			sound.Play("Fire");
			mbdAni.SetState(MyRandomAniBase.StateType.Heal);	
			yield return waitEfs;
			var s = picked[i];	
			var eff = Content.Emit(nodeEffect);
			eff.transform.position = transform.position;
			eff.SetTarget(s.transform);
			eff.Play();
			eff.onReach += () => { 
				SpawnItem(s);
			};	
			yield return waitEfs;
		}
		mgage.SetGageOn(curCooltimeCount);
		allTargets.RemoveAll(x => picked.Contains(x));
		ISlotContent.gravityLockers.Remove(this);
	}
	void SpawnItem(Slot targetSlot) {
			// An existing Dirt gains one layer. Otherwise a one-layer Dirt is created, attached
			// and parented, and only this new Dirt adds 1 to the goal.
			var currentContent = targetSlot.GetAllModifier.FirstOrDefault(x => x is Dirt);
			if (currentContent) {
				(currentContent as Dirt).AddLayer(1);
			} else {
				var dirt = Content.Emit<Dirt>();
				dirt.transform.position = targetSlot.transform.position;
				targetSlot.AttachContent(dirt);
				dirt.transform.SetParent(targetSlot.transform);
				dirt.slot = targetSlot;
				dirt.OnSetupByContentInfo(targetSlot, 1);
				if (cGoal) {
					cGoal.AddCount(1);
				}
			}
	}
	public override IEnumerator GetAnimationNames() {
		yield return "Hit";
	}
	public override IEnumerator GetSoundNames() {
		yield return "Hit";
		yield return "Fire";
		yield return "Destroy";
		yield return "Sleep";
	}
	/// <summary>
	/// Deserialize reads these three attributes back with int.Parse, so each one must be present
	/// and numeric.
	/// </summary>
	public override void Serialize(XElement xContent) {
		xContent.Add(new XAttribute("layer", this.layer));
		xContent.Add(new XAttribute(CoolTimeKey, this.coolTimeCount));
		xContent.Add(new XAttribute(MakeItemCountKey, this.makeItemCount));
	}
	public override void Deserialize(XElement xContent, SlotContent slotContent) {
			slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
			slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);
			slotContent[MakeItemCountKey].Int = int.Parse(xContent.Attribute(MakeItemCountKey).Value);
	}

	public void OnSetupByContentInfo(Slot slot, SlotContent info) {
		var flipMode = FlipMode.None;
		// The flip mode is the index of the first FMode entry whose parameter exists; if none
		// exists, it stays None.
		for(var i = 0; i < FMode.Length; i++) {
			string parameter = string.Format(IBigBlock.FlipModePara, FMode[i].ToString());
			if (info.HasParameter(parameter))
			{
				flipMode = (FlipMode)i;
				break;
			}
		}
		
		// Random flips with a 50% chance, and Reverse always flips.
		if ((flipMode == FlipMode.Random && UnityEngine.Random.value >= 0.5f) || flipMode == FlipMode.Reverse) {
			if (flipRoot)
			{
				var flip = flipRoot.GetComponent<Puppet2D.Puppet2D_GlobalControl>();
				if (flip != null) {
					flip.flip = true;
				}
			}
		}
		layer = info["layer"].Int;
		// At least 1. initalLayer is the ceiling for Heal.
		layer = Mathf.Max(1, layer);
		initalLayer = layer;
		coolTimeCount = info[CoolTimeKey].Int;
		// Capped at IBlock.CoolTimeMaxCount.
		coolTimeCount = Mathf.Min(IBlock.CoolTimeMaxCount, coolTimeCount);
		makeItemCount = info[MakeItemCountKey].Int;
		mbdAni.SetInit(layer);
		OnSetup(slot, ItemColor.Unknown);
		all.Add(this);
		mgage.Initalize(coolTimeCount, 0);
	}
	public void OnSetup(Slot slot, ItemColor c) {
		var slots = GetSlots();
		// Takes the straight neighbours of every footprint slot, removes duplicates, then drops
		// slots that belong to the block itself.
		hitterSlots = slots.SelectMany(s => s.nearSlot).Where(s => Utils.IsStraight(s.Key))
							   .Select(s => s.Value)
							   .Distinct()
							   .ToList();
		hitterSlots.RemoveAll(s => slots.Contains(s));
	}

	public bool CanHeal() {
		// True only while the block is damaged and not being destroyed.
		return initalLayer != layer && destroying == false;	 
	}
	public void Heal() {
		layer++;
		// Restores one layer without exceeding the initial count.
		layer = Mathf.Min(layer, initalLayer);
		mbdAni.SetLayer(layer);
	}
	public Slot GetSlot() {
		return this.slot;
	}

	[SerializeField]
	Sprite icon;
	public Sprite GetIcon(ItemColor c) {
		return icon;
	}
}

public class MyBigDirtCreatorReaction : Reaction
{
	public override void MyInital()
	{
		UnityEngine.Debug.Log("MyInital      MyBigDirtCreatorReaction ");

	 }
	public override int GetPriority() {
		return 81;	 
	}
	public override bool IsSuitable() {
	 	return ILiveContent.Contains<MyBigDirtCreator>();	 
	}
	public override ReactionType GetReactionType() {
	 	return ReactionType.Move;
	}
	public override IEnumerator React() {
		UnityEngine.Debug.Log("MyBigDirtCreatorReaction  React ");
		// Does nothing when no creator exists or none passes CheckAllMatchableSlots.
		if(MyBigDirtCreator.all.Count <= 0 || MyBigDirtCreator.all.Where(x=>x.CheckAllMatchableSlots()).Count() <= 0)
			yield break;
		
		// Not forced, so each creator's cooldown still applies.
		yield return MyBigDirtCreator.ReactionAll(false);
	}
}
