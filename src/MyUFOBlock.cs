/*
 * Implements a UFO block with several layers that rides on a chip, loses layers to adjacent
 * matches, and moves to a neighbouring chip during the reaction phase. A registry of all live UFOs
 * and a static count of moving UFOs are shared with MyUFOBlockReaction. For each accepted match,
 * Hit counts how many matched slots touch the UFO; IChangeLayer flies one axe for each, then
 * subtracts that count and destroys the block at zero. Between matches, the reaction shuffles the
 * UFOs, lets each claim a different adjacent chip, waits until every move finishes, and then asks
 * for gravity.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Yurowm.GameCore;
using MyUtils;
using static DailyQuestManager;


public class MyUFOBlock : IBlock, ILayered, IDestroyable, INeedToBeSetup, IMyMovingSlotItem, IMyGravitableItem, IMyGetIcon, IMyBlockHitProcess
{
    /// <summary>
    /// Registry of live UFOs, filled during setup and emptied by MyReset; MyUFOBlockReaction reads
    /// it.
    /// </summary>
    public static List<MyUFOBlock> all = new List<MyUFOBlock>();
    bool _isReaction;

    /// <summary>
    /// Changes ReactionCount only when the value actually changes, so setting the same value twice
    /// does not change the count.
    /// </summary>
    public bool isReaction
    {
        get => _isReaction;
        set
        {
            if (_isReaction != value)
            {
                _isReaction = value;
                ReactionCount += _isReaction ? 1 : -1;
            }
        }
    }
    /// <summary>
    /// Number of UFOs currently moving; MyUFOBlockReaction waits for it to return to zero.
    /// </summary>
    public static int ReactionCount = 0;

    /// <summary>
    /// The rule's matchDate at the last accepted adjacent match; -1 means none yet.
    /// </summary>
    int matchData = -1;

    public MyBlockBody mbdAni;
    bool isHitted;
    /// <summary>
    /// Number of layers the current hit removes; tLife holds the layer count from before the hit.
    /// </summary>
    private int hitCount;
    private int tLife;
    Slot destroyStartSlot;

    [ContentSelector]
    public MyAxeEffect axeEffect;

    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;

    /// <summary>
    /// Cached 0.1 second wait that spaces out the axe launches.
    /// </summary>
    readonly WaitForSeconds wfs = new WaitForSeconds(0.1f);

    private MySpriteRendererMaskInterAction bodyMask;
    readonly Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    private GameObject dummy;

    /// <summary>
    /// The chip that carries this UFO; the block's transform is a child of the chip's transform.
    /// </summary>
    public IChip parentChip;

    [SerializeField] private Sprite icon;


    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        Project.OnMyShuffle.AddListener(OnMyShuffle);
        base.Initialize();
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
    /// Shared by OnDestroy and OnKill: it destroys any moving copy, removes the listeners, gives
    /// back a pending ReactionCount, leaves the registry and detaches from the parent chip's slot.
    /// </summary>
    void MyReset()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        Project.OnMyShuffle.RemoveListener(OnMyShuffle);

        isReaction = false;
        if (all.Contains(this))
        {
            all.Remove(this);
        }

        if (parentChip && parentChip.slot)
        {
            parentChip.slot.DetachContent(this);
        }
    }

    /// <summary>
    /// After a shuffle, the UFO follows its carrier chip by reattaching to the chip's slot.
    /// </summary>
    void OnMyShuffle()
    {
        slot.DetachContent(this);
        parentChip.slot.AttachContent(this);
        slot = parentChip.slot;
    }

    public int layer { get; set; }
    public int destroyReward => 5;
    public int destroyLayerReward => 1;

    void OnPlayingModeChanged(PlayingMode m)
    {
    }

    /// <summary>
    /// Allows one adjacent-match trigger for each matchDate. Example: with matchDate 8, the first
    /// call stores 8 and returns true, and later calls return false until the date changes.
    /// </summary>
    bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            return false;
        }

        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Any non-stone, non-bomb chip destroyed by a match in a straight-adjacent slot triggers a
    /// hit; colour does not matter.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
        {
            return;
        }

        if (destroying)
        {
            return;
        }

        if (layer <= 0)
        {
            return;
        }

        if (content.context == null || content.context.reason != HitReason.Matching)
        {
            return;
        }

        if (!(content is IChip))
        {
            return;
        }

        if (content is StoneChip || content is IBomb)
        {
            return;
        }

        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        if (!CanHit())
        {
            return;
        }

        slot.HitAndScore(content.context);
        slot.HitAndScore(content.context);
    }

    /// <summary>
    /// Accepts one hit at a time and needs a group. For a match, hitCount is the number of group
    /// slots that are this slot or straight-adjacent to it; for any other reason, it is 1.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (!isActiveContent)
        {
            return 0;
        }

        if (destroying)
        {
            return 0;
        }

        if (layer <= 0)
        {
            return 0;
        }

        if (context == null || context.group == null)
        {
            return 0;
        }

        if (isHitted)
        {
            return 0;
        }

        isHitted = true;
        tLife = layer;

        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            // Example: a three-chip match with two chips next to the UFO gives hitCount 2.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            hitCount = 1;
        }

        return base.Hit(context);
    }

    /// <summary>
    /// The layer argument is not used beyond the sign check; IChangeLayer works out the new layer
    /// from tLife and hitCount.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }

        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// Launches one axe for each hit, 0.1 seconds apart, and waits for all of them to arrive. Then
    /// it sets layer to tLife minus hitCount, clamped at 0, and clears isHitted so later hits are
    /// accepted.
    /// </summary>
    IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;

        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                MyAxeEffect da = Content.Emit(axeEffect);
                da.SetChipColor(destroyStartSlot.color);
                da.transform.position = destroyStartSlot.transform.position;
                da.SetTarget(slot.transform);
                da.Play();
                da.onReach += () =>
                {
                    reachCount++;
                    // layer still holds its value from before the hit here. Example: with layer 3
                    // and two axes, the hearts show 2 and then 1.
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }

            while (tHit != reachCount)
            {
                yield return null;
            }
        }

        // Example: with tLife 4 and hitCount 2, layer becomes 2; with hitCount 5, it is clamped to
        // 0 and the block is destroyed.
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
            mbdAni.SetLayer(layer);
            MyDestroy();
        }
    }

    /// <summary>
    /// Adds one to the daily quest count and then waits for the destroy animation.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(QuestTarget.MyUFOBlock, 1);
        yield return StartCoroutine(mbdAni.ICheckDestroyAni());
    }

    public override bool CanItContainChip()
    {
        return true;
    }

    public int GetLayerCount()
    {
        return 4;
    }

    #region INeedToBeSetup
    /// <summary>
    /// If the slot has no chip, one is created with a random colorMask value so the UFO always has
    /// a carrier. The layer is at least 1 and has no upper limit.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        if (slot.chip == null)
        {
            MonoBehaviourAssistant<FieldAssistant>.main.Add<SimpleChip>(slot, SessionInfo.current.colorMask.Values.GetRandom());
        }

        parentChip = slot.chip;
        transform.SetParent(parentChip.transform);
        layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);
        mbdAni.SetInit(layer);

        if (!all.Contains(this))
        {
            all.Add(this);
        }
    }

    public override void Serialize(System.Xml.Linq.XElement xContent)
    {
        xContent.Add(new System.Xml.Linq.XAttribute("layer", layer));
    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
    }

    /// <summary>
    /// Same attach-and-register steps as OnSetupByContentInfo, but it keeps the current layer and
    /// registers before the chip is created.
    /// </summary>
    public void OnSetup(Slot slot, ItemColor c)
    {
        if (!all.Contains(this))
        {
            all.Add(this);
        }

        if (slot.chip == null)
        {
            MonoBehaviourAssistant<FieldAssistant>.main.Add<SimpleChip>(slot, SessionInfo.current.colorMask.Values.GetRandom());
        }

        parentChip = slot.chip;
        transform.SetParent(parentChip.transform);
        mbdAni.SetInit(layer);
    }

    /// <summary>
    /// Candidate slots for moving to: straight neighbours that are matchable, have no block, and
    /// hold a chip that is neither a bomb nor an ingredient.
    /// </summary>
    public List<Slot> GetMatchNearSlot()
    {
        return slot.nearStraightSlot.Values.Where(
            x => x != null && x.IsMatchable && x.block == null && x.chip != null && !(x.chip is IBomb) && !(x.chip is IngredientChip)).ToList();
    }

    /// <summary>
    /// Picks a random candidate next to this UFO from the shared pool and removes it from the pool,
    /// so two UFOs never claim the same slot. A null pick leaves the UFO where it is.
    /// </summary>
    public void Reaction(List<Slot> totalNearSlot)
    {
        if (!slot.IsMatchable)
        {
            return;
        }

        Slot targetSlot = totalNearSlot.Where(x => slot.nearStraightSlot.Values.Contains(x)).GetRandom();

        if (!targetSlot)
        {
            return;
        }
        totalNearSlot.Remove(targetSlot);
        StartCoroutine(IReaction(targetSlot));
    }

    /// <summary>
    /// Moves ownership to the target's chip: reparents the transform and moves the slot attachment.
    /// The world position is left as it was.
    /// </summary>
    public void ChangeRootChip(Slot targetSlot)
    {
        parentChip = targetSlot.chip;
        slot.DetachContent(this);
        transform.SetParent(parentChip.transform);
        this.slot = targetSlot;
        targetSlot.AttachContent(this);
    }

    /// <summary>
    /// isReaction stays set for the whole glide, so MyUFOBlockReaction waits until the UFO settles
    /// onto the new chip, reaching local zero after 0.7 seconds.
    /// </summary>
    IEnumerator IReaction(Slot target)
    {
        isReaction = true;
        ChangeRootChip(target);

        mbdAni.SetState(MyRandomAniBase.StateType.Heal);
        bool isWait = true;
        transform.DOLocalMove(Vector3.zero, 0.7f).OnComplete(() => isWait = false);

        while (isWait)
        {
            yield return null;
        }
        isReaction = false;
        yield return null;
    }
    #endregion

    #region BaseContent
    /// <summary>
    /// Ends the moving-slot display: it destroys the copy, restores the saved active state of each
    /// effect and turns off mask interaction.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (var x in effectState)
        {
            x.Key.SetActive(x.Value);
        }
        effectState.Clear();

        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    /// <summary>
    /// Turns on mask interaction, saves and hides the effect objects, and returns a fresh copy of
    /// bodyRoot to be moved in the UFO's place.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(true);
        }

        effectState.Clear();
        if (effectGos != null)
        {
            for (int i = 0; i < effectGos.Length; i++)
            {
                effectState.Add(effectGos[i], effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }

        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        dummy = Instantiate(bodyRoot);

        if (dummy)
        {
            return dummy.transform;
        }

        return null;
    }

    public void BeforeMoving() { }

    public void AfterMoving() { }

    public bool IsMovingSlotLockItem()
    {
        return false;
    }

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
    #endregion
}

/// <summary>
/// Reaction step that moves UFOs onto neighbouring chips. It stops early when there are no UFOs, no
/// UFO on a matchable slot, or no candidate slot.
/// </summary>
public class MyUFOBlockReaction : Reaction
{
    public override void MyInital() { }

    public override int GetPriority()
    {
        return 11;
    }

    public override ReactionType GetReactionType()
    {
        return ReactionType.Move;
    }

    public override IEnumerator React()
    {
        if (MyUFOBlock.all.Count <= 0)
        {
            yield break;
        }

        List<MyUFOBlock> targets = MyUFOBlock.all.Where(x => x.slot.IsMatchable).ToList();
        if (targets.Count <= 0)
        {
            yield break;
        }

        // Candidates from all UFOs are merged and deduplicated, so a slot shared by two UFOs can
        // be claimed only once.
        List<Slot> availableNearSlot = targets.SelectMany(x => x.GetMatchNearSlot()).Distinct().ToList();
        if (availableNearSlot.Count <= 0)
        {
            yield break;
        }

        // Shuffling decides which UFO gets first pick of the shared candidates.
        targets.Shuffle();
        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].Reaction(availableNearSlot);
        }

        // The moves run as separate coroutines; this loop waits until none is still running before
        // asking for another match check and returning Gravity.
        while (MyUFOBlock.ReactionCount > 0)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        SessionInfo.current.rule.requireAddMatchReaction = true;
        yield return ReactionResult.Gravity;
    }
}
