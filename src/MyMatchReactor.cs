/*
 * A slot modifier that rides on a chip. Setup makes sure the slot has a chip, adding a SimpleChip
 * with a random colour from the session's colour mask if it is empty, then records that chip as
 * parentChip and parents the reactor's transform to it. On a shuffle the reactor follows
 * parentChip to its new slot, and on a hit solution whose group contains that slot it detaches and
 * hides. HitReaction plays the hit animation and sound, detaches, runs the callback and hides.
 * EndSlotMovingStart and EndSlotMovingFinish bracket slot movement with a copy of the body, and
 * the reactor is allowed only with MatchClickRule.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

[SlotTagRenderer('R', System.ConsoleColor.Black, System.ConsoleColor.Cyan, 0)]
public class MyMatchReactor : ISlotModifier,ILevelRuleExclusive,IAnimated,IMyGravitableItem,INeedToBeSetup,IMyMovingSlotItem
{
    public static bool IsTagVisible(SlotSettings slot) =>
        slot.content.Contains(x => x.name == "MyMatchReactor");
    /// <summary>
    /// Added in Initialize and removed in MyReset.
    /// </summary>
    public static List<MyMatchReactor> all = new List<MyMatchReactor>();
    private static Dictionary<int, SlotRenderer> renderers = null;
    [Yurowm.GameCore.ContentSelector]
    public SlotRenderer slotRenderer;
    public virtual bool IsCompatibleWith(LevelRule rule)
    {
        return rule is MatchClickRule;
    }

    public IChip parentChip;

    [SerializeField]
    GameObject bodyRoot;
    /// <summary>
    /// Active state of each effect object, saved by EndSlotMovingStart and restored by
    /// EndSlotMovingFinish.
    /// </summary>
    Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
    [SerializeField]
    GameObject[] effectGos;
    
    MySpriteRendererMaskInterAction bodyMask;
    /// <summary>
    /// Copy of bodyRoot that exists only between EndSlotMovingStart and EndSlotMovingFinish.
    /// </summary>
    GameObject dummy;
    public override void Initialize()
    {
        Project.OnMyShuffle.AddListener(OnMyShuffle);
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        Project.onHitSolution.AddListener(new UnityEngine.Events.UnityAction<HitContext>(OnHitSolution));
        if (!all.Contains(this))
        {
            all.Add(this);
        }
        base.Initialize();
    }
    /// <summary>
    /// Shared by OnDestroy and OnKill; detaches from both parentChip's slot and the current slot,
    /// and the Contains check keeps a second call from touching the list.
    /// </summary>
    void MyReset()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }
        if (parentChip)
        {
            parentChip.slot.DetachContent(this);
        }
        if (slot)
        {
            slot.DetachContent(this);
        }
        Project.OnMyShuffle.RemoveListener(OnMyShuffle);
        Project.onHitSolution.RemoveListener(new UnityEngine.Events.UnityAction<HitContext>(OnHitSolution));
    }
    protected override void OnDestroy()
    {
        MyReset();
        base.OnDestroy();
    }
    public override void OnKill()
    {
        MyReset();
        base.OnKill();
    }

    /// <summary>
    /// After a shuffle the chip may sit in another slot, so the attachment and slot field move to
    /// parentChip.slot.
    /// </summary>
    void OnMyShuffle()
    {

        slot.DetachContent(this);
        parentChip.slot.AttachContent(this);
        slot = parentChip.slot;
    }

    /// <summary>
    /// With no parent chip the reactor detaches and hides on any solution. Otherwise it ignores
    /// solutions while it is being destroyed or inactive, when the group lacks parentChip's slot,
    /// or when its slot's current content is not a chip.
    /// </summary>
    void OnHitSolution(HitContext context)
    {
        if (parentChip == null)
        {
            slot.DetachContent(this);
            Hide();
            return;
        }
        if (destroying) { return; }
        if (!isActiveContent) return;
        if (!context.group.Contains(parentChip.slot)) return;
        if (!(slot.GetCurrentContent() is IChip)) return;

        slot.DetachContent(this);
        Hide();
    }

    public void HitReaction(System.Action onFinish) { StartCoroutine(IHitReaction(onFinish)); }
    /// <summary>
    /// Detaching waits for the Hit animation to end, so onFinish runs after the animation and
    /// before Hide.
    /// </summary>
    IEnumerator IHitReaction(System.Action onFinish)
    {
        sound.Play("Hit");
        yield return animator.PlayAndWait("Hit");
        if(parentChip)parentChip.slot.DetachContent(this);
        if (slot) slot.DetachContent(this);
        onFinish.Invoke();
        Hide();
    }

    /// <summary>
    /// Takes targetSlot's chip as the new parent, so that slot must already hold a chip; the old
    /// slot is detached before the new one is attached.
    /// </summary>
    public void ChangeRootChip(Slot targetSlot)
    {
        parentChip = targetSlot.chip;
        slot.DetachContent(this);
        transform.SetParent(parentChip.transform);
        slot = targetSlot;
        targetSlot.AttachContent(this);

    }

    /// <summary>
    /// Same steps as OnSetup, so the level editor path and the runtime path place the reactor the
    /// same way.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
       if(slot.chip==null) FieldAssistant.main.Add<SimpleChip>(slot, SessionInfo.current.colorMask.Values.GetRandom());
        parentChip = slot.chip;
        transform.SetParent(parentChip.transform);
    }

    public void OnSetup(Slot slot, ItemColor c) {
        if (slot.chip == null) FieldAssistant.main.Add<SimpleChip>(slot, SessionInfo.current.colorMask.Values.GetRandom());
        parentChip = slot.chip;
        transform.SetParent(parentChip.transform);
    }

    public override void Serialize(System.Xml.Linq.XElement xContent)
    {

    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {

    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
    }

    /// <summary>
    /// Destroys dummy, so it must follow EndSlotMovingStart; the effect objects return to their
    /// saved states and the mask interaction is switched off.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (KeyValuePair<GameObject, bool> el in effectState)
        {
            el.Key.SetActive(el.Value);
        }
        effectState.Clear();
        if(bodyMask)bodyMask.SetMaskInteraction(false);
        dummy = null;
    }

    /// <summary>
    /// Enables mask interaction, saves and hides each effect object, replaces any earlier dummy and
    /// returns the transform of a fresh copy of bodyRoot. An object listed twice in effectGos would
    /// make Dictionary.Add throw.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if(bodyMask)bodyMask.SetMaskInteraction(true);
        effectState.Clear();
        if (effectGos != null)
        {
            for (int i = 0; i < effectGos.Length; i++)
            {
                effectState.Add(effectGos[i], effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }
        if(dummy!=null)Destroy(dummy.gameObject);
        dummy = Instantiate(bodyRoot);
        if (dummy != null)
        {
            return dummy.transform;
        }
        return null;
    }

    public void BeforeMoving()
    {
    }

    public void AfterMoving()
    {
    }

    /// <summary>
    /// The reactor never locks a moving slot.
    /// </summary>
    public bool IsMovingSlotLockItem()
    {
        return false;
    }
}
