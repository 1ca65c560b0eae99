/*
 * Turns an egg on the board into a colour reactor. It listens to every slot content about to be
 * destroyed and counts matched simple chips beside it, at most once per rule matchDate. When the
 * count reaches maxHitCount, it adopts that chip's colour, plays the hatching and unlocks
 * GetMatchNearSlot. The companion reaction then calls GetMatchNearSlot and Reaction, which start
 * coroutines that each spend one reactor layer hitting a neighbour of that colour. The static all
 * list and ReactionCount are shared by every egg, so the reaction can find live eggs and wait for
 * their coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

/// <summary>
/// Egg block that counts adjacent chip matches, takes the last matched chip's colour when the count
/// reaches maxHitCount, then hits same-colour neighbours once per reactor layer until it is destroyed.
/// </summary>
public class MyEggNearReactionBlock : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem,IMyBlockColored, IMyGetIcon, IMyBoosterException
{
    /// <summary>
    /// Reported by both layer and GetLayerCount; reactorLayer, not this, counts the reactions left.
    /// </summary>
    public int MaxLayer = 2;
	public bool isReaction
    {
	    get { return _isReaction; }
	    // Counts only real changes, so setting true twice adds 1 once; each IReaction adds 1
	    // through Reaction and removes 1 when it ends, and the reaction waits for the shared total
	    // to reach 0.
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
    /// Stamp of the last rule matchDate that counted a hit; -1 lets the next matchDate count.
    /// </summary>
    private int matchData = -1;
    private int maxHitCount = 3;
    /// <summary>
    /// True until the hatch animation finishes; while true, GetMatchNearSlot and Reaction do
    /// nothing.
    /// </summary>
    private bool isBeforeChange = true;
    private bool _isReaction;
    
    /// <summary>
    /// Every set-up egg in the level, filled in OnSetupByContentInfo and emptied on kill, level end
    /// or session quit.
    /// </summary>
    [ShowInInspector] public static List<MyEggNearReactionBlock> all = new List<MyEggNearReactionBlock>();
    public static int ReactionCount = 0;
    public static string HitCount = "MaxHitCount";
    

    [SerializeField]private MyBlockRandomAni eggbody;
    [SerializeField]private MyBlockBody reactorBody;
    private int eggLayer = 0;
    /// <summary>
    /// Set by OnContentDestroyed just before it hits the slot, and consumed by Hit.
    /// </summary>
    private bool isTriggered;
    private int curHitCount;
    
    [ContentSelector] public IEffect eggDesroyEffect;
    [ContentSelector] public IEffect bodyDestroyEffect;

    [SerializeField] private GameObject reactorBodyRoot;
    [SerializeField] private SetSpriteColor[] reactorPartSetColors;
    
    private Slot destroyStartSlot;
    [ContentSelector] public MyAxeEffect axeEffect;

    public int layer
    {
        get { return MaxLayer; }
        set
        {
        }
    }

    public int destroyReward
    {
        get { return 9; }
    }

    public int destroyLayerReward
    {
        get { return 3;}
    }

    public ItemColor color
    {
        get { return this.targetColor; }
        set { }
    }
    
    public int GetLayerCount()
    {
        return MaxLayer;
    }

    public IEnumerator Destroying()
    {
        yield return null;
    }

    public override bool CanItContainChip()
    {
        return false;
    }
    
    public SimpleChip targetChip;
    [SerializeField] private MySlotGeneratorIcon targetChipIcon;
    [SerializeField] private ItemColor targetColor = ItemColor.Unknown;
    [SerializeField] private MyGageOnOff mgage;

    private int reactorLayer = 0;

    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        
        // ReactionCount is static, so it is reset at each level start.
        Project.onLevelStart.AddListener(delegate { ReactionCount = 0; });
        Project.onLevelEnd.AddListener(OnLevelEnd);
        Project.onMySessionQuit.AddListener(OnLevelEnd);
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onStartWaitingNextMove.AddListener(OnStartWaitingNextMove);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        base.Initialize();
    }
    public override void OnKill()
    {
        if (dummy)
        {
	        Destroy(dummy.gameObject);
        }
        
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);

        if (all.Contains(this))
        {
            all.Remove(this);
        }
        Project.onStartWaitingNextMove.RemoveListener(OnStartWaitingNextMove);

        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        base.OnKill();
    }
    
    private List<Slot> matchSlots = new List<Slot>();
    
    private void OnStartWaitingNextMove()
    {
        // In wait mode, a hatched egg already touching a matchable chip of its colour asks the
        // rule for a match reaction; an unhatched egg gets an empty list and never asks.
        if (slot.IsMatchable && SessionInfo.current.rule.GetMode() == PlayingMode.Wait)
        {
            if (GetMatchNearSlot().Where(y => y != null && y.IsMatchable).Distinct().Count() > 0)
            {
                Debug.Log(name + "  MyNearReactionBlock     OnStartWaitingNextMove  " + (this.slot.position));
                SessionInfo.current.rule.JustMatchReaction();
            }
        }
    }
    
    private void OnLevelEnd()
    {
        all.Clear();
        MyEggNearReactionBlock.ReactionCount = 0;
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
        // Entering gravity mode clears the per-matchDate stamp and any unconsumed trigger.
        if (m != PlayingMode.Gravity) return;
        matchData = -1;
        isTriggered = false;
    }

    private bool CanHit()
    {
        // Example: with matchDate 5, the first adjacent match returns true and stores 5, and a
        // second match in the same wave returns false, so one wave adds at most one count.
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;
        
	    matchData = SessionInfo.current.rule.matchDate;
	    return true;
    }

    void OnContentDestroyed(ISlotContent content)
    {
	    if (destroying)
		    return;
	    // Once the gauge is full, further matches no longer count.
	    if (curHitCount >= maxHitCount)
		    return;
        // Only chips destroyed by matching count, and only from a straight neighbour of this slot.
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;
        
        if (!(content is SimpleChip))
            return;

        if (!content.slot.nearStraightSlot.ContainsValue(slot))
	        return;
        
        if (!CanHit()) return;
        
        // Hit returns 0 unless this flag is set and then clears it, so one qualifying match lets
        // through one hit.
        isTriggered = true;
        
        slot.HitAndScore(content.context);
        curHitCount++;

        if (curHitCount == this.maxHitCount)
        {
	        // On the final count the egg takes the prefab and colour of the chip that filled it;
	        // with maxHitCount 3, the third qualifying red match makes targetColor red.
	        targetChip = Content.GetPrefab<SimpleChip>(content.name);
	        targetColor = (content as SimpleChip).color;
	        targetChipIcon.SetSprite(targetChip.GetContentIcon(targetColor));
		
	        for (int i = 0; i < reactorPartSetColors.Length; i++)
	        {
		        reactorPartSetColors[i].SetColor(this.targetColor, true);
	        }
        }
    }

    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
	    // The flag is cleared before the other checks, so a trigger is used up even when the hit
	    // is refused.
	    if (!isTriggered)
		    return 0;
	    isTriggered = false;
	    
	    if (!isActiveContent)
		    return 0;

	    if (destroying)
		    return 0;
	    
	    if (context == null)
            return 0;
	    
	    // Remembered so IChangeLayer can fly the axe from the slot where the match began.
	    destroyStartSlot = context.myStartSlot;
	    return base.Hit(context);
    }

    public void OnChangeLayer(int layer)
    {
	    StartCoroutine(IChangeLayer(layer));
    }

    private IEnumerator IChangeLayer(int layer)
    {
	    
	    // Gravity stays locked while the axe flies, and the coroutine waits for its onReach
	    // callback.
	    if (destroyStartSlot)
	    {
		    ISlotContent.gravityLockers.Add(this);
		    
		    var axe = Content.Emit(axeEffect);
		    axe.SetChipColor(destroyStartSlot.color);
		    axe.transform.position = destroyStartSlot.transform.position;
		    axe.SetTarget(slot.transform);
		    axe.Play();
		    bool isWait = true;
		    axe.onReach += () => isWait = false;
		    while (isWait)
		    {
			    yield return null;
		    }

		    destroyStartSlot = null;

		    ISlotContent.gravityLockers.Remove(this);
	    }
		// Example: with maxHitCount 3, the gauge shows 1, 2 and then 3 as each qualifying match
		// lands.
		mgage.SetGageOn(curHitCount);
		
		// A full gauge hatches the egg with gravity locked until the reactor is awake; otherwise
		// only the hit animation plays.
		if (curHitCount == maxHitCount)
		{
			ISlotContent.gravityLockers.Add(this);
			yield return StartCoroutine(IReactorActive());
			ISlotContent.gravityLockers.Remove(this);
		}
		else
		{
			eggbody.SetState(MyRandomAniBase.StateType.Hit);
		}
    }

    private IEnumerator IReactorActive()
    {
	    eggbody.SetState(MyRandomAniBase.StateType.Destroy);
	    IEffect eggEffect = Content.Emit(eggDesroyEffect);
	    eggEffect.transform.position = transform.position;
	    eggEffect.Play();
	    
	    yield return new WaitForSeconds(0.2f);
	    
	    animator.Play("ReactorAwake");
	    reactorBodyRoot.SetActive(true);
	    yield return StartCoroutine(eggbody.ICheckDestroyAniFinish());
	    
	    // Set last, so no reaction targets anything until the egg's destroy animation has
	    // finished.
	    isBeforeChange = false;
    }
    
    public List<Slot> GetMatchNearSlot()
    {
	    // The result is kept in matchSlots, which Reaction reads, so this must run before Reaction
	    // in the same wave.
	    matchSlots.Clear();
	    if (isBeforeChange)
	    {
		    return matchSlots;
	    }
	    
	    // Example: a red reactor beside a red simple chip, a blue chip and a red chip already
	    // destroying lists only the first.
	    matchSlots = slot.nearStraightSlot.Values
		    .Where(x => x != null && x.chip != null)
		    .Where(x => x.chip is SimpleChip)
		    .Where(x => (x.chip as SimpleChip).color == targetColor)
		    .Where(x => !x.GetCurrentContent().destroying)
		    .ToList();
	    return matchSlots;
    }

    public void Reaction(List<Slot> totalNearSlot)
    {
	    if (isBeforeChange || matchSlots.Count <= 0)
	    {
		    return;
	    }

	    // Only slots still in the shared list qualify, and the chosen one is removed from it, so
	    // two eggs never target the same slot in one pass.
	    Slot target = totalNearSlot.Where(x => matchSlots.Contains(x)).GetRandom();
	    matchSlots.Clear();
	    // isReaction is raised before the coroutine starts, so the reaction's wait loop sees it at
	    // once.
	    if (target)
	    {
		    isReaction = true;
		    totalNearSlot.Remove(target);
		    StartCoroutine(IReaction(target));
	    }
    }

    private IEnumerator IReaction(Slot target)
    {
	    // With no reactor layers left, the count is released without a hit.
	    if (reactorLayer <= 0)
	    {
		    isReaction = false;
		    yield break;
	    }
	    
	    // Example: reactorLayer 2 gives two reactions; the second reaches 0, plays the body
	    // effect, removes the egg from all and destroys it.
	    reactorLayer--;
	    
	    bool isJumping = true;
	    targetChipIcon.transform.DOJump(target.transform.position, 1, 1, 0.7f).OnComplete(
		    () => { isJumping = false; });
	    while (isJumping)
	    {
		    yield return null;
	    }
	    SA_Extensions_Transform.Reset(targetChipIcon.transform);
	    target.Hit(new HitContext(target,HitReason.Matching,null));
	    
	    reactorBody.SetLayer(reactorLayer);
	    
	    if (reactorLayer <= 0)
	    {
		    DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyNearReactionBlock, 1);
			IEffect bodyEffect = Content.Emit(bodyDestroyEffect);
		    bodyEffect.transform.position = transform.position;
		    bodyEffect.Play();
		    
		    yield return StartCoroutine(reactorBody.ICheckDestroyAni());
		    
		    if (all.Contains(this))
		    {
			    all.Remove(this);
		    }
		    MyDestroy();
	    }
	    
	    // Released only after the hit and any destruction, so the reaction keeps waiting until
	    // then.
	    isReaction = false;
	    yield return null;
    }

    public override IEnumerator GetAnimationNames()
    {
	    yield return "ReactorAwake";
    }
    
    public override IEnumerator GetSoundNames()
    {
	    yield return "Hit";
	    yield return "Fire";
	    yield return "Destroy";
    }

    public override void Serialize(XElement xContent)
    {
	    
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
	    
    }
    
    public void OnSetupByContentInfo(Slot slot , SlotContent info)
    {
	    all.Add(this);
        // Example: a stored MaxHitCount of 0 becomes 1, and values above CoolTimeMaxCount are
        // lowered to it.
        maxHitCount = info[HitCount].Int;
        maxHitCount = Mathf.Min(CoolTimeMaxCount, Mathf.Max(1,maxHitCount)) ;
        mgage.Initalize(maxHitCount,0);
        
        reactorLayer = info["layer"].Int;
        reactorBody.SetInit(reactorLayer);
        
        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
	        movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
	    
    }
    
    [SerializeField] private GameObject bodyRoot;
    private MySpriteRendererMaskInterAction bodyMask;
    
    [SerializeField] private GameObject[] effectGos;
    private Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    public void EndSlotMovingFinish()
    {
	    Destroy(dummy.gameObject);
	    foreach (var state in effectState)
	    {
		    state.Key.SetActive(state.Value);
	    }
	    effectState.Clear();
	    
	    if (bodyMask)
		    bodyMask.SetMaskInteraction(false);
	    
	    dummy = null;
    }

    /// <summary>
    /// Hides each effect object while remembering whether it was active, enables the body mask and
    /// returns a fresh clone of bodyRoot to move; EndSlotMovingFinish restores those states and
    /// destroys the clone, so the calls come in that order.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
	    if (bodyMask)
		    bodyMask.SetMaskInteraction(true);
	    
	    effectState.Clear();
	    if (effectGos != null)
	    {
		    for(int i = 0; i< effectGos.Length;i++)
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
    
    public void BeforeMoving()
    {
	    
    }
    
    public void AfterMoving()
    {
	    
    }

    private GameObject dummy;
    
    [SerializeField] private GameObject movingSlotLockMark;
    bool isMovingSlotLock;
    public bool IsMovingSlotLockItem()
    {
	    return isMovingSlotLock;
    }

    [SerializeField] private SetSpriteColor iconSprite;
    public Sprite GetIcon(ItemColor c)
    {
	    // Colourless requests fall back to the egg's adopted colour.
	    if (c == ItemColor.Uncolored || c == ItemColor.Unknown || c == ItemColor.Universal)
	    {
		    return iconSprite.GetSprite(targetColor);
	    }
	    else
	    {
		    return iconSprite.GetSprite(c);
	    }
    }
}
