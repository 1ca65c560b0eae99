/*
 * Implements a layered block that loses layers when chips next to it are cleared by matching, and
 * that periodically spreads Dirt onto other slots. OnContentDestroyed turns a neighboring clear
 * into a hit on its slot. Hit stores the pending damage, and OnChangeLayer runs IChangeLayer,
 * which animates the strikes, subtracts the damage and destroys the block at zero.
 * MyDirtCreatorReaction calls ReactionAll, which advances each registered creator's cooldown. When
 * a cooldown fills, effects fly to random slots, and their arrival adds Dirt or thickens Dirt
 * already there. Instances join the static all list during setup and leave it in OnKill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MyUtils;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;
using Debug = UnityEngine.Debug;

public class MyDirtCreator : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem, IMyHealerTarget, IMyGetIcon, IMyBlockHitProcess
{
    public const int LayerImageMaxIndex = 3;
    public const string CoolTimeKey = "CT_count";
    public const string MakeItemCountKey = "CR_makeCount";
    /// <summary>
    /// Registry that ReactionAll walks; entries are added in OnSetupByContentInfo and removed in
    /// OnKill.
    /// </summary>
    [ShowInInspector]
    public static List<MyDirtCreator> all = new List<MyDirtCreator>();

    [SerializeField] private MyBlockBody mbdAni;
    public int coolTimeCount;
    public int curCooltimeCount;
    public int makeItemCount;
    private CollectionGoal cGoal;
    /// <summary>
    /// isHitted, tLife, hitCount and destroyStartSlot carry one hit from Hit to IChangeLayer; while
    /// isHitted is set, further hits and neighbor triggers are ignored.
    /// </summary>
    private bool isHitted;
    private int hitCount;
    private int tLife;
    private Slot destroyStartSlot;
    [ContentSelector] public MyAxeEffect axeEffect;
    [ContentSelector] public NodeEffect nodeEffect;
    [SerializeField] private Transform ballStartPos;
    private WaitForSeconds waitEfs;
    [SerializeField] private MyGageOnOff mgage;

    public int MaxLayer = 4;
    private int initalLayer;
    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;
    private GameObject dummy;
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;
    public int layer { get; set; }
    public int destroyReward => 3;
    public int destroyLayerReward => 1;
    [SerializeField] private Sprite icon;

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
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        // Each subscription here is removed in OnKill, so a killed block stops reacting to these
        // global events.
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onMySessionStart.AddListener(OnMySessionStart);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        base.Initialize();
        waitEfs = new WaitForSeconds(.1f);
    }

    public override void OnKill()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onMySessionStart.RemoveListener(OnMySessionStart);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        all.Remove(this);
        base.OnKill();
    }

    private void OnMySessionStart()
    {
        // Caches the collection goal whose target is Dirt, if any, so SpawnItem can count newly
        // created Dirt toward it.
        cGoal = ILiveContent.GetAll<CollectionGoal>().FirstOrDefault(x => x.target is Dirt);
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    private int matchData = -1;

    private bool CanHit()
    {
        // Returns true only on the first call for each distinct rule.matchDate value, then records
        // that value so later calls with it return false.
        if (matchData == SessionInfo.current.rule.matchDate) return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Only plain chips count, not stones or bombs, and only when Matching destroys them in a slot
    /// straight-adjacent to this one. Nothing happens while a hit is pending, during destruction,
    /// or at zero layers.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
            return;
        if (destroying)
            return;
        if (layer <= 0)
            return;
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;
        if (!(content is IChip))
            return;
        if (content is StoneChip || content is IBomb)
            return;
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
            return;
        
        slot.HitAndScore(content.context);
    }

    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (!isActiveContent) return 0;
        if (destroying) return 0;
        if (context == null) return 0;
        if (layer <= 0) return 0;

        if (context == null || context.group == null) return 0;
        if (isHitted) return 0;
        isHitted = true;
        tLife = layer;
        // For matching, damage is the number of group slots that are this slot or its straight
        // neighbors, so a five-chip match with two chips beside this block gives hitCount 2. Any
        // other reason deals exactly 1 and, with no start slot, shows no axe effects.
        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            hitCount = context.group.Count(s
                => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            hitCount = 1;
        }

        return base.Hit(context);
    }

    public void OnChangeLayer(int layer)
    {
        if (layer < 0) return;
        StartCoroutine(IChangeLayer(layer));
    }

    private IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        // One axe effect per point of damage is launched 0.1 s apart from the match start slot,
        // and each arrival lowers the shown hearts by one.
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var c = Content.Emit(axeEffect);
                c.SetChipColor(destroyStartSlot.color);
                c.transform.position = destroyStartSlot.transform.position;
                c.SetTarget(slot.transform);
                c.Play();

                c.onReach += () =>
                {
                    reachCount++;
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }

            // Damage is applied only after every launched effect has arrived, so the layer changes
            // once the visuals land.
            while (tHit != reachCount)
            {
                yield return null;
            }
        }
        // For example, tLife 3 and hitCount 2 leave layer 1 and play Hit, while tLife 2 and
        // hitCount 3 give -1, which is clamped to 0 and starts destruction.
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);

        isHitted = false;
        tLife = hitCount = 0;
        destroyStartSlot = null;


        if (layer > 0)
        {
            sound.Play("Hit");
            mbdAni.SetLayer(layer);
        }
        else
        {
            sound.Play("Destroying");
            mbdAni.SetState(MyRandomAniBase.StateType.Destroy);
            MyDestroy();
        }
    }

    private WaitForSeconds wfs = new WaitForSeconds(0.1f);

    public IEnumerator Destroying()
    {
        // Counts this destruction toward the daily quest, then waits for the destroy animation.
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.DirtCreator, 1);
        yield return StartCoroutine(mbdAni.ICheckDestroyAni());
    }


    public static IEnumerator ReactionAll(bool isForce)
    {
        // Candidates are fully active slots that hold content and contain no MySlotActiveModifier
        // or IMyInfectionExcept content; the same list is shared by all creators in this pass.
        var targetsAll = new List<Slot>(Slot.allActive.Values.Where
        (x =>
        x.isTotalActiveSlot
        && x.GetCurrentContent() != null
        && x.Content().Count() > 0
        && !x.Content().Any
        (y=>
        y is MySlotActiveModifier || y is IMyInfectionExcept
        )
        ));
        for (var i = 0; i < all.Count; i++)
        {
            if (all[i].slot.IsMatchable)
                yield return all[i].ICheckAndReaction(targetsAll, isForce);
        }
    }


    private IEnumerator ICheckAndReaction(List<Slot> allTargets, bool isForce)
    {
        if (!slot.isTotalActiveSlot || !slot._IsMatchable)
            yield break;
        // A creator never targets its own slot.
        if (allTargets.Contains(slot))
            allTargets.Remove(slot);
        // The cooldown rises by one per pass. With coolTimeCount 3, the first two passes return
        // here and the third fires; a forced pass fires regardless.
        curCooltimeCount++;
        mgage.SetGageOn(curCooltimeCount);
        if (!isForce && curCooltimeCount < coolTimeCount)
            yield break;
        curCooltimeCount = 0;
        // Takes makeItemCount random targets, or all remaining ones when fewer exist:
        // makeItemCount 2 with five candidates picks 2, and with one candidate picks 1.
        var picked = new List<Slot>(allTargets).PickRandom(allTargets.Count > makeItemCount ? makeItemCount : allTargets.Count).ToList();
        // This block stays in ISlotContent.gravityLockers for the whole emission loop and is
        // removed after it.
        ISlotContent.gravityLockers.Add(this);
        for (int i = 0; i < picked.Count; i++)
        {
            sound.Play("Fire");
            mbdAni.SetState(MyRandomAniBase.StateType.Heal);
            yield return waitEfs;
            var s = picked[i];
            var effect = Content.Emit(nodeEffect);
            effect.transform.position = ballStartPos.position;
            effect.SetTarget(s.transform);
            effect.Play();
            // Dirt is spawned when the effect reaches the slot, not when it is launched.
            effect.onReach += () => { SpawnItem(s); };
            yield return waitEfs;
        }


        mgage.SetGageOn(curCooltimeCount);
        // Dropping the picked slots from the shared list stops later creators in the same pass
        // from choosing them again.
        allTargets.RemoveAll(x => picked.Contains(x));
        ISlotContent.gravityLockers.Remove(this);
    }


    private void SpawnItem(Slot targetSlot)
    {
        // A slot that already has Dirt gains one layer instead of a second Dirt, and the goal
        // count is not raised in that case.
        var dirt = targetSlot.GetAllModifier.FirstOrDefault(x => x is Dirt);
        if (dirt)
        {
            (dirt as Dirt).AddLayer(1);
            return;
        }

        // A new Dirt is attached, parented to the slot and set up with one layer; only this path
        // increments the collection goal.
        var item = Content.Emit<Dirt>();
        item.transform.position = targetSlot.transform.position;
        targetSlot.AttachContent(item);
        item.transform.SetParent(targetSlot.transform);

        item.slot = targetSlot;
        item.OnSetupByContentInfo(targetSlot, 1);

        if (cGoal)
            cGoal.AddCount(1);
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Fire";
        yield return "Destroying";
    }

    public override void Serialize(XElement xContent)
    {
        // Deserialize reads these keys back, and each attribute must be present and hold an
        // integer for int.Parse to succeed.
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(CoolTimeKey, coolTimeCount));
        xContent.Add(new XAttribute(MakeItemCountKey, makeItemCount));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);
        slotContent[MakeItemCountKey].Int = int.Parse(xContent.Attribute(MakeItemCountKey).Value);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        // Layer is raised to at least 1 and kept as the healing cap, and the cooldown is capped at
        // IBlock.CoolTimeMaxCount.
        layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);
        initalLayer = layer;
        coolTimeCount = info[CoolTimeKey].Int;
        coolTimeCount = Mathf.Min(IBlock.CoolTimeMaxCount, coolTimeCount);
        makeItemCount = info[MakeItemCountKey].Int;
        mbdAni.SetInit(layer);
        OnSetup(slot, ItemColor.Unknown);
        all.Add(this);
        mgage.Initalize(coolTimeCount, 0);
        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
            movingSlotLockMark.SetActive(isMovingSlotLock);
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public bool CanHeal()
    {
        // Healing is allowed only below the starting layer and not during destruction; Heal adds
        // one layer up to that starting value.
        return initalLayer != layer && !destroying;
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


    public void EndSlotMovingFinish()
    {
        
        // Expects dummy from EndSlotMovingStart; it destroys that copy and restores each effect
        // object's saved active state.
        Destroy(dummy.gameObject);
        foreach (var f in effectState)
            f.Key.SetActive(f.Value);
        effectState.Clear();
        if (bodyMask)
            bodyMask.SetMaskInteraction(false);
        dummy = null;
    }

    private Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    /// <summary>
    /// Before a slot move, turns on mask interaction, hides the effect objects after recording
    /// their active state, and returns the transform of a fresh body copy, destroying any previous
    /// copy first.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
            bodyMask.SetMaskInteraction(true);
        
        effectState.Clear();
        if (effectGos != null)
        {
            for (int a = 0; a < effectGos.Length; a++)
            {
                effectState.Add(effectGos[a], effectGos[a].activeSelf);
                effectGos[a].SetActive(false);
            }
        }

        if (dummy)
            Destroy(dummy.gameObject);
        dummy = Instantiate(bodyRoot);
        if (dummy)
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

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }
}

/// <summary>
/// Move-type reaction with priority 101 that is suitable whenever a MyDirtCreator is live.
/// </summary>
public class MyDirtCreatorReaction : Reaction
{
    public override void MyInital()
    {
    }

    public override int GetPriority()
    {
        return 101;
    }

    public override bool IsSuitable()
    {
        return ILiveContent.Contains<MyDirtCreator>();
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        Debug.Log("MyDirtCreatorReaction  React ");
        if (MyDirtCreator.all.Count <= 0)
        {
            yield break;
        }

        // Runs a non-forced pass only if at least one registered creator sits in a matchable slot.
        if (MyDirtCreator.all.Where(x => x.slot.IsMatchable).Count() <= 0)
            yield break;

        yield return MyDirtCreator.ReactionAll(false);
    }
}
