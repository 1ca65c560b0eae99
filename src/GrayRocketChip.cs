/*
 * A chip that, when destroyed, flies in an arc to one slot picked from RocketChip.FindTargets and
 * hits it, or, when mixed, fires node effects at several slots. A static list of slots under
 * attack is shared by all instances. Destroying and Mixing add slots before launch and remove each
 * one on impact, while level end, session quit and the nested match reaction clear the list.
 * During moving-slot animation, EndSlotMovingStart swaps materials, hides effects and clones the
 * body, and EndSlotMovingFinish undoes this, so the two are called as a pair.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class GrayRocketChip : IChip, IBomb, IDestroyable, INeedToBeSetup, IMixable, ILevelRuleExclusive,IMyGetIcon,IMyMovingSlotItem,IDespawnItem {
	public int mixingPriority;

	[ContentSelector]
	public IEffect reachedTheTargetEffect;
	[ContentSelector]
	public NodeEffect mixingNodeEffect;

	[SerializeField] GameObject bodyRoot;
	[SerializeField] GameObject[] effectGos;

	MySpriteRendererMaskInterAction bodyMask;
	public Renderer[] renderers;
	Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
	GameObject dummy;

	[SerializeField] Sprite icon;

	/// <summary>
	/// Shared by every instance. It holds slots between launch and impact and is cleared on level
	/// end, on session quit and by GrayRocketChipStackCleaner, so entries do not carry into the
	/// next level.
	/// </summary>
	static List<Slot> stack = new List<Slot>();

	SpawnPoolItem spItem;
	[SerializeField] GameObject bodyPrefab;
	/// <summary>
	/// The chip is valid only under MatchClickRule; any other rule excludes it.
	/// </summary>
	public bool IsCompatibleWith(LevelRule rule) {
		return rule is MatchClickRule;
	}
	public int destroyReward { get { return 3; } }
	/// <summary>
	/// Listeners are added on each call. The body is taken from the spawn pool, parented under
	/// bodyRoot and reset. Its mask component is kept for the moving-slot methods.
	/// </summary>
	public override void Initialize() {
		Project.onLevelEnd.AddListener(OnLevelEnd);
		Project.onMySessionQuit.AddListener(OnLevelEnd);
		base.Initialize();

		spItem = MySpawnPool.main.GetSpawnPoolItem(MySpawnPool.ItemType.Other, bodyPrefab);
		spItem.transform.SetParent(bodyRoot.transform);
		spItem.transform.Reset();
		bodyMask = spItem.GetComponent<MySpriteRendererMaskInterAction>();
	}

	void OnLevelEnd() {
		stack.Clear();
	}

	public IEnumerator Destroying() {
		DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.GrayJamBomb, 1);
		IChip.Explode(transform.position, 2f, -30f);

		// FindTargets yields slot-score pairs, and the key with the highest value is taken. If
		// that key is null, the flight is skipped and only the destruction plays.
		var target = RocketChip.FindTargets(true, this).Unsort().GetMax(x => x.Value).Key;
		SetSortingLayer[] ssl = null;

		if (target != null) {
			stack.Add(target);

			// While flying, the rocket is drawn on the UI layer above other chips. Only renderers
			// now on Chips are switched, and the same array is switched back at the end.
			ssl = GetComponentsInChildren<SetSortingLayer>();
			if (ssl != null) {
				int to = SortingLayer.NameToID("UI");
				for (int i = 0; i < ssl.Length; i++) {
					if (SortingLayer.IDToName(ssl[i].sorting.layerID) == "Chips") {
						ssl[i].sorting.layerID = to;
						ssl[i].RefreshTarget();
					}
				}
			}

			// The chip is detached first so the slot no longer holds it during the flight.
			if (slot) slot.DetachContent(this);
			

			sound.Play("Launch");

			Vector3 targetPos = target.transform.position;
			Vector3 startPosition = transform.position;
			float rotationSpeed = Random.Range(-270f, 270f);
			float distance = (startPosition - targetPos).magnitude;
			// Speed is the fraction of the path covered per second. For example, a roll of 6 over
			// distance 4 gives 1.5, about 0.67 s of flight. The clamp keeps flights between 0.5
			// and 2 seconds.
			float speed = Random.Range(5f, 8f) / distance;

			speed = Mathf.Clamp(speed, 0.5f, 2f);

			float t = 0;

			while (t < 1) {
				// The end point starts one distance above the target and drops onto it as t
				// reaches 1, which gives an arc. Scale peaks at 3 when t is 0.5.
				transform.position = Vector3.Lerp(startPosition, targetPos + Vector3.up * distance * (1 - t), t);
				transform.localScale = Vector3.one * (1 + 2 * Mathf.Sin(3.14f * t));
				transform.Rotate(0, 0, Time.deltaTime * rotationSpeed);
				yield return null;
				t = Mathf.Min(1, t + Time.deltaTime * speed);
			}

			// The target may have been destroyed during the flight, so it is checked again.
			if (target != null) {
				target.HitAndScore(new HitContext(new Slot[] { target }, HitReason.Matching));
			}

			IChip.Explode(transform.position, 2f, 20f);

			stack.Remove(target);
		}

		sound.Play("Destroying");

		animator.Play("Destroying");

		if (reachedTheTargetEffect) {
			var reachedEffect = reachedTheTargetEffect.Emit();
			reachedEffect.transform.position = transform.position;
			reachedEffect.Play();
		}

		// Layers are restored only after the destroy animation, so the chip stays on top until it
		// ends.
		while (animator.IsPlaying())
			yield return null;


		if (ssl != null) {
			int to = SortingLayer.NameToID("Chips");
			for (int i = 0; i < ssl.Length; i++) {
				if (SortingLayer.IDToName(ssl[i].sorting.layerID) == "UI") {
					ssl[i].sorting.layerID = to;
					ssl[i].RefreshTarget();
				}
			}
		}
	}

	public void Explode() {
		slot.HitAndScore();
	}

	public void OnSetup(Slot slot, ItemColor c) { }
	public void OnSetupByContentInfo(Slot slot, SlotContent info) { }

	public override void Serialize(XElement xContent) { }
	public override void Deserialize(XElement xContent, SlotContent slotContent) { }

	public int GetMixingLogicPriority() {
		return mixingPriority;
	}

	public IEnumerator Mixing(IChip secondChip) {
		IChip secondBombRefference = null;
		// Mixing with either rocket kind fires at up to four slots; otherwise one slot gets a new
		// copy of the partner chip's original.
		bool secondIsRocket = secondChip != null && (secondChip is RocketChip || secondChip is GrayRocketChip);
		List<Slot> targets = new List<Slot>();
		var dirtyTargets = RocketChip.FindTargets(true, this);
		// Both chips' own slots are removed so neither can be picked.
		if(secondChip) dirtyTargets.Remove(secondChip.slot);
		dirtyTargets.Remove(this.slot);
		dirtyTargets = dirtyTargets.Unsort();
	
		if (secondIsRocket) {
			int count = 4;
			// The best-scoring slots are taken one at a time. The loop stops at four or when none
			// remain, and a null pick ends the coroutine before anything launches.
			while(targets.Count<count){
				Slot nextTarget = dirtyTargets.GetMax(x => x.Value).Key;
				if (!nextTarget) yield break;
				dirtyTargets.Remove(nextTarget);
				targets.Add(nextTarget);
				if (dirtyTargets.Count==0) break;
			}
		} else {
			targets.Add (dirtyTargets.GetMax (x => x.Value).Key);
			secondBombRefference = secondChip.original.GetComponent<IChip> ();
		}
		sound.Play("Launch");
		// All targets are recorded before the effects start. Each is removed by onReach or
		// EmitBomb when its effect arrives.
		stack.AddRange(targets);

		IChip.Explode(transform.position, 2f, -30f);

		for (int i = 0; i < targets.Count; i++) {
			if (targets [i] == null) continue;

			var effect = mixingNodeEffect.Emit();
			effect.transform.position = transform.position;
			effect.SetTarget(targets [i].transform);
			effect.Play();
			var slot = targets [i];
			// With a partner bomb, arrival spawns that bomb in the slot instead of hitting the
			// slot directly.
			if (secondBombRefference) {
				effect.onReachCoroutine = EmitBomb (slot, secondBombRefference,secondChip);
				continue;
			}
			effect.onReach += () => {

				slot.HitAndScore(new HitContext(new Slot[] { slot, this.slot }, HitReason.Matching));



				IChip.Explode(slot.transform.position, 2f, 20f);
				stack.Remove(slot);
			};

		}

		yield break;
	}
	/// <summary>
	/// Runs when a node effect reaches its slot. A MyCloud there is destroyed first and the slot
	/// made matchable again. Then a bomb of the partner's type is created; rotating line bombs copy
	/// the partner's rotation. One frame passes before the bomb is hit.
	/// </summary>
	IEnumerator EmitBomb(Slot slot,IChip bombReference,IChip myBombRef){
		ISlotContent prev = slot.MyGetCurrentContent ();
		int emitBomb = 1;
		if (prev && prev is MyCloud) {
			prev.MyDestroy ();
			slot._IsMatchable = true;
		}
		if (emitBomb  != 0) {
			var bomb = MonoBehaviourAssistant<FieldAssistant>.main.CreateNewContent (bombReference, slot, Vector3.zero, ItemColor.Unknown,false);
			if (myBombRef is IMyRotateLineBomb) {
				(bomb as IMyRotateLineBomb).SetRotate ((myBombRef as IMyRotateLineBomb).GetIsRotated ());
			}
			bomb.birthDate--;
			yield return null;

			// The hit happens only if the bomb can be destroyed and is not already destroying, so
			// it is not triggered twice.
			if (bomb.destroyable != null && !bomb.destroying)
				bomb.Hit (new HitContext (new Slot[] { slot, this.slot }, HitReason.Matching), true);

		} else {
			slot.HitAndScore(new HitContext(new Slot[] { slot, this.slot }, HitReason.Matching));
		}

		IChip.Explode(slot.transform.position, 2f, 20f);
		stack.Remove (slot);
	}

	/// <summary>
	/// Removes any leftover moving-slot clone along with the chip.
	/// </summary>
	public override void OnKill() {
		if (dummy)
			Destroy(dummy.gameObject);
		base.OnKill();
	}
	#region IMyMovingSlotItem
	/// <summary>
	/// Undoes EndSlotMovingStart: destroys the clone, restores each saved effect state, turns
	/// masking off and sets the default material back. dummy must be set when this is called.
	/// </summary>
	public void EndSlotMovingFinish() {
		Destroy(dummy.gameObject);
		foreach (var pair in effectState) {
			pair.Key.SetActive(pair.Value);
		}
		effectState.Clear();
		if (bodyMask) {
			bodyMask.SetMaskInteraction(false);
		}
		dummy = null;

		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].material = MyMovingSlot.main.defaultSpriteMaterial;
		}
	}
	/// <summary>
	/// Renderers get the masked material and masking is turned on. Each effect object's active
	/// state is saved and the object hidden. Any previous clone is destroyed, and a fresh copy of
	/// bodyRoot is returned for the animation to carry.
	/// </summary>
	public Transform EndSlotMovingStart() {
		for (int i = 0; i < renderers.Length; i++) {
			renderers [i].material = MyMovingSlot.main.maskedMaterial;
		}
		if (bodyMask) {
			bodyMask.SetMaskInteraction(true);
		}
		effectState.Clear();
		if (effectGos != null) {
			for (int i = 0; i < effectGos.Length; i++) {
				effectState.Add(effectGos[i], effectGos[i].activeSelf);
				effectGos[i].SetActive(false);
			}
		}

		if (dummy)
			Destroy(dummy.gameObject);
		dummy = Instantiate(bodyRoot);
		return dummy ? dummy.transform : null;
	}
	public void BeforeMoving() {
	}

	public void AfterMoving() {
	}

	public bool IsMovingSlotLockItem() {
		return false;
	}
	#endregion
	#region IMyGetIcon
	public Sprite GetIcon (ItemColor c) {
		return icon;
	}
	#endregion
	#region IDespawnItem
	/// <summary>
	/// Returns the pooled body taken in Initialize.
	/// </summary>
	public void Despawn() {
		spItem.DespawnItem();
	}
	#endregion
	/// <summary>
	/// A match reaction, active only under MatchClickRule, that empties the shared target list.
	/// </summary>
	public class GrayRocketChipStackCleaner : Reaction {
		public override void MyInital() {
		}
		public override int GetPriority() {
			return 1;
		}
		public override ReactionType GetReactionType() {
			return ReactionType.Match;
		}
		public override bool IsSuitable() {
			return SessionInfo.current.rule is MatchClickRule;
		}
		public override IEnumerator React() {
			GrayRocketChip.stack.Clear();
			yield break;
		}
	}
	/// <summary>
	/// Adds Launch to the base sound names.
	/// </summary>
	public override IEnumerator GetSoundNames() {
		yield return base.GetSoundNames();
		yield return "Launch";
	}
}
