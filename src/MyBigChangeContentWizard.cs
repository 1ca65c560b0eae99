/*
 * A block covering several slots that loses layers when matches happen beside it or on its own
 * matchable cells, and spawns new content on the board in timed reaction rounds. Hit counts the
 * matched cells that touch the block and sets isHitted; IChangeLayer then plays axe effects,
 * subtracts that count from the layer snapshot and either updates the body or destroys the block.
 * The static list all lets ReactionAll run every instance's ICheckAndReaction at once and wait for
 * them all. OnSetupByContentInfo reads layer, cooldown, spawn count and the weighted case lists
 * from SlotContent parameters, registers the instance and rolls the first nextContent; OnKill
 * unregisters it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using DigitalRuby.ThunderAndLightning;
using MyUtils;
using Puppet2D;
using Sirenix.OdinInspector;
using UnityEngine;
using Yurowm.GameCore;
using Random = UnityEngine.Random;

public class MyBigChangeContentWizard : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyHealerTarget, IMyGetIcon,IMyBlockHitProcess
{
    /// <summary>
    /// Registry of live instances, iterated by ReactionAll; instances join at the end of
    /// OnSetupByContentInfo and leave in OnKill.
    /// </summary>
    [ShowInInspector] public static List<MyBigChangeContentWizard> all = new List<MyBigChangeContentWizard>();
    public static readonly int MinimumLayerCount = 4;

    /// <summary>
    /// These keys are XML attribute names in Serialize and parameter names in SlotContent; the two
    /// case keys get a numeric suffix in Deserialize and are found again with Contains during
    /// setup.
    /// </summary>
    public const string CoolTimeKey = "CT_count";
    public const string MakeItemCountKey = "CR_makeCount";

    public const string ContentRandomCaseKey = "CR_case";
    public const string ContentWeightParameter = "CW_parameter";

    public const string TargetRandomCaseKey = "TR_case";
    public const string TargetWeightParameter = "TW_parameter";

    [SerializeField] private MyBlockBody mbdAni;

    [SerializeField] private Transform lazerStartPoint;
    [SerializeField] private Transform lazerEndPoint;
    [SerializeField] private LightningBoltPrefabScript ligtningEffect; 
    
    /// <summary>
    /// Number of non-forced reaction rounds skipped before a real reaction; setup clamps it to
    /// between 1 and CoolTimeMaxCount.
    /// </summary>
    public int coolTimeCount;
    /// <summary>
    /// Counts skipped rounds and is reset when a reaction fires. With coolTimeCount 2, rounds go
    /// 0→1 (skip), 1→2 (skip), then 2 is not below 2, so the third round reacts and resets it to 0.
    /// </summary>
    public int curReactionCount;
    /// <summary>
    /// Upper bound on how many matching slots one reaction fills.
    /// </summary>
    public int makeItemCount;

    private WaitForSeconds effectEfs;
    private WaitForSeconds waitEfs;
    /// <summary>
    /// Yields every cell offset of the size rectangle with x in the outer loop; for 2x3 that is six
    /// offsets from (0,0) to (1,2).
    /// </summary>
    public override IEnumerator<int2> Shape()
    {
        for (var x = 0; x < size.x; x++)
        for (var y = 0; y < size.y; y++)
            yield return new int2(x, y);
    }

    public int2 size = new int2(2, 3);
    public int MaxLayer = 8;

    public int layer { get; set; }

    public int destroyReward => 3;
    public int destroyLayerReward => 1;

    /// <summary>
    /// Reports MaxLayer, not the current layer.
    /// </summary>
    public int GetLayerCount()
    {
        return MaxLayer;
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    /// <summary>
    /// The bolt's Destination is the end point, so tweening lazerEndPoint later steers the bolt;
    /// the bolt stays disabled until a reaction fires. The WaitForSeconds objects are built once
    /// and reused in every reaction.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        ligtningEffect.Destination = lazerEndPoint.gameObject;
        ligtningEffect.enabled = false;
        effectEfs = new WaitForSeconds(0.25f);
        waitEfs = new WaitForSeconds(0.05f);
    }

    /// <summary>
    /// Listeners and the registry entry are dropped before the base kill so ReactionAll and
    /// content-destroy events stop reaching this instance.
    /// </summary>
    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        all.Remove(this);
        base.OnKill();
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    /// <summary>
    /// Returns true only the first time it sees a given rule matchDate, caching that value in
    /// matchData; later calls with the same value return false.
    /// </summary>
    private bool CanHitBomb()
    {
        if (matchData == SessionInfo.current.rule.matchDate) return false;

        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Turns the matching destruction of a plain chip next to the block into a hit on the block's
    /// own slot, reusing the same context. It ignores the event while a hit is pending, while
    /// destroying, or at zero layers; stones and bombs are skipped.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
            return;

        if (destroying)
            return;

        if (layer <= 0) return;

        if (content.context == null || content.context.reason != HitReason.Matching)
            return;

        if (!(content is IChip))
            return;

        if (content is StoneChip || content is IBomb)
            return;

        // The destroyed chip must have a straight neighbour that is one of this block's own
        // matchable slots.
        if (!content.slot.nearStraightSlot.Values.Any(x => GetSlots().Where(s => s.IsMatchable).Contains(x)))
            return;

        slot.HitAndScore(content.context);
    }

    private int matchData = -1;
    private WaitForSeconds wfs = new WaitForSeconds(0.1f);

    [NonSerialized] public List<ChangeContentRandomCase> cases = new List<ChangeContentRandomCase>();
    [NonSerialized] public List<TargetContentRandomCase> tCases = new List<TargetContentRandomCase>();
    Slot destroyStartSlot;
    public List<Slot> hitterSlots;
    bool isHitted;
    int tLife;
    public int hitCount;
    [ContentSelector] public MyAxeEffect axeEffect;
    [ContentSelector] public BlockCarrierEffect carrierEffect;
    [SerializeField] private Transform flipRoot;
    /// <summary>
    /// Only one hit is taken at a time: after a hit passes the guards, isHitted stays set until
    /// IChangeLayer finishes, and every call in between returns 0.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if(destroying) return 0;
        if(layer <= 0) return 0;
        if (context == null) return 0;
        if (context.group == null) return 0;
        
        if (isHitted) return 0;

        
        // For matches, hitCount is how many ring slots in hitterSlots plus how many own matchable
        // slots are in the group, ignoring null entries. If two chips of a three-chip group sit in
        // the ring, hitCount is 2. Any other reason counts as one hit.
        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            hitCount = hitterSlots.Count(x=> context.group.Where(y=> y != null).Contains(x));
            hitCount += GetSlots().Where(x=>x.IsMatchable).Count(x => context.group.Where(y=> y != null).Contains(x));
        }
        else
        {
            destroyStartSlot = null;
            hitCount = 1;
        }
        // A match that touches none of those slots does no damage and does not reach the base hit.
        if (hitCount <= 0)
            return 0; 

        isHitted = true;
        // Snapshot of the layer before damage; IChangeLayer subtracts hitCount from it.
        tLife = layer;
        return base.Hit(context);
    }

    /// <summary>
    /// Negative values are ignored. The coroutine works out the new layer from tLife and hitCount,
    /// not from this argument.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if(layer < 0) return;
        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// For match hits with a start slot, emits one axe effect per hit, 0.1 s apart, flying from the
    /// start slot to a random own cell. Each arrival updates the heart display, and the coroutine
    /// waits until every effect has arrived before it applies the damage.
    /// </summary>
    private IEnumerator IChangeLayer(int _layer)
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
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }
            
            while(tHit != reachCount) yield return null;
        }
        
        // With tLife 5 and hitCount 2 the layer becomes 3 and the hit sound plays; with tLife 2
        // and hitCount 3 it becomes -1, is clamped to 0, and the block is destroyed.
        layer = tLife - hitCount;
        // Clearing isHitted here is what lets Hit and OnContentDestroyed accept damage again.
        tLife = hitCount = 0;
        isHitted = false;
        destroyStartSlot = null;
        layer = Mathf.Max(0, layer);
        if (layer <= 0 && !destroying) 
        {
            sound.Play("Destroy");
            MyDestroy();
        }
        else
        {
            sound.Play("Hit");
            mbdAni.SetLayer(layer);
        }
    }

    /// <summary>
    /// Adds one daily quest count, then picks one of two exits at 50/50. One jumps the body to a
    /// random point outside the field while rotating and doubling its scale over 1.2 s. The other
    /// lets a carrier effect take the body to a random own cell and runs the body's destroy
    /// animation. In both cases the loop waits until the tween or effect callback clears wait.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard, 1);

        mbdAni.SetLayer(0);
        bool wait = true;
        if (Random.value > 0.5f)
        {
            mbdAni.mTrans.DOJump(MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide(2f , 2),
                    1, 1, 1.2f).OnComplete(() => { wait = false; });
            mbdAni.mTrans.DORotate(Vector3.forward * Random.Range(10, 90), 1.2f, RotateMode.Fast);
            mbdAni.mTrans.DOScale(Vector3.one * 2, 1.2f).SetEase(MyGameAssistant.GetRandomEase());
            sound.Play("Destroy");
        }
        else
        {
            sound.Play("Sleep");
            var effect = Content.Emit(carrierEffect);
            effect.SetTarget(GetSlots().GetRandom().transform.position, mbdAni.mTrans, ()=> wait = false);
            effect.Play();
            yield return StartCoroutine(mbdAni.ICheckDestroyAni());
        }
        
        while (wait)
            yield return null;
    }

    /// <summary>
    /// All instances share one snapshot of active slots. StartCoroutine runs each coroutine up to
    /// its first yield at once, and ICheckAndReaction removes its picked slots before yielding, so
    /// later instances never pick the same slots. Each instance's onFinish decrements count, and
    /// the final onFinish runs only when count reaches 0, right away if the registry is empty.
    /// </summary>
    public static IEnumerator ReactionAll(bool isForce , Action onFinish)
    {
        var allSlots = new List<Slot>(Slot.allActive.Values.Where(x => x.isTotalActiveSlot));

        int count = 0;
        for (int i = 0; i < all.Count; i++)
        {
            count++;
            all[i].StartCoroutine(all[i].ICheckAndReaction(allSlots, isForce , () => { count--; }));
        }
        while (count > 0)
            yield return null;

        if (onFinish != null)
            onFinish();
    }

    /// <summary>
    /// Every exit path calls onFinish. Any new early exit must call it too, or ReactionAll waits
    /// forever.
    /// </summary>
    public IEnumerator ICheckAndReaction(List<Slot> allTargets,bool isForce , Action onFinish)
    {
        Debug.Log(name + " " + slot.position + "    ");

        // The block's own slot is removed from the shared list so it never targets itself.
        if (allTargets.Contains(slot))
            allTargets.Remove(slot);

        if (tCases.Count == 0 || cases.Count == 0)
        {
            if (onFinish != null)
                onFinish();
            yield break;
        }
        // Forced rounds skip the cooldown. Otherwise the round only advances the gauge until
        // curReactionCount reaches coolTimeCount.
        if (isForce == false && curReactionCount < coolTimeCount)
        {
            if (onFinish != null)
                onFinish();
            curReactionCount++;
            mgage.SetGageOn(curReactionCount);
            yield break;
        }

        curReactionCount = 0;
        mgage.SetGageOn(curReactionCount);
        
        // Weighted pick: p is drawn between 0 and the weight sum, the cases are shuffled, and
        // weights are subtracted until p is no longer positive. With weights 1 and 3 and p = 2.5,
        // the weight-1 case leaves 1.5 and is passed over, and the weight-3 case brings p to -1.5
        // and is chosen.
        var weightMax = tCases.Sum(c => c.weight);
        float p = Random.Range(0, weightMax);

        ISlotContent targetContent = null;

        tCases.Shuffle();

        SlotContent chipContent = null;
        for (int i = 0; i < tCases.Count; i++)
        {
            p -= tCases[i].weight;
            if (p > 0)
                continue;
            chipContent = tCases[i].content.Clone();
            
            if (!Content.GetPrefab<ISlotContent>(chipContent.name))
            {
                if (onFinish != null)
                    onFinish();
                Debug.LogError(name + " " + slot.position + "  ICheckAndReaction    !targetSlotContent  " + chipContent.name);
                yield break;
            }
            // The prefab is used only for its runtime type and default color when matching board
            // content.
            targetContent = Content.GetPrefab<ISlotContent>(chipContent.name);
            targetContent.name = chipContent.name;
            break;
        }

        if (targetContent == null)
        {
            if (onFinish != null)
                onFinish();
            yield break;
        }

      
        
        Debug.Log(name + " " + slot.position + " 22   ");
        // If no spawn content was ready, this round only rolls a new one for the next round and
        // spawns nothing.
        if (nextContent == null)
        {
            SetNextContent();
            if (onFinish != null)
                onFinish();
            yield break;
            
        }
        var content = nextContent;
        // A colored target maps the case's color through the session colorMask, or takes a random
        // mask value when that color is not physical or not in the mask. Uncolored targets match
        // content of any color.
        var targetCplor = ItemColor.Uncolored;
        if (targetContent is IColored)
        {
            if (ItemColorUtils.IsColored((targetContent as IColored).color) || chipContent.HasParameter("color"))
            {
                var _color = chipContent["color"];
                if (ItemColorUtils.IsPhysicalColor(_color.ItemColor) &&
                    SessionInfo.current.colorMask.ContainsKey(_color.ItemColor))
                {
                    targetCplor = SessionInfo.current.colorMask[_color.ItemColor];
                }
                else
                {
                    targetCplor = SessionInfo.current.colorMask.Values.GetRandom();
                }
            }
        }

        // Block-type spawns only go on slots that have no block.
        bool contentIsBlockType = Content.GetPrefab<ISlotContent>(content.name) is  IBlock;

        List<Slot> sample = new List<Slot>();

        // A candidate slot's current content must have exactly the target prefab's runtime type,
        // must not be JustDestroyOnExplosion, and must have the target color unless that color is
        // uncolored, universal or non-physical.
        sample = allTargets.Where(x =>
        {
            if (contentIsBlockType == false || contentIsBlockType == true && x.block == null)
                if (x.GetCurrentContent() != null && !(x.GetCurrentContent() is JustDestroyOnExplosion) && x.GetCurrentContent().GetType() == targetContent.GetType())
                    return targetCplor == ItemColor.Uncolored || ItemColorUtils.IsUniversalColor(targetCplor) ||
                           !ItemColorUtils.IsPhysicalColor(targetCplor) ||
                           (x.GetCurrentContent() is IColored && (x.GetCurrentContent() as IColored).color == targetCplor);
            return false;
        }).ToList();

        // Takes up to makeItemCount slots at random. An empty sample spawns nothing, but the round
        // still rolls new content.
        var picked = sample.PickRandom(sample.Count >= makeItemCount ? makeItemCount : sample.Count).ToList();
        allTargets.RemoveAll(x => picked.Contains(x));
        // This instance stays in gravityLockers for the whole spawning loop and is removed after
        // it.
        ISlotContent.gravityLockers.Add(this);
        foreach (var target in picked)
        {
            // For each target: a 0.05 s pause, the fire sound and heal pose, the end point reset
            // to the start, the bolt enabled, a 0.1 s tween to the target, a 0.25 s hold, the bolt
            // disabled, and then the spawn.
            yield return waitEfs;
            sound.Play("Fire");
            mbdAni.SetState(MyRandomAniBase.StateType.Heal);
            lazerEndPoint.position = lazerStartPoint.position;
            bool isWait = true;
            ligtningEffect.enabled = true;
            lazerEndPoint.DOMove(target.transform.position, 0.1f).SetEase(MyGameAssistant.GetRandomEase()).OnComplete(
                () => { isWait = false; });
            while (isWait)
            {
                yield return null;
            }
            yield return effectEfs;
            ligtningEffect.enabled = false;
            SpawnItem(target, content);
        }

        // Rolls the next spawn right away so the icon shows what the following reaction will
        // place.
        SetNextContent();
        ISlotContent.gravityLockers.Remove(this);
        if (onFinish != null)
            onFinish();
    }

    /// <summary>
    /// Creates a new instance by the case's name. A chip, or a block that cannot hold a chip, hides
    /// whatever the slot holds first. The new content is then positioned, attached, parented and
    /// linked to the slot. The case data is applied as setup, and coin chips are hit at once with a
    /// null context.
    /// </summary>
    private void SpawnItem(Slot targetSlot, SlotContent slotContent)
    {
        var chipContent = Content.Emit<ISlotContent>(slotContent.name);
        chipContent.name = slotContent.name;

        if (chipContent is IChip || (chipContent is IBlock && !(chipContent as IBlock).CanItContainChip()))
        {
            if (targetSlot.GetCurrentContent()  !=  null)
                targetSlot.GetCurrentContent().Hide();
        }

        chipContent.transform.position = targetSlot.transform.position;

        targetSlot.AttachContent(chipContent);
        chipContent.transform.SetParent(targetSlot.transform);
        chipContent.slot = targetSlot;

        if (chipContent is INeedToBeSetup)
            (chipContent as INeedToBeSetup).OnSetupByContentInfo(targetSlot, slotContent);
        if (chipContent is MyCoinChip)
        {
            chipContent.Hit(null);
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
        yield return "Destroy";
        yield return "Sleep";
    }

    /// <summary>
    /// Writes the three counters as attributes and each case as a child element named by its key.
    /// Each case's weight is first stored in its own content parameters.
    /// </summary>
    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(CoolTimeKey, coolTimeCount));
        xContent.Add(new XAttribute(MakeItemCountKey, makeItemCount));
        foreach (var c in cases)
            xContent.Add(c.Serialize());
        foreach (var c in tCases)
            xContent.Add(c.Serialize());
    }

    /// <summary>
    /// Turns the XML back into SlotContent parameters. The three attributes must be present and
    /// numeric. Each case's XML text is stored under its key plus a 1-based index, such as CR_case1
    /// and CR_case2.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);
        slotContent[MakeItemCountKey].Int = int.Parse(xContent.Attribute(MakeItemCountKey).Value);

        var contentCaseIndex = 0;

        foreach (var c in xContent.Elements(ContentRandomCaseKey))
        {
            slotContent[ContentRandomCaseKey + (++contentCaseIndex)].Text = c.ToString();
        }

        contentCaseIndex = 0;

        foreach (var c in xContent.Elements(TargetRandomCaseKey))
        {
            slotContent[TargetRandomCaseKey + (++contentCaseIndex)].Text = c.ToString();
        }
    }

    /// <summary>
    /// A candidate for what a reaction spawns, chosen in proportion to weight.
    /// </summary>
    public class ChangeContentRandomCase
    {
        public SlotContent content = null;
        public float weight = 1;

        public XElement Serialize()
        {
            content[ContentWeightParameter].Float = weight;
            return content.Serialize(ContentRandomCaseKey);
        }
    }

    /// <summary>
    /// A candidate for which existing board content type a reaction replaces, chosen in proportion
    /// to weight.
    /// </summary>
    public class TargetContentRandomCase
    {
        public SlotContent content = null;
        public float weight = 1;

        public XElement Serialize()
        {
            content[TargetWeightParameter].Float = weight;
            return content.Serialize(TargetRandomCaseKey);
        }
    }

    /// <summary>
    /// Clone of the case to spawn in the next reaction, or null when the last roll failed; its
    /// color parameter is already resolved.
    /// </summary>
    private SlotContent nextContent;
    private ItemColor nextContentColor;
	[SerializeField] private SpriteRenderer targetIcon;
    
    /// <summary>
    /// Uses the same weighted pick as the target roll but over cases. If nothing is picked or the
    /// prefab is missing, the question sprite is shown and nextContent is cleared. A colored pick
    /// gets its mapped color written into the clone, so the spawned item carries it, and
    /// nextContentColor chooses the icon.
    /// </summary>
    private void SetNextContent()
    {
        
        var weightMax = cases.Sum(c => c.weight);
        float p = Random.Range(0, weightMax);
        cases.Shuffle();
        
        SlotContent chipContent = null;
        for (int i = 0; i < cases.Count; i++)
        {
            p -= cases[i].weight;
            if (p > 0)
                continue;
            chipContent = cases[i].content.Clone();
            break;
        }

        if (chipContent == null)
        {
            targetIcon.sprite = questionSprite;
            nextContent = null;
            return;
        }
        Debug.Log(name + " " + slot.position + "  33  ");
        if (!Content.GetPrefab<ISlotContent>(chipContent.name))
        {
            targetIcon.sprite = questionSprite;
            Debug.LogError(name + " " + slot.position + "  ICheckAndReaction    !content  " + chipContent.name);
            nextContent = null;
            return;
        }
        
        if (Content.GetPrefab<ISlotContent>(chipContent.name) is IColored) 
        {
            if (ItemColorUtils.IsColored((Content.GetPrefab<ISlotContent>(chipContent.name) as IColored).color) || chipContent.HasParameter("color"))
            {
                var _color = chipContent["color"];
                if (ItemColorUtils.IsPhysicalColor(_color.ItemColor) &&
                    SessionInfo.current.colorMask.ContainsKey(_color.ItemColor))
                {
                    _color.ItemColor = nextContentColor  = SessionInfo.current.colorMask[_color.ItemColor];
                }
                else
                {
                    _color.ItemColor = nextContentColor = SessionInfo.current.colorMask.Values.GetRandom();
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

        var sprite = Content.GetPrefab<ISlotContent>(chipContent.name).GetContentIcon(nextContentColor);
        // The icon is replaced only when the prefab supplies a sprite; otherwise the previous icon
        // stays.
        if (sprite)
        {
            targetIcon.sprite = sprite;
        }

        nextContent = chipContent;
    }
    /// <summary>
    /// Layer at setup, which is also the cap for Heal.
    /// </summary>
    private int initalLayer;
    /// <summary>
    /// Uses the first FlipMode whose parameter is present. The body is flipped for Reverse, or for
    /// Random half the time.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        FlipMode resultFlip = FlipMode.None;
        for (int i = 0; i < FMode.Length; i++)
        {
            var modeString = string.Format(FlipModePara, FMode[i].ToString());
            if (info.HasParameter(modeString))
            {
                resultFlip = (FlipMode) i;
                break;
            }
        }

        if (resultFlip == FlipMode.Random && Random.value >= 0.5f || resultFlip == FlipMode.Reverse)
        {
            if (flipRoot)
            {
                var root = flipRoot.GetComponent<Puppet2D_GlobalControl>();
                if (root != null)
                {
                    root.flip = true;
                }
            }
        }
        initalLayer = layer = info["layer"].Int;
        coolTimeCount = info[CoolTimeKey].Int;

        makeItemCount = info[MakeItemCountKey].Int;
        
        // A stored cooldown of 0 becomes 1, so at least one round is skipped between unforced
        // reactions.
        coolTimeCount = Mathf.Min(CoolTimeMaxCount, Mathf.Max(1,coolTimeCount));
        mgage.Initalize(coolTimeCount , 0);
        // Contains matches the indexed names written by Deserialize. Empty entries are skipped,
        // and each text is parsed back into a SlotContent with its weight.
        cases = info.parameters.Where(x => x.name.Contains(ContentRandomCaseKey)).Where(p => !string.IsNullOrEmpty(p.Text)).
            Select(p => SlotContent.Deserialize(XElement.Parse(p.Text))).
            Select(s =>
            {
                return new ChangeContentRandomCase()
                {
                    content = s,
                    weight = s[ContentWeightParameter].Float
                };
            }).ToList();
        
        tCases = info.parameters.Where(x => x.name.Contains(TargetRandomCaseKey)).Where(p => !string.IsNullOrEmpty(p.Text)).
            Select(p => SlotContent.Deserialize(XElement.Parse(p.Text))).
            Select(s =>
            {
                return new TargetContentRandomCase()
                {
                    content = s,
                    weight = s[TargetWeightParameter].Float
                };
            }).ToList();

        // Registration and the first roll come last, after the cases and hitterSlots exist.
        mbdAni.SetInit(layer);

        OnSetup(slot, ItemColor.Unknown);
        all.Add(this);
		SetNextContent();
    }

    /// <summary>
    /// hitterSlots is the ring of straight neighbours around all own cells, with duplicates and own
    /// cells removed. A 2x3 block has at most 10 such slots.
    /// </summary>
    public void OnSetup(Slot slot, ItemColor c)
    {
        var slots = GetSlots();
        hitterSlots = slots.SelectMany(s => s.nearSlot).Where(s => s.Key.IsStraight()).Select(s => s.Value)
            .Distinct().ToList();
        hitterSlots.RemoveAll(s => slots.Contains(s));
    }

    public bool CanHeal()
    {
        
        // True while the layer differs from the setup value and the block is not being destroyed.
        return initalLayer != layer && !destroying;
    }

    /// <summary>
    /// Adds one layer, never going past the setup value.
    /// </summary>
    public void Heal()
    {
        layer++;
        layer = Mathf.Min(layer , initalLayer);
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

    [SerializeField] Sprite icon;
    [SerializeField] MyGageOnOff mgage;
	[SerializeField] private Sprite questionSprite;
}
