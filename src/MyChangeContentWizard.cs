/*
 * A layered board block that loses layers when chips beside it are cleared by matches, and that
 * now and then turns other board pieces into a content drawn by weight from its own list. Damage
 * comes in through Hit, and a listener on destroyed content forwards matches in straight neighbour
 * slots to it; IChangeLayer then plays axe effects and applies the damage that Hit saved.
 * Reactions run ICheckAndReaction on each live instance in the static all list, and the instances
 * share one target list from which picked slots are removed. The case lists stay empty until
 * OnSetupByContentInfo runs, and an instance with an empty list finishes without acting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using DigitalRuby.ThunderAndLightning;
using MyUtils;
using Stores;
using UnityEngine;
using Yurowm.GameCore;

public class MyChangeContentWizard : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem, IMyHealerTarget, IMyGetIcon,
    IMyBlockHitProcess
{
    /// <summary>
    /// Keys shared by Serialize, Deserialize and OnSetupByContentInfo; Deserialize appends a
    /// running number to the case keys (CR_case1, CR_case2, ...), and setup finds them again with a
    /// name Contains test.
    /// </summary>
    public const string CoolTimeKey = "CT_count";

    public const string MakeItemCountKey = "CR_makeCount";

    public const string ContentRandomCaseKey = "CR_case";

    /// <summary>
    /// Each case stores its weight as a parameter inside its own serialized content, under this key
    /// or TargetWeightParameter.
    /// </summary>
    public const string ContentWeightParameter = "CW_parameter";

    public const string TargetRandomCaseKey = "TR_case";

    public const string TargetWeightParameter = "TW_parameter";

    [SerializeField] private MyBlockBody mbdAni;

    [SerializeField] private Transform lazerEndPoint;

    [SerializeField] private Transform lazerStartPoint;

    [SerializeField] private LightningBoltPrefabScript ligtningEffect;

    /// <summary>
    /// Number of non-forced reactions skipped before one fires; setup clamps it to at least 1.
    /// </summary>
    public int coolTimeCount;

    /// <summary>
    /// Progress toward coolTimeCount, mirrored on the gage and reset to 0 when the wizard fires.
    /// </summary>
    public int curReactionCount;

    /// <summary>
    /// Upper limit on slots converted per firing; fewer are converted when fewer candidates exist.
    /// </summary>
    public int makeItemCount;

    public int MaxLayer = 4;

    private WaitForSeconds effectEfs;

    private WaitForSeconds waitEfs;

    /// <summary>
    /// Set by Hit and cleared at the end of IChangeLayer, so further hits and forwarded matches are
    /// ignored while one hit's damage is animated.
    /// </summary>
    private bool isHitted;

    /// <summary>
    /// Damage of the pending hit, applied by IChangeLayer.
    /// </summary>
    private int hitCount;

    /// <summary>
    /// Layer value at the moment of the hit, the base the damage is subtracted from.
    /// </summary>
    private int tLife;

    /// <summary>
    /// Origin of the axe effects; null for non-matching hits, which skips the effects.
    /// </summary>
    private Slot destroyStartSlot;

    [ContentSelector] public MyAxeEffect axeEffect;

    [ContentSelector] public IEffect targetEffect;

    [SerializeField] private MyGageOnOff mgage;

    [SerializeField] private Sprite questionSprite;

    /// <summary>
    /// Pool deciding what gets created on the board.
    /// </summary>
    [NonSerialized] public List<ChangeContentRandomCase> cases = new List<ChangeContentRandomCase>();

    /// <summary>
    /// Pool deciding which existing content type gets replaced.
    /// </summary>
    [NonSerialized] public List<TargetContentRandomCase> tCases = new List<TargetContentRandomCase>();

    /// <summary>
    /// Content to create on the next firing, chosen in advance so its icon can be shown; null when
    /// no valid case could be picked.
    /// </summary>
    private SlotContent nextContent;

    private ItemColor nextContentColor;

    [SerializeField] private SpriteRenderer targetIcon;

    /// <summary>
    /// Ceiling for Heal, taken from the level data.
    /// </summary>
    private int initalLayer;

    [SerializeField] private GameObject bodyRoot;

    [SerializeField] private GameObject movingSlotLockMark;

    private bool isMovingSlotLock;

    [SerializeField] private GameObject[] effectGos;

    /// <summary>
    /// Active state of each effect object, saved while the slot moves and restored afterwards.
    /// </summary>
    private Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    private MySpriteRendererMaskInterAction bodyMask;

    [Sirenix.OdinInspector.ShowInInspector]
    public static List<MyChangeContentWizard> all = new List<MyChangeContentWizard>();

    /// <summary>
    /// Clone of bodyRoot shown while the slot is moving.
    /// </summary>
    private GameObject dummy;

    /// <summary>
    /// -1 means no matchDate has been seen yet.
    /// </summary>
    private int matchData = -1;

    public int layer { get; set; }

    public int destroyReward
    {
        get { return 5; }
    }

    public int destroyLayerReward
    {
        get { return 1; }
    }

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
        // Both listeners are removed in OnKill; the removal stops a killed block from still
        // reacting to events.
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        ligtningEffect.Destination = lazerEndPoint.gameObject;
        ligtningEffect.enabled = false;
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        effectEfs = new WaitForSeconds(0.25f);
        waitEfs = new WaitForSeconds(0.25f);
        base.Initialize();
    }

    public override void OnKill()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        all.Remove(this);
        base.OnKill();
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    /// <summary>
    /// Returns true once per distinct matchDate and remembers it, so a second call with the same
    /// value returns false.
    /// </summary>
    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    WaitForSeconds wfs = new WaitForSeconds(0.1f);

    /// <summary>
    /// Forwards only chips destroyed by matching, excluding stones and bombs, whose slot has this
    /// block's slot among its straight neighbours.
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
        if (content is StoneChip)
            return;
        if (content is IBomb)
            return;
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
            return;
        // Hits this slot with the match's own context, so Hit can count how much of the group
        // touches the block.
        slot.HitAndScore(content.context);
    }


    /// <summary>
    /// Returns 0 without damage when inactive, destroying, out of layers, lacking a group, or still
    /// animating an earlier hit.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (isActiveContent == false)
            return 0;
        if (destroying)
            return 0;
        if (layer <= 0)
            return 0;
        if (context == null || context.group == null)
            return 0;
        if (isHitted)
            return 0;
        isHitted = true;
        tLife = layer;
        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            // Damage equals the group slots that are this slot or its straight neighbours; for
            // example, a group of 4 holding two neighbours gives hitCount 2.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            // Any hit that is not a match deals exactly one layer.
            hitCount = 1;
        }
        return base.Hit(context);
    }

    /// <summary>
    /// Negative values are ignored; the new layer is computed from tLife and hitCount saved by Hit,
    /// not from the argument.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
            return;
        StartCoroutine(IChangeLayer(layer));
    }

    private IEnumerator IChangeLayer(int _layer)
    {
        var tHit = hitCount;
        int reachCount = 0;
        // One axe per point of damage, launched 0.1 s apart; each arrival lowers the heart display
        // by one.
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                MyAxeEffect c = Content.Emit(axeEffect);
                c.SetChipColor(destroyStartSlot.color);
                c.transform.position = destroyStartSlot.transform.position;
                c.SetTarget(slot.transform);
                c.Play();
                c.onReach += () =>
                {
                    reachCount += 1;
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }

            // Damage is applied only after every axe has arrived.
            while (tHit != reachCount)
                yield return null;
        }

        // For example, tLife 3 with hitCount 2 leaves 1 layer; with hitCount 5 it gives -2,
        // clamped to 0, which destroys the block.
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        isHitted = false;
        // Clearing the flag and counters lets the next hit be accepted.
        tLife = hitCount = 0;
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

    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard, 1);
        yield return StartCoroutine(mbdAni.ICheckDestroyAni());
    }

    /// <summary>
    /// Runs every instance at once and ends only when each has called its completion callback,
    /// which brings count back to zero.
    /// </summary>
    public static IEnumerator ReactionAll(bool isForce, Action onFinish)
    {
        // One list shared by all instances, so a slot picked by one wizard is no longer offered to
        // the next.
        List<Slot> allTargets = new List<Slot>(Slot.allActive.Values.Where(x => x.isTotalActiveSlot));
        var count = 0;
        for (int i = 0; i < all.Count; i++)
        {
            count += 1;
            all[i].StartCoroutine(all[i].ICheckAndReaction(allTargets, isForce, () => { count -= 1; }));
        }

        while (count > 0)
            yield return null;
        if (onFinish != null)
            onFinish();
    }

    /// <summary>
    /// Calls onFinish on every return path; otherwise the caller's counter never reaches zero and
    /// it waits forever.
    /// </summary>
    public IEnumerator ICheckAndReaction(List<Slot> allTargets, bool isForce, Action onFinish)
    {
        if (allTargets.Contains(slot))
            allTargets.Remove(slot);
        if (tCases.Count == 0 || cases.Count == 0)
        {
            if (onFinish != null)
                onFinish();
            yield break;
        }

        // With coolTimeCount 3, three non-forced calls only raise the counter to 1, 2, 3; the
        // fourth fires and resets it. Forced calls always fire.
        if (!isForce && curReactionCount < coolTimeCount)
        {
            if (onFinish != null)
                onFinish();
            curReactionCount += 1;
            mgage.SetGageOn(curReactionCount);
            yield break;
        }
        else
        {
            curReactionCount = 0;
            mgage.SetGageOn(0);
        }

        // Weighted pick: a value in [0, total] is reduced by each shuffled weight until it reaches
        // 0. With weights 1 and 3 and a value of 2.5, the weight-3 case is the one that brings it
        // to 0 or below when it comes after the weight-1 case; the shuffle varies which case wins.
        float totalweight = tCases.Sum(c => c.weight);
        float pickedValue = UnityEngine.Random.Range(0, totalweight);
        ISlotContent targetContent = null;
        tCases.Shuffle();
        SlotContent sc = null;
        foreach (var tCase in tCases)
        {
            pickedValue -= tCase.weight;
            if (pickedValue <= 0)
            {
                // The target prefab only sets which type and colour of content may be replaced.
                sc = tCase.content.Clone();
                if (!Content.GetPrefab<ISlotContent>(sc.name))
                {
                    if (onFinish != null)
                        onFinish();
                    Debug.LogError(name + " " + slot.position + "  ICheckAndReaction    !targetSlotContent  " + sc.name);
                    yield break;
                }

                targetContent = Content.GetPrefab<ISlotContent>(sc.name);
                targetContent.name = sc.name;
                break;
            }
        }

        if (targetContent == null)
        {
            if (onFinish != null)
                onFinish();
            yield break;
        }

        // Without a prepared content this call only picks one, so the conversion happens on a
        // later firing.
        if (nextContent == null)
        {
            SetNextContent();
            if (onFinish != null)
                onFinish();
        }
        else
        {
            SlotContent content = nextContent;

            // A colour named in the case passes through the session colour mask; a missing or
            // unmapped colour becomes a random mask colour.
            ItemColor targetCplor = ItemColor.Uncolored;
            if (targetContent is IColored cc)
            {
                if (ItemColorUtils.IsColored(cc.color) || sc.HasParameter("color"))
                {
                    var cacheP = sc["color"];
                    if (ItemColorUtils.IsPhysicalColor(cacheP.ItemColor) && SessionInfo.current.colorMask.ContainsKey(cacheP.ItemColor))
                    {
                        targetCplor = SessionInfo.current.colorMask[cacheP.ItemColor];
                    }
                    else
                    {
                        targetCplor = SessionInfo.current.colorMask.Values.GetRandom();
                    }
                }
            }

            var contentIsBlockType = Content.GetPrefab<ISlotContent>(content.name) is IBlock;
            List<Slot> candidates = new List<Slot>();
            // A slot qualifies when its current content is not a JustDestroyOnExplosion and has
            // exactly the target prefab's type, and, for block content, the slot holds no block.
            // An uncolored, universal or non-physical target colour accepts any colour; otherwise
            // the colours must match.
            candidates = allTargets.Where(x =>
            {
                if (contentIsBlockType == false ||
                    (contentIsBlockType && x.block == null)) // 같은 타입의 이미 블럭이 아니라면. 보통은 그런 경우일 듯 하지만. 혹시나 해서 ㅡ ㅡ;
                {
                    if (x.GetCurrentContent() != null) // 체인지 대상이
                    {
                        if (!(x.GetCurrentContent() is JustDestroyOnExplosion)) // 폭탄은 제외, 폭탄은 계속 터져야 함 ヘ(◎ロ◎;)ヘ
                        {
                            if (x.GetCurrentContent().GetType() == targetContent.GetType()) //  폭탄이 아니면서, 대상과 생성할 대상의 타입이 일치하는 경우.
                            {
                                if (targetCplor == ItemColor.Uncolored || ItemColorUtils.IsUniversalColor(targetCplor))
                                {
                                    return true;
                                }
                                else if (!ItemColorUtils.IsPhysicalColor(targetCplor) ||
                                         (x.GetCurrentContent() is IColored && (x.GetCurrentContent() as IColored).color == targetCplor))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }).ToList();
            var picked = candidates.PickRandom(candidates.Count >= makeItemCount ? makeItemCount : candidates.Count).ToList();

            // Removing the picks from the shared list keeps other instances in the same pass from
            // choosing them.
            allTargets.RemoveAll(x => picked.Contains(x));

            // Gravity is held for this block until every spawn has finished.
            ISlotContent.gravityLockers.Add(this);
            
            // Per target: effect and targeting sound, 0.25 s pause, a 0.1 s laser tween to the
            // slot, another 0.25 s, then the spawn.
            foreach (var target in picked)
            {
                var c = Content.Emit<IEffect>(targetEffect);
                c.transform.position = target.transform.position;
                c.Play();
                sound.Play("Targeting");
                yield return waitEfs;
                sound.Play("Fire");
                mbdAni.SetState(MyRandomAniBase.StateType.Heal);
                // Resets the bolt end to the start point so each laser travels from the wizard.
                lazerEndPoint.position = lazerStartPoint.position;
                bool isWait = true;
                ligtningEffect.enabled = true;
                lazerEndPoint.DOMove(target.transform.position, 0.1f).SetEase(MyGameAssistant.GetRandomEase())
                    .OnComplete(() => isWait = false);
                while (isWait)
                    yield return null;
                yield return effectEfs;
                ligtningEffect.enabled = false;
                SpawnItem(target, content);
            }

            // Picks the following content right away so the icon shows what comes next.
            SetNextContent();
            ISlotContent.gravityLockers.Remove(this);
            if (onFinish != null)
                onFinish();
        }
    }

    /// <summary>
    /// Places a new instance of the content in the target slot and runs its setup with the same
    /// content info.
    /// </summary>
    private void SpawnItem(Slot targetSlot, SlotContent slotContent)
    {
        var c = Content.Emit<ISlotContent>(slotContent.name);
        c.name = slotContent.name;
        // A chip, or a block that cannot hold a chip, would overlap the existing content, so that
        // content is hidden.
        if (c is IChip ||
            (c is IBlock && (c as IBlock).CanItContainChip() == false))
        {
            if (targetSlot.GetCurrentContent() != null)
            {
                targetSlot.GetCurrentContent().Hide();
            }
        }

        c.transform.position = targetSlot.transform.position;
        targetSlot.AttachContent(c);
        c.transform.SetParent(targetSlot.transform);
        c.slot = targetSlot;
        if (c is INeedToBeSetup)
        {
            (c as INeedToBeSetup).OnSetupByContentInfo(targetSlot, slotContent);
        }

        // Coin chips are hit immediately with no context once spawned.
        if (c is MyCoinChip)
        {
            c.Hit(null);
        }
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Fire";
        yield return "Targeting";
        yield return "Destroying";
    }

    /// <summary>
    /// Writes layer, cooldown and count as attributes, then one child element per case.
    /// </summary>
    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(CoolTimeKey, coolTimeCount));
        xContent.Add(new XAttribute(MakeItemCountKey, makeItemCount));
        foreach (var d in cases)
        {
            xContent.Add(d.Serialize());
        }

        foreach (var d in tCases)
        {
            xContent.Add(d.Serialize());
        }
    }

    /// <summary>
    /// Keeps each case element as raw XML text under a numbered key; the pre-increment makes
    /// numbering start at 1.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);
        slotContent[MakeItemCountKey].Int = int.Parse(xContent.Attribute(MakeItemCountKey).Value);

        int count = 0;
        foreach (var element in xContent.Elements(ContentRandomCaseKey))
        {
            slotContent[ContentRandomCaseKey + (count += 1)].Text = element.ToString();
        }

        count = 0;
        foreach (var element in xContent.Elements(TargetRandomCaseKey))
        {
            slotContent[TargetRandomCaseKey + (count += 1)].Text = element.ToString();
        }
    }

    public class ChangeContentRandomCase
    {
        public SlotContent content;
        public float weight = 1;

        public XElement Serialize()
        {
            // Writes the weight into the case content before serializing it, so the saved XML
            // carries the weight.
            content[ContentWeightParameter].Float = weight;
            return content.Serialize(ContentRandomCaseKey);
        }
    }

    public class TargetContentRandomCase
    {
        public SlotContent content;
        public float weight = 1;

        public XElement Serialize()
        {
            content[TargetWeightParameter].Float = weight;
            return content.Serialize(TargetRandomCaseKey);
        }
    }

    /// <summary>
    /// Same weighted pick as in ICheckAndReaction, but over cases; it also fixes the colour and
    /// updates the icon.
    /// </summary>
    private void SetNextContent()
    {
        // 다음 컨텐츠 정해
        float totalweight = cases.Sum(c => c.weight);
        float pickedValue = UnityEngine.Random.Range(0, totalweight);
        cases.Shuffle();
        SlotContent sc = null;
        for (int i = 0; i < cases.Count; i += 1)
        {
            pickedValue -= cases[i].weight;
            if (pickedValue <= 0)
            {
                sc = cases[i].content.Clone();
                break;
            }
        }

        // An empty case list leaves sc null, shown as the question sprite.
        if (sc == null)
        {
            targetIcon.sprite = questionSprite;
            nextContent = null;
        }
        else
        {
            if (!Content.GetPrefab<ISlotContent>(sc.name))
            {
                targetIcon.sprite = questionSprite;
                Debug.LogError(name + " " + slot.position + "  ICheckAndReaction    !content  " + sc.name);
                nextContent = null;
                return;
            }

            var prefab = Content.GetPrefab<ISlotContent>(sc.name);
            // The chosen colour is written back into the cloned content, so the spawned item gets
            // the colour that the icon shows.
            if (prefab is IColored cc)
            {
                if (ItemColorUtils.IsColored(cc.color) || sc.HasParameter("color"))
                {
                    var cacheP = sc["color"];
                    if (ItemColorUtils.IsPhysicalColor(cacheP.ItemColor) && SessionInfo.current.colorMask.ContainsKey(cacheP.ItemColor))
                    {
                        cacheP.ItemColor = nextContentColor = SessionInfo.current.colorMask[cacheP.ItemColor];
                    }
                    else
                    {
                        cacheP.ItemColor = nextContentColor = SessionInfo.current.colorMask.Values.GetRandom();
                    }
                }
                else
                {
                    nextContentColor = ItemColor.Uncolored;
                }
            }
            else
            {
                nextContentColor = ItemColor.Uncolored;
            }

            targetIcon.sprite = prefab.GetContentIcon(nextContentColor);
            nextContent = sc;
        }
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        initalLayer = layer = info["layer"].Int;

        coolTimeCount = info[CoolTimeKey].Int;
        makeItemCount = info[MakeItemCountKey].Int;

        // Clamps the cooldown to the range 1 to IBlock.CoolTimeMaxCount; for example, 0 from the
        // data becomes 1.
        coolTimeCount = Mathf.Min(IBlock.CoolTimeMaxCount, Mathf.Max(1, coolTimeCount));
        mgage.Initalize(coolTimeCount, 0);

        // Rebuilds both case lists from the numbered text parameters, skipping empty ones and
        // reading each weight back from the parsed content.
        cases = info.parameters
            .Where(x => x.name.Contains(ContentRandomCaseKey))
            .Where(p => !string.IsNullOrEmpty(p.Text))
            .Select(p => SlotContent.Deserialize(XElement.Parse(p.Text)))
            .Select(s => new ChangeContentRandomCase()
            {
                content = s,
                weight = s[ContentWeightParameter].Float
            }).ToList();
        tCases = info.parameters
            .Where(x => x.name.Contains(TargetRandomCaseKey))
            .Where(p => !string.IsNullOrEmpty(p.Text))
            .Select(p => SlotContent.Deserialize(XElement.Parse(p.Text)))
            .Select(s => new TargetContentRandomCase()
            {
                content = s,
                weight = s[TargetWeightParameter].Float
            }).ToList();

        mbdAni.SetInit(layer);

        OnSetup(slot, ItemColor.Unknown);

        // Registration comes before SetNextContent, and a later reaction can then find this
        // instance.
        all.Add(this);
        SetNextContent();

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }


    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    /// <summary>
    /// Healing is possible only below the initial layer count and while not being destroyed.
    /// </summary>
    public bool CanHeal()
    {
        return initalLayer != layer && !destroying;
    }

    public void Heal()
    {
        // For example, with layer 2 of an initial 3, Heal gives 3; the Min cap stops it from going
        // past the initial count.
        layer += 1;
        layer = Mathf.Min(layer, initalLayer);
        mbdAni.SetLayer(layer);
    }

    public Slot GetSlot()
    {
        return slot;
    }

    public void BeforeMoving()
    {
    }

    public void AfterMoving()
    {
    }

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }

    /// <summary>
    /// Undoes EndSlotMovingStart: destroys the dummy, restores each saved effect state and turns
    /// masking off; it needs the dummy created there.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (var e in effectState)
        {
            e.Key.SetActive(e.Value);
        }

        effectState.Clear();
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    /// <summary>
    /// Masks the body, hides the effect objects after saving their states, and returns a fresh
    /// clone of bodyRoot for the slot move to carry.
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

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
