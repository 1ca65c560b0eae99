/*
 * A multi-cell block with a stack of layers that uses up neighboring chips matching a target
 * picked at random from weighted cases. Setup builds the neighbor list and the cases from level
 * data, then picks the first target. The reaction step calls GetMatchNearSlot and then Reaction.
 * Reaction sends the icon to one matching slot, hits that slot and removes a layer. The static
 * `all` list and `ReactionCount` are shared with that step, which waits until `ReactionCount` is
 * zero again. When the layers run out, the block plays a destroy animation, leaves `all` and
 * destroys itself.
 */
using DG.Tweening;
using MyUtils;
using Puppet2D;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MyBigNearReactionBlock : IBigBlock, INeedToBeSetup, ILayered, IDestroyable, IMyHealerTarget ,IMyGetIcon
  , IMyRocketExclusive, IMyBoosterException
{
    [NonSerialized]
    public List<RandomBoxCase> cases = new List<RandomBoxCase>();
    public int2 size = new int2(2, 2);
    public int MaxLayer = 8;
    public ItemColor nextColor = ItemColor.Uncolored;

    private List<Slot> matchSlots = new List<Slot>();
    private bool _isReaction = false;
    /// <summary>
    /// The counter changes only when the value flips, so setting true twice counts once and each
    /// block adds at most 1 to ReactionCount.
    /// </summary>
    public bool isReaction
    {
        get
        {
            return _isReaction;
        }
        set
        {
            if (_isReaction != value)
            {
                _isReaction = value;
                ReactionCount += _isReaction ? 1 : -1;
            }
        }
    }
    [ShowInInspector]
    public static List< MyBigNearReactionBlock> all =new List<MyBigNearReactionBlock>();
    /// <summary>
    /// Number of blocks with a reaction animation still running; the reaction step polls this until
    /// it reaches zero.
    /// </summary>
    public static int ReactionCount = 0;
    public const string weight_parameter = "_boxweight";
    public static string RandomCaseKey = "random_case";
    public class RandomBoxCase
    {
        public SlotContent content;
        public float weight = 1;

        /// <summary>
        /// The weight is written into the content's own parameters before serializing, so setup can
        /// read it back through weight_parameter.
        /// </summary>
        public XElement Serialize()
        {
            content[weight_parameter].Float = weight;
            return content.Serialize(RandomCaseKey);
        }
    }


    /// <summary>
    /// Yields every cell of the footprint column by column; for 2x2 that is (0,0), (0,1), (1,0),
    /// (1,1).
    /// </summary>
    public override IEnumerator<int2> Shape()
    {
        for (int x = 0; x < size.x; x++)
            for (int y = 0; y < size.y; y++)
                yield return new int2(x, y);
    }

    public int layer { get; set; }

    public int destroyReward
    {
        get { return 6; }
    }
    public int destroyLayerReward
    {
        get { return 1; }
    }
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
        base.Initialize();
        // Listeners are added on every Initialize call; the level-start one clears only the shared
        // counter.
        Project.onLevelStart.AddListener(() => { ReactionCount = 0; });
        Project.onLevelEnd.AddListener(OnLevelEnd);
        Project.onMySessionQuit.AddListener(OnLevelEnd);
    }
    private void OnLevelEnd()
    {
        all.Clear();
        ReactionCount = 0;
    }

    public override void OnKill()
    {
        if (all.Contains(this))
        {
            all.Remove(this);
        }
        base.OnKill();
    }

    [SerializeField]
    MyBlockBody mbdAni;
    List<Slot> hitterSlots;
    public SlotContent targetContent;
    [SerializeField]
    MySlotGeneratorIcon msicon;
    [ContentSelector]
    public BlockCarrierEffect carrierEffect;
    [SerializeField]
    Transform flipRoot;
    int initalLayer;
    /// <summary>
    /// Keeps neighbor slots that are active and hold a chip that is not being destroyed. The chip's
    /// name must equal the current target, and its color must equal nextColor unless nextColor is
    /// Uncolored. The result is stored in matchSlots, which Reaction reads, so this must run first
    /// in the same pass.
    /// </summary>
    public List<Slot> GetMatchNearSlot()
    {
        matchSlots.Clear();
        matchSlots = hitterSlots.Where(x => {


            if (x != null && x.isTotalActiveSlot &&  x.GetCurrentContent() != null && x.GetCurrentContent() is IChip&& !x.GetCurrentContent().destroying )
            {
                if (nextColor == ItemColor.Uncolored || (x.GetCurrentContent() is IColored c && c.color == nextColor ))
                {

                    return    x.GetCurrentContent().name.Equals( targetContent.name );
                

                }
            }
            return false; }).ToList();
        return matchSlots;
    }

    void ChoiceNextContent()
    {
        // With no cases the icon is hidden and the previous targetContent is kept.
        if (cases.Count == 0)
        {
            msicon.gameObject.SetActive(false);
            return;
        }
        // Weighted pick: subtract each weight until the remainder drops to zero or below. Example:
        // weights 1 and 3, total 4, roll 2.5 gives 1.5, then -1.5, so the second case wins. A roll
        // of exactly 0 picks the first.
        float total = cases.Sum(c => c.weight);
        float random = UnityEngine.Random.Range(0, total);
        foreach (RandomBoxCase c in cases)
        {
            random -= c.weight;
            if (random <= 0)
            {
                 targetContent = c.content.Clone();
                break;
            }
        }

        // A colored target is translated through the session's color mask. An unphysical or
        // unmapped color falls back to any mask value, and a target without a color matches any
        // color.
        if (targetContent.HasParameter("color"))
        {
            LevelParameter p = targetContent["color"];

            if (p.ItemColor.IsPhysicalColor()&& SessionInfo.current.colorMask.ContainsKey(p.ItemColor))
            {
                nextColor = SessionInfo.current.colorMask[p.ItemColor];

            }
            else
            {
             

                nextColor = SessionInfo.current.colorMask.Values.GetRandom();
            }
        }
        else
        {
            nextColor= ItemColor.Uncolored;
    }
        msicon.gameObject.SetActive(true);
  
        msicon.transform.Reset();
        // The icon shows the target prefab's icon in the chosen color.
        Sprite s =  Content.GetPrefab<ISlotContent>(targetContent.name).GetContentIcon(nextColor);
        msicon.SetSprite(s);
        Debug.Log( name + "   ChoiceNextContent  "+ targetContent.name +"  nextColor "+ nextColor);
    }

    /// <summary>
    /// totalNearSlot is one list shared by all blocks in a pass. The chosen slot is removed from
    /// it, so two blocks cannot take the same chip. matchSlots is cleared whether or not a target
    /// is found.
    /// </summary>
    public void Reaction(List<Slot> totalNearSlot)
    {
        if (matchSlots.Count <= 0)
        {
            return;
        }
        Slot target = totalNearSlot.Where(x => matchSlots.Contains(x)).ToList().GetRandom();
        matchSlots.Clear();
        if (!target)
        {
            return;
        }
        // Set before the coroutine starts so the waiting reaction step already counts this block.
        isReaction = true;
        totalNearSlot.Remove(target);
        StartCoroutine(IReaction(target));
    }
    IEnumerator IReaction(Slot target)
    {

        bool isJumping = true;
        // Waits for the 0.6-second icon jump before the chip is hit.
        msicon.transform.DOJump(target.transform.position, 1, 1, 0.6f).OnComplete(() => isJumping = false);
        while (isJumping)
        {
            yield return null;
        }
        msicon.transform.Reset();
        IChip ichip =  target.GetCurrentContent() as IChip;
       // Uses the chip's own slot as the hit origin, with Matching as the reason.
       var context = new HitContext(ichip.slot,  HitReason.Matching);
        target.Hit(context);
        // One layer is spent per reaction. While layers remain, the visuals update and a new
        // target is picked; at zero, the destroy sequence runs instead.
        if (--layer > 0)
        {
            SetLayer(layer);
            ChoiceNextContent();
        }
        else
        {
            msicon.gameObject.SetActive(false);
            yield return StartCoroutine(MyDestroying());
            if (all.Contains(this)) {        
                all.Remove(this); }      
            ScoreEffect.ShowScore(transform.position, destroyReward, ItemColor.Unknown);
            MyDestroy();

        }
        // Reached on both branches, so ReactionCount always comes back down.
        isReaction = false;
        yield return null;
    }
    /// <summary>
    /// Negative layers are ignored; each valid change plays the hit sound.
    /// </summary>
    private void SetLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }
        sound.Play("Hit");
        mbdAni.SetLayer(layer);
    }
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        return 0;
    }

    public void OnChangeLayer(int layer)
    {

    }
    public IEnumerator Destroying()
    {

        yield return null;

    }
    public IEnumerator MyDestroying()
    {
        SetLayer(0);
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyNearReactionBlock, 1);
        bool wait = true;
        // Even odds between two endings. One jumps the body outside the field while rotating and
        // scaling it over 1.2 seconds. The other sends a carrier effect toward one of the block's
        // own slots and runs the destroy animation. Each ending clears `wait` from a callback.
        if (UnityEngine.Random.value > 0.5f)
        {
            mbdAni.mTrans.DOJump(FieldAssistant.main.GetFieldPositionRandomOutSide(2, 2), 1, 1, 1.2f).OnComplete(() => wait = false);
            mbdAni.mTrans.DORotate(Vector3.forward * UnityEngine.Random.Range(10, 90), 1.2f);
            mbdAni.mTrans.DOScale(Vector3.one * 2, 1.2f).SetEase(MyGameAssistant.GetRandomEase());
            sound.Play("Destroy");
        }
        else
        {
            sound.Play("Sleep");
            BlockCarrierEffect effect = Content.Emit(carrierEffect);
            effect.SetTarget(GetSlots().GetRandom().transform.position, mbdAni.mTrans, () => wait = false);
            effect.Play();
            yield return StartCoroutine(mbdAni.ICheckDestroyAni());


        }
        while (wait)
        {
            yield return null;
        }
    }
    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }
    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Destroy";
        yield return "Sleep";

    }
    public override void Serialize(XElement xContent)
    {
        // Серилизуем метаданные
        xContent.Add(new XAttribute("layer", layer));
        foreach (RandomBoxCase sc in cases)
            xContent.Add(sc.Serialize());
    }


    /// <summary>
    /// Cases are stored as numbered text parameters, random_case1, random_case2 and so on, each
    /// holding the case's XML.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        int j = 0;
        foreach (XElement xCase in xContent.Elements(RandomCaseKey))
        {
            slotContent[RandomCaseKey + (++j)].Text = xCase.ToString();
        }
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        FlipMode flip = FlipMode.None;

        // The index of the first mode whose parameter is present is cast to FlipMode. Random flips
        // half the time, and Reverse always flips.
        for (int i = 0; i < FMode.Length; i++)
        {
            string parameter = string.Format(FlipModePara, FMode[i].ToString());

            if (info.HasParameter(parameter))
            {
                flip = (FlipMode)i;
                break;
            }
        }

        if ((flip == FlipMode.Random && UnityEngine.Random.value >= 0.5f) ||
            flip == FlipMode.Reverse)
        {
            if (flipRoot)
            {
                Puppet2D_GlobalControl ctrl = flipRoot.GetComponent<Puppet2D_GlobalControl>();

                if (ctrl != null)
                {
                    ctrl.flip = true;
                }
            }
        }
        all.Add(this);
        layer = info["layer"].Int;
        // A layer count of 0 or below in the data becomes 1.
        layer = Mathf.Max(1, layer);
        initalLayer = layer;
        mbdAni.SetInit(layer);
        OnSetup(slot, ItemColor.Unknown);
        // Any parameter other than "layer" with non-empty text is parsed as a case, so cases must
        // be built before ChoiceNextContent runs.
        cases = info.parameters.Where(x => !x.name.Equals("layer")).Where(p => !string.IsNullOrEmpty(p.Text)).Select(p => SlotContent.Deserialize(XElement.Parse(p.Text))).Select(s => new RandomBoxCase { content = s, weight = s[weight_parameter].Float }).ToList();
     
        ChoiceNextContent();
    }
    public void OnSetup(Slot slot, ItemColor c)
    {
        List<Slot> totalSlots = GetSlots();
        // Collects straight neighbors of every own cell, minus the block's own cells and inactive
        // slots. For a 2x2 block this leaves at most 8 slots.
        hitterSlots = totalSlots.SelectMany(s => s.nearSlot).Where(s => s.Key.IsStraight()).Select(s => s.Value).Distinct().ToList();
        hitterSlots.RemoveAll(s => { return totalSlots.Contains(s); });
        hitterSlots.RemoveAll(x => { return !Slot.allActive.Values.Contains(x); });

    }

    /// <summary>
    /// Healing is allowed only below the starting layer count and while not being destroyed.
    /// </summary>
    public bool CanHeal()
    {
        return initalLayer!= layer && !destroying ;
    }

    public void Heal()
    {

        // Capped at the starting count; with a start of 3, healing at layer 2 gives 3.
        layer++;
        layer = Mathf.Min(layer, initalLayer);

        
        mbdAni.SetLayer(layer);
    }

    public Slot GetSlot()
    {

        return slot;

    }

    [SerializeField]
    Sprite icon;
    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
