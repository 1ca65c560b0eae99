/*
 * Implements a multi-cell block that loses layers when chips matched beside it are cleared, and
 * that jumps to a new spot on the board every few reaction passes. Matches reach it through the
 * slot-content-destroyed listener, which calls HitAndScore on its slot. Hit then counts how many
 * matched cells touch the block, and IChangeLayer plays one axe effect per hit before subtracting
 * them. Afterwards it either updates the body animation or destroys the block. The reaction pass
 * calls ReactionAll, which runs ICheckAndReaction on every registered block to advance its
 * cooldown gauge and, when due, jump, clear the chips under the landing cells and set up there.
 * OnSetupByContentInfo must run first: it reads layer and cooldown, registers the block in all and
 * builds hitterSlots.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using Puppet2D;
using Sirenix.OdinInspector;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.Events;
using Math = Yurowm.GameCore.Math;

public class BigJumpNMoveBlcok : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyGetIcon, IMyHealerTarget, IMyBlockHitProcess
{
    /// <summary>
    /// Footprint in slots; Shape walks it column by column, so the default 2×2 yields (0,0), (0,1),
    /// (1,0), (1,1).
    /// </summary>
    public int2 size = new int2(2, 2);

    /// <summary>
    /// Only reported by GetLayerCount; the live layer comes from the saved content info at setup.
    /// </summary>
    public int MaxLayer = 8;

    /// <summary>
    /// Last rule.matchDate seen by CanHitBomb; -1 lets the first call pass.
    /// </summary>
    private int matchData = -1;
    [SerializeField] private MyBlockBody mbdAni;
    /// <summary>
    /// coolTimeCount is the number of reaction passes between jumps, clamped to 1..CoolTimeMaxCount
    /// at setup; curCooltimeCount counts passes since the last jump and drives the gauge.
    /// </summary>
    public int coolTimeCount = 0;
    public int curCooltimeCount = 0;
    public const string CoolTimeKey = "CT_count";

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

    #region 레이어관련
    public int layer { get; set; }
    public int destroyReward => 12;

    public int destroyLayerReward => 1;

    public int GetLayerCount()
    {
        return MaxLayer;
    }
    #endregion
    public static readonly int MinimumLayerCount = 4;

    [Sirenix.OdinInspector.ShowInInspector]
    public static List<BigJumpNMoveBlcok> all = new List<BigJumpNMoveBlcok>();
    private WaitForSeconds wfs_1f;
    public override bool CanItContainChip()
    {
        return false;
    }

    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        // One-second wait reused by ICheckAndReaction around the jump and the chip clearing.
        wfs_1f = new WaitForSeconds(1f);
    }

    public override void OnKill()
    {
        // Removes the same handlers Initialize added and unregisters from all, so a killed block
        // no longer reacts to matches or reaction passes.
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        all.Remove(this);
        base.OnKill();
    }

    void OnPlayingModeChanged(PlayingMode m)
    {
    }

    /// <summary>
    /// Returns true only on the first call for each rule.matchDate value, recording it so later
    /// calls with the same value return false.
    /// </summary>
    private bool CanHitBomb()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Turns a match next to the block into a hit. The destroyed content must be an ordinary chip
    /// (not stone or bomb) cleared by Matching, and one of its straight neighbours must be a
    /// matchable slot of this block. Events are also dropped while a hit is pending, while
    /// destroying, or with no layers left.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted) return;
        if (destroying) return;
        if (layer <= 0) return;
        if (content.context == null || content.context.reason != HitReason.Matching) return;
        if (!(content is IChip)) return;
        if (content is StoneChip) return;
        if (content is IBomb) return;
        if (!content.slot.nearStraightSlot.Values.Any(x => GetSlots().Where(s => s.IsMatchable).Contains(x))) return;

        // The destroyed chip's context is passed on, so Hit sees the whole match group.
        slot.HitAndScore(content.context);
    }

    /// <summary>
    /// Counts damage rather than applying it. For a match, hitCount is the group members found
    /// among hitterSlots plus the block's own matchable slots in the group; e.g. a 3-chip line with
    /// two cells beside the block gives 2. Any other reason counts 1. isHitted then blocks further
    /// hits until IChangeLayer finishes, and tLife saves the layer the damage is subtracted from.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (destroying) return 0;
        if (context == null) return 0;
        if (context.group == null) return 0;
        if (layer <= 0) return 0;
        if (isHitted) return 0;

        if (context.reason == HitReason.Matching)
        {
            // Match origin used by IChangeLayer as the spawn point of the axe effects; null skips
            // them.
            destroyStartSlot = context.myStartSlot;
            hitCount = hitterSlots.Count(x => context.group.Where(y => y != null).Contains(x));
            hitCount += GetSlots().Where(x => x.IsMatchable).Count(x => context.group.Where(y => y != null).Contains(x));
        }
        else
        {
            destroyStartSlot = null;
            hitCount = 1;
        }

        if (hitCount <= 0)
            return 0;

        isHitted = true;
        tLife = layer;
        return base.Hit(context);
    }

    /// <summary>
    /// The argument is only checked for a negative value; the new layer is computed in IChangeLayer
    /// from tLife and hitCount.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
            return;
        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// Emits hitCount axe effects 0.1 s apart, from the match origin to random cells of the block,
    /// and waits until all have arrived. Then layer = tLife - hitCount, floored at 0; e.g. tLife 3
    /// with 5 hits gives 0 and destroys the block, while tLife 5 with 2 hits leaves 3.
    /// </summary>
    IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Content.Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(GetSlots().GetRandom().transform);
                effect.Play();
                effect.onReach += () =>
                {
                    reachCount++;
                    // layer still holds the pre-hit value here, so the hearts count down one per
                    // arrival.
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }
            while (tHit != reachCount)
                yield return null;
        }
        // Clearing isHitted reopens the block to hits and match events.
        isHitted = false;
        sound.Play("Hit");
        destroyStartSlot = null;
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        if (layer <= 0 && !destroying)
        {
            MyDestroy();
        }
        else
        {
            mbdAni.SetLayer(layer);
        }
    }

    /// <summary>
    /// Plays the death animation and finishes only when its callback clears wait. Half the time the
    /// body jumps to a random point outside the field while spinning and growing. Otherwise a
    /// carrier effect targets a random cell of the block, and the destroy animation runs first.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard, 1);
        mbdAni.SetLayer(0);
        bool wait = true;
        if (Random.value > 0.5f)
        {
            sound.Play("Destroy");
            mbdAni.mTrans.DOJump(MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide(2f, 2f), 1f, 1, 1.5f)
                .OnComplete(() =>
                {
                    wait = false;
                });
            mbdAni.mTrans.DORotate(Vector3.forward * Random.Range(10, 90), 1.5f);
            mbdAni.mTrans.DOScale(Vector3.one * 1.5f, 1.5f).SetEase(MyGameAssistant.GetRandomEase());
        }
        else
        {
            sound.Play("Sleep");
            var effect = Content.Emit(carrierEffect);
            effect.SetTarget(GetSlots().GetRandom().transform.position, mbdAni.mTrans, () =>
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

    /// <summary>
    /// Runs each registered block's reaction one after another, so later blocks pick from targets
    /// already narrowed by earlier jumps.
    /// </summary>
    public static IEnumerator ReactionAll(bool isForce, List<Slot> targets)
    {
        for (int i = 0; i < all.Count; i++)
            yield return all[i].ICheckAndReaction(targets, isForce);
    }

    /// <summary>
    /// Moves every SetSortingLayer entry currently on the sorting layer named from onto to and
    /// refreshes it; entries on other layers are left alone.
    /// </summary>
    private void SetSortingOrder(string from, string to)
    {
        if (ssl != null)
        {
            int layerID = SortingLayer.NameToID(to);
            for (int i = 0; i < ssl.Length; i++)
            {
                if (SortingLayer.IDToName(ssl[i].sorting.layerID) == from)
                {
                    ssl[i].sorting.layerID = layerID;
                    ssl[i].RefreshTarget();
                }
            }
        }
    }

    /// <summary>
    /// Gap between successive axe effects in IChangeLayer.
    /// </summary>
    WaitForSeconds wfs = new WaitForSeconds(0.1f);

    /// <summary>
    /// Advances the cooldown on every pass, even when the block cannot act. It jumps only when
    /// CheckAllMatchableSlots passes and either isForce is set or the count has reached
    /// coolTimeCount. Up to 10 random picks from allTargets are tried with CheckDestiney; a null
    /// pick or 10 failures end the pass without resetting the count.
    /// </summary>
    public IEnumerator ICheckAndReaction(List<Slot> allTargets, bool isForce)
    {
        
        curCooltimeCount++;
        mgage.SetGageOn(curCooltimeCount);

        if (!CheckAllMatchableSlots())
        {
            yield break;
        }
        if (!isForce && curCooltimeCount < coolTimeCount)
        {
            yield break;
        }
        int count = 10;
        List<Slot> checkedSlots = new List<Slot>();
        bool isCheckComplete = false;
        Slot destiney = null;
        while (count > 0)
        {
            count--;
            destiney = allTargets.GetRandom();
            if (destiney == null)
            {
                isCheckComplete = false;
                break;
            }

            if (BigObjectHelper.CheckDestiney(destiney, checkedSlots, this))
            {
                isCheckComplete = true;
                break;
            }
        }
        if (!isCheckComplete)
        {
            Debug.Log(name + "    ICheckAndReaction  destiney not found ");
            yield break;
        }
        // Reset only once a destination is confirmed.
        curCooltimeCount = 0;
        // Drawn above the board during the jump, then put back on Chips after landing.
        SetSortingOrder("Chips", "UI");
        sound.Play("Jump");
        mbdAni.SetState(MyRandomAniBase.StateType.Heal);

        bool isWait = true;
        transform.DOJump(
            destiney.transform.position, 1f, 1, 1f).OnComplete(() =>
            {
                isWait = false;
            });

        // The jump tween lasts 1 s; this wait plus the loop cover both the timer and the tween's
        // completion.
        yield return wfs_1f;
        while (isWait)
        {
            yield return null;
        }


        SetSortingOrder("UI", "Chips");

        // The old cells drop their block reference before the landing cells are claimed.
        for (int i= 0; i < GetSlots().Count; i++)
            GetSlots()[i].block = null;

        var landingSlots = BigObjectHelper.GetDestinyShapSlots(destiney, this);
        if (landingSlots == null || landingSlots.Count == 0)
            yield break;

        // Chips under the landing cells are flung to random off-field points over 0.95 s, just
        // under the 1 s wait that follows.
        for (int i = 0; i < landingSlots.Count; i++)
        {
            var chip = landingSlots[i].chip;
            if (chip == null)
            {
                continue;
            }    
            
            chip.transform.DOMove(MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide(1f, 1f), 0.95f);
            chip.transform.DORotate(Vector3.forward * Random.Range(10, 90), 0.95f);
            chip.transform.DOScale(Vector3.one * 1.5f, 0.95f).SetEase(MyGameAssistant.GetRandomEase());
        }

        yield return wfs_1f;

        // Each landing cell's chip is detached and hidden so BigSetup finds those cells empty.
        for (int i = 0; i < landingSlots.Count; i++)
        {
            var chip = landingSlots[i].chip;
            landingSlots[i].chip = null;
            if (chip)
                chip.Hide();
        }



        // Occupies the cells from the destination and rebuilds hitterSlots for the new position.
        // It then removes the slots CheckDestiney collected, so the next block in ReactionAll
        // cannot land on them.
        BigSetup(destiney);
        SetHitterSlots();
        allTargets.RemoveAll(x => checkedSlots.Contains(x));
        mgage.SetGageOn(0);
    }


    public override IEnumerator GetAnimationNames()
    {

        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Jump";
        yield return "Destroy";
        yield return "Sleep";
    }

    /// <summary>
    /// Saves layer and the cooldown length under CoolTimeKey; Deserialize reads both back and
    /// throws if either attribute is absent, since Attribute then returns null.
    /// </summary>
    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(CoolTimeKey, coolTimeCount));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);
    }

    /// <summary>
    /// FlipMode is the index of the first FMode name whose parameter is present, defaulting to
    /// None. Reverse always flips the rig; Random flips it on about half the setups.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        IBigBlock.FlipMode mode = IBigBlock.FlipMode.None;
        for (int i = 0; i < IBigBlock.FMode.Length; i++)
        {
            string para = string.Format(IBigBlock.FlipModePara, IBigBlock.FMode[i].ToString());
            if (info.HasParameter(para))
            {
                mode = (IBigBlock.FlipMode)i;
                break;
            }
        }

        if (mode == IBigBlock.FlipMode.Random && Random.value >= 0.5f || mode == IBigBlock.FlipMode.Reverse)
        {
            if (flipRoot)
            {
                var control = flipRoot.GetComponent<Puppet2D_GlobalControl>();
                if (control != null)
                    control.flip = true;
            }
        }

        // Layer is raised to at least 1, so a saved 0 gives 1; initalLayer keeps that value, and
        // healing is capped at it.
        layer = info["layer"].Int;
        initalLayer = layer = Mathf.Max(1, layer);


        coolTimeCount = info[CoolTimeKey].Int;
        // Cooldown is kept within 1 to CoolTimeMaxCount; a saved 0 becomes 1.
        coolTimeCount = Mathf.Min(IBlock.CoolTimeMaxCount, Mathf.Max(1, coolTimeCount));

        mgage.Initalize(coolTimeCount, 0);

        mbdAni.SetInit(layer);
        OnSetup(slot, ItemColor.Unknown);
        // Registration here is what ReactionAll and the reaction's checks see.
        all.Add(this);
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
        SetHitterSlots();
    }

    /// <summary>
    /// Gathers the straight neighbours of every cell, removes duplicates, then drops the block's
    /// own cells; for a 2×2 block with a full ring of neighbours this leaves 8 slots.
    /// </summary>
    void SetHitterSlots()
    {
        var slots = GetSlots();
        hitterSlots.Clear();
        hitterSlots = slots.SelectMany(s => s.nearSlot).Where(s => s.Key.IsStraight()).Select(s => s.Value).Distinct().ToList();
        hitterSlots.RemoveAll(s => slots.Contains(s));
    }

    #region Row & Column
    [SerializeField]
    private SetSortingLayer[] ssl;
    #endregion

    #region Jump&Slot
    [SerializeField]
    private Transform flipRoot;
    #endregion

    #region HitterSlots
    /// <summary>
    /// BigChip에 플레이어가 터치시 몇 개까지 터트릴수 있는 지 정하는 인접한 슬롯 리스트
    /// </summary>
    public List<Slot> hitterSlots;
    #endregion;

    #region HitProcess
    private Slot destroyStartSlot;
    private bool isHitted;
    private int tLife;
    public int hitCount;
    [ContentSelector]
    public MyAxeEffect axeEffect;
    #endregion

    public UnityEngine.Sprite GetIcon(ItemColor c)
    {
        return icon;
    }

    #region Healer
    /// <summary>
    /// True while damaged (layer differs from the setup value) and not being destroyed.
    /// </summary>
    public bool CanHeal()
    {
        return initalLayer != layer && !destroying;
    }

    /// <summary>
    /// Restores one layer, never beyond the value set at setup.
    /// </summary>
    public void Heal()
    {
        layer++;
        layer = Mathf.Min(layer, initalLayer);
        mbdAni.SetLayer(layer);
    }
    [ContentSelector]
    public BlockCarrierEffect carrierEffect;
    #endregion

    int initalLayer;

    [SerializeField]
    Sprite icon;


    #region CooldDown
    [SerializeField]
    MyGageOnOff mgage;
    #endregion

    public Slot GetSlot()
    {
        return slot;
    }
}
