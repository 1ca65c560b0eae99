/*
 * Toggles a slot between a guarded state and an open state. While guarded, the slot is left out of
 * falling calculations and flagged inactive. Setup reads an initial state, a delay and a period
 * from the content info, then registers the instance in the static list that
 * MySlotActiveModifierReaction walks each turn. Each change animates the guard over 0.7 seconds
 * while holding a gravity lock, and the state flips only when the tween completes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using UnityEngine;
using Yurowm.GameCore;

public class MySlotActiveModifier : ISlotModifier,INeedToBeSetup, IMyMovingSlotExclusive , IMyInfectionExcept{

	public static List<MySlotActiveModifier> all = new List<MySlotActiveModifier>();

	private bool isInitalState;
	private int initalDelay;
	private int changeTurn;

	private int curTurn;
	private bool isPassInital;

	/// <summary>
	/// True while the guard is up and the slot is inactive.
	/// </summary>
	public bool curState;

	public const string SlotActiveInitalDelay_parameter = "InitalDelay";
	public const string SlotInitalState_parameter = "InitalState";
	public const string SlotChangeTurn_parameter = "ChangeTurn";

	[SerializeField]
	Transform guardImage;

	/// <summary>
	/// Set for the length of a guard tween. The reaction waits on this before it recalculates
	/// falling slots.
	/// </summary>
	public bool isProcessing;

	public override void OnKill()
	{
		if(all.Contains(this)){
			all.Remove(this);
		}
		base.OnKill();
	}

	#region INeedToBeSetup

	public void OnSetupByContentInfo(Slot slot, SlotContent info)
	{
		all.Add(this);
		initalDelay = info[SlotActiveInitalDelay_parameter].Int;
		curState = isInitalState = info[SlotInitalState_parameter].Bool;
		changeTurn = info[SlotChangeTurn_parameter].Int;
		if(isInitalState){
			slot._IsExceptCulculateFallingSlot = true;
			slot.isMyActiveSlot = false;
			curState = true;
			slot.CulculateFallingSlot();
		}else{
			guardImage.rotation = Quaternion.Euler(Vector3.right * 90);
			guardImage.gameObject.SetActive(false);
		}
	}

	public override void Serialize(XElement xContent)
	{
		xContent.Add(new XAttribute(SlotActiveInitalDelay_parameter, initalDelay));
		xContent.Add(new XAttribute(SlotInitalState_parameter, isInitalState));
		xContent.Add(new XAttribute(SlotChangeTurn_parameter, changeTurn));
	}

	public override void Deserialize(XElement xContent, SlotContent slotContent)
	{
		// Each attribute must be present and must parse, or deserialization throws.
		slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
		slotContent[SlotActiveInitalDelay_parameter].Int = int.Parse(xContent.Attribute(SlotActiveInitalDelay_parameter).Value);
		slotContent[SlotInitalState_parameter].Bool = bool.Parse(xContent.Attribute(SlotInitalState_parameter).Value);
		slotContent[SlotChangeTurn_parameter].Int = int.Parse(xContent.Attribute(SlotChangeTurn_parameter).Value);
	}
	public void OnSetup(Slot slot, ItemColor c){}

	#endregion

	void ChangeState()
	{
		// Gravity stays locked until the tween's OnComplete removes this entry, whichever
		// direction the guard moves.
		ISlotContent.gravityLockers.Add(this);
		isProcessing = true;
		if(curState){
			guardImage.DOLocalRotate(Vector3.right * 90, 0.7f).OnComplete(()=>{
				guardImage.gameObject.SetActive(false);
				slot._IsExceptCulculateFallingSlot = false;
				slot.isMyActiveSlot = true;
				curState = false;
				ISlotContent.gravityLockers.Remove(this);
				isProcessing = false;
			});
		}else{
			guardImage.gameObject.SetActive(true);
			guardImage.DOLocalRotate(Vector3.zero, 0.7f).OnComplete(()=>{
				slot._IsExceptCulculateFallingSlot = true;
				slot.isMyActiveSlot = false;
				curState = true;
				ISlotContent.gravityLockers.Remove(this);
				isProcessing = false;
			});
		}
	}

	/// <summary>
	/// Counts one turn per call. The first change comes when the count reaches initalDelay, and
	/// later ones come every changeTurn calls. With a delay of 2 and a period of 3, the state flips
	/// on calls 2, 5, 8 and so on.
	/// </summary>
	public void Reaction()
	{
		curTurn++;
		if(isPassInital){
			if(changeTurn <= curTurn){
				curTurn = 0;
				ChangeState();
			}
		}else{
			if(initalDelay <= curTurn){
				isPassInital = true;
				curTurn = 0;

				ChangeState();
			}
		}
	}

	/// <summary>
	/// Opens a guarded slot. An open slot is left as it is.
	/// </summary>
	public void SetActiveState()
	{
		if(!curState) return;
		ChangeState();
	}
}
