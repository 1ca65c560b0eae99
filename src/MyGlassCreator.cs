/*
 * Runs a layered block that holds no chip, loses layers when matches form on or beside its slot,
 * and on a cooldown sends effects that place or thicken Glass on other slots. Hit records how many
 * layers a hit removes and locks out further hits. IChangeLayer, started from OnChangeLayer, plays
 * one flying effect per hit, then applies the loss and destroys the block at zero. Each set-up
 * instance joins the static all list, which ReactionAll walks once per reaction pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MyUtils;
using Sirenix.OdinInspector;
using UnityEngine;
using Yurowm.GameCore;
using Utils = Yurowm.GameCore.Utils;

public class MyGlassCreator :
    IBlock,
    INeedToBeSetup,
    ILayered,
    IDestroyable,
    IMyMovingSlotItem,
    IMyHealerTarget,
    IMyGetIcon,
    IMyBlockHitProcess
{
    public const int LayerImageMaxIndex = 3;
    public const string CoolTimeKey = "CT_count";
    public const string MakeItemCountKey = "CR_makeCount";
    public static int CoolTimeMax = 6;
    
    public int MaxLayer = 4;
    
    [SerializeField] private MyBlockBody mbdAni;
    [SerializeField] private MyGageOnOff mgage;

    public int coolTimeCount;
    /// <summary>
    /// Reaction turns counted since the last spawn, shown on mgage and reset when the creator
    /// fires.
    /// </summary>
    public int curReactionCount;
    public int makeItemCount;
    /// <summary>
    /// Layer after setup; Heal never goes above it and CanHeal compares against it.
    /// </summary>
    private int initalLayer;


    #region Hit
    /// <summary>
    /// Set by Hit and cleared at the end of IChangeLayer, so hits and neighbour matches are ignored
    /// while a change is still animating.
    /// </summary>
    private bool isHitted;
    
    /// <summary>
    /// Layers the pending change removes; IChangeLayer subtracts it from tLife, the layer captured
    /// when Hit accepted the hit.
    /// </summary>
    private int hitCount;
    private int tLife;
    private int matchData = -1;
    /// <summary>
    /// Slot the match started from; axe effects fly from here, and null skips them.
    /// </summary>
    private Slot destroyStartSlot;
    [ContentSelector]
    public MyAxeEffect axeEffect;

    [ContentSelector]
    public NodeEffect nodeEffect;
    #endregion

    #region Layer / Destroy

    // layer
    //---------------------------------------------------
    public int layer { get; set; }
    
    public int destroyReward
    {
        get
        {
            return 5;
        }
    }

    public int destroyLayerReward
    {
        get
        {
            return 1;
        }
    }
    

    public int GetLayerCount()
    {
        return MaxLayer;
    }

    public override bool CanItContainChip()
    {
        return false;
    }
    // End layer
    //---------------------------------------------------
    #endregion


    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        // Neighbouring matches reach Hit through this listener; OnKill removes both listeners and
        // takes the block out of the all list.
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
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
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        all.Remove(this);
        base.OnKill();
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    /// <summary>
    /// Every creator set up so far, in setup order, which is also the order ReactionAll handles
    /// them in.
    /// </summary>
    [ShowInInspector]
    public static List<MyGlassCreator> all = new List<MyGlassCreator>();

    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }
    
    /// <summary>
    /// Turns a matching destruction of an ordinary chip in a straight neighbour slot into a hit on
    /// this slot, passing the chip's HitContext on so Hit sees the same group; stone chips and
    /// bombs don't count.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if(isHitted)
            return;
        if(destroying)
            return;
        if(layer <= 0)
            return;
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;
        if (!(content is IChip))
            return;
        if(content is StoneChip || content is IBomb)
            return;
        if(!content.slot.nearStraightSlot.ContainsValue(slot))
            return;
        slot.HitAndScore(content.context);
    }

    /// <summary>
    /// Only records the pending change; layer itself moves later in IChangeLayer. Example: a
    /// matching group of five holding this slot's two straight neighbours gives hitCount 2, so a
    /// 4-layer block drops to 2; any non-matching hit removes 1.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if(!isActiveContent)
            return 0;
        if(destroying)
            return 0;
        if(layer <= 0)
            return 0;
        if(context == null || context.group == null)
            return 0;
        if(isHitted)
            return 0;
        isHitted = true;
        
        tLife = layer;
        
        if(context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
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
        if (layer < 0)
            return;

        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// With a start slot, emits one axe effect per hit, 0.1 s apart, each counting the heart
    /// display down as it lands, and waits frame by frame until all have landed. Only then is the
    /// loss applied and the hit state reset, so the next Hit is accepted.
    /// </summary>
    IEnumerator IChangeLayer(int _layer)
    {
        var tHit = hitCount;
        var reachCount = 0;
        if (destroyStartSlot && tHit >0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Content.Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                effect.onReach += () =>
                {
                    reachCount++;
                    mbdAni.SetHeart(layer - reachCount);
                };
                yield return wfs;
            }
            while (tHit != reachCount)
            {
                yield return null;
            }
        }
        // Example: tLife 3 and hitCount 5 give -2, clamped to 0 below, which takes the destroy
        // branch.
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
    //------------------------------------
    // END layer
    
    
    public IEnumerator Destroying()
    {
       DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard,1);
       yield return StartCoroutine(mbdAni.ICheckDestroyAni()); 
    }
    
    WaitForSeconds wfs = new WaitForSeconds(0.1f);

    private Dictionary<GameObject, bool> effectState = new(); 
    
    /// <summary>
    /// Builds one shared target list of totally active slots with current content and no
    /// MySlotActiveModifier or IMyInfectionExcept content, then runs each creator on a matchable
    /// slot in turn, waiting for each. Each firing removes its picks from the list, so later
    /// creators in the same pass choose other slots.
    /// </summary>
    public static  IEnumerator ReactionAll(bool isForce)
    {
        var targetsAll = Slot.allActive.Values.Where(x =>
                x.isTotalActiveSlot && x.GetCurrentContent() != null && x.Content().Count() > 0 &&
                !x.Content().Any(y => y is MySlotActiveModifier || y is IMyInfectionExcept))
            .ToList();
        for (var i = 0; i < all.Count; i++)
        {
            if (all[i].slot.IsMatchable)
                yield return all[i].ICheckAndReaction(targetsAll,isForce);
        }
    }

    /// <summary>
    /// Removes its own slot from the targets and advances the cooldown; unless forced it fires only
    /// once the counter reaches coolTimeCount, so 3 fires every third turn and 0 fires every turn.
    /// Firing resets the counter and picks min(makeItemCount, targets) random slots, launching
    /// effects 0.1 s apart with 0.3 s after each.
    /// </summary>
    IEnumerator ICheckAndReaction(List<Slot> allTargets, bool isForce)
    {
        if ( !slot.isTotalActiveSlot || !slot._IsMatchable)
            yield break;
        if (allTargets.Contains(slot))
        {
            allTargets.Remove(slot);
        }

        curReactionCount++;
        mgage.SetGageOn(curReactionCount);
        if(!isForce && curReactionCount < coolTimeCount)
            yield break;
        mbdAni.SetState(MyRandomAniBase.StateType.Heal);
        curReactionCount = 0;

        var picked = allTargets.PickRandom(allTargets.Count > makeItemCount ? makeItemCount : allTargets.Count).ToList();
        
        gravityLockers.Add(this);
        WaitForSeconds effectEfs = new WaitForSeconds(0.3f), waitEfs = new WaitForSeconds(0.1f);
        for (var i = 0; i < picked.Count; i++)
        {
            yield return waitEfs;
            var s = picked[i];
            var effect = Content.Emit(nodeEffect);
            effect.transform.position = transform.position;
            effect.SetTarget(s.transform);
            effect.Play();
            effect.onReach += ()=>
            {
                // Glass appears when the effect arrives, not when it is launched.
                SpawnItem(s);
            };
            yield return effectEfs;
            
        }
        mgage.SetGageOn(curReactionCount);
        allTargets.RemoveAll(x => picked.Contains(x));
        gravityLockers.Remove(this);
    }

    /// <summary>
    /// A slot already holding Glass gets one more layer; otherwise a new one-layer Glass is
    /// emitted, attached and parented to the slot.
    /// </summary>
    private void SpawnItem(Slot targetSlot)
    {
        var content = targetSlot.GetAllModifier.FirstOrDefault((x) =>
        {
            return x is Glass;
        });
        if (content)
        {
            (content as Glass).AddLayer();
            return;
        }
        
        var item = Content.Emit<Glass>(null);
        item.transform.position = targetSlot.transform.position;
        targetSlot.AttachContent(item);
        item.transform.SetParent(targetSlot.transform);
        item.slot = targetSlot;
        item.OnSetupByContentInfo(targetSlot,1);
    }

    // FileSaver
    //-------------------------------------
    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Destroying";
    }

    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(CoolTimeKey, coolTimeCount));
        xContent.Add(new XAttribute(MakeItemCountKey, makeItemCount));
    }

    /// <summary>
    /// All three attributes must exist and hold integers; otherwise Value on the missing attribute
    /// or int.Parse throws.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[CoolTimeKey].Int = int.Parse(xContent.Attribute(CoolTimeKey).Value);

        slotContent[MakeItemCountKey].Int = int.Parse(xContent.Attribute(MakeItemCountKey).Value);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        // A stored layer of 0 or less still starts at 1.
        layer = Mathf.Max(1, layer);
        initalLayer = layer;
        coolTimeCount = info[CoolTimeKey].Int;
        coolTimeCount = Mathf.Min(CoolTimeMax, coolTimeCount);
        makeItemCount = info[MakeItemCountKey].Int;
        
        mbdAni.SetInit(layer);
        OnSetup(slot, ItemColor.Unknown);
        all.Add(this);
        mgage.Initalize(coolTimeCount, 0);

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }

    }
    //------------------------------------------

    public void OnSetup(Slot slot, ItemColor c)
    {
        
    }

    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock = false;
    public bool CanHeal()
    {
        return initalLayer != layer && !destroying;
    }

    /// <summary>
    /// Adds one layer, capped at the starting layer, and refreshes the body.
    /// </summary>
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

    private GameObject dummy;
    
    
    /// <summary>
    /// Must follow EndSlotMovingStart, since it dereferences dummy; destroys that clone, restores
    /// each effect object's saved active state and turns mask interaction off.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (var state in effectState)
        {
            state.Key.SetActive(state.Value);
        }
        effectState.Clear();
     

        if(bodyMask)
            bodyMask.SetMaskInteraction(false);
        dummy = null;
    }

    /// <summary>
    /// Turns mask interaction on, saves and hides each effect object, and returns a fresh clone of
    /// bodyRoot, replacing any earlier one. A repeated entry in effectGos makes Dictionary.Add
    /// throw.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
            bodyMask.SetMaskInteraction(true);

        effectState.Clear();
        if (effectGos != null)
        {
            for (int i = 0; i < effectGos.Length; i++)
            {
                effectState.Add(effectGos[i],effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }

        if (dummy)
        {
            Destroy(dummy.gameObject);
        }
            
        dummy =  Instantiate(bodyRoot);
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

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }

    [SerializeField] private Sprite icon;

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
