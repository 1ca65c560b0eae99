/*
 * A layered block that loses layers when chips next to it are destroyed by a match, and that can
 * restore lost layers on other blocks. A matching destruction in a straight neighbour reaches Hit
 * through the onSlotContentPrepareToDestroy listener. Hit records how many group slots touch the
 * healer and blocks further hits; IChangeLayer then flies one axe effect per counted hit, applies
 * the damage and lifts the block. The static all list is filled during setup and emptied on kill.
 * MyHealerReaction picks one entry from it to run ICheckAndReaction, which heals damaged blocks on
 * other matchable slots through IMyHealerTarget.
 */
using System.Linq;
using System.Xml.Linq;
using Base_Scripts.Contents;
using DG.Tweening;
using GamePlay;
using MyUtils;
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Utils = Yurowm.GameCore.Utils;
using Yurowm.GameCore;
using System.Collections;
using System.Collections.Generic;
using Base_Scripts.Contents;
using UnityEngine.Events;

public class MyHealer : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem, IMyHealerTarget, IMyGetIcon, IMyBlockHitProcess
{
    /// <summary>
    /// Holds every healer that has been set up: entries are added in OnSetupByContentInfo and
    /// removed in OnKill. MyHealerReaction picks from this list.
    /// </summary>
    [ShowInInspector]
    public static List<MyHealer> all = new List<MyHealer>();
    
    [SerializeField]
    private MyBlockBody mbdAni;

    public int MaxLayer = 4;
 
    /// <summary>
    /// isHitted, hitCount, tLife and destroyStartSlot carry one hit from Hit to IChangeLayer, which
    /// resets all four when the layer change ends.
    /// </summary>
    private bool isHitted = false;
    private int hitCount = 0;
    /// <summary>
    /// The last matchDate that CanHit accepted; -1 lets the first call through.
    /// </summary>
    private int matchData = -1;
    private int tLife;
    private Slot destroyStartSlot;
    [ContentSelector]
    public MyAxeEffect axeEffect;
    [SerializeField]
    private Transform effectStartTrans;
    [ContentSelector]
    public NodeEffect nodeEffect;
    private WaitForSeconds wfs = new WaitForSeconds(0.1f);

    
    private WaitForSeconds waitEfs;
    
    /// <summary>
    /// The layer count recorded at setup. Heal never raises layer above it, and CanHeal reports
    /// damage while layer differs from it.
    /// </summary>
    private int initalLayer = 0;

    [SerializeField]
    private GameObject bodyRoot;
    [SerializeField]
    private GameObject[] effectGos;

    private MySpriteRendererMaskInterAction bodyMask;
    private GameObject dummy;
    [SerializeField]
    private GameObject movingSlotLockMark;
    private bool isMovingSlotLock = false;

    [SerializeField]
    private Sprite icon;

    public int layer
    {
        get; set;

    }
    public int destroyReward => 3;
    
    public int destroyLayerReward => 1;

    /// <summary>
    /// The active state of each effectGos object, saved by EndSlotMovingStart and restored by
    /// EndSlotMovingFinish.
    /// </summary>
    private Dictionary<GameObject,bool> effectState = new Dictionary<GameObject, bool>();
    
    /// <summary>
    /// Returns the configured MaxLayer, not the current layer.
    /// </summary>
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
        
        // Removed again in OnKill, so a killed healer stops reacting to nearby destruction.
        Project.onSlotContentPrepareToDestroy.
            AddListener(OnContentDestroyed);

        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);

        waitEfs = new WaitForSeconds(0.2f);
       
        base.Initialize();
    }

    public override void OnKill()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        Project.onSlotContentPrepareToDestroy.
            RemoveListener(OnContentDestroyed);
       
       Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);

       all.Remove(this);

       base.OnKill();
    }

    private void OnPlayingModeChanged(PlayingMode m)
    {
        
    }

    /// <summary>
    /// Returns true only for the first call per distinct matchDate; a repeated value returns false.
    /// </summary>
    bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate) 
            return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    private void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
            return;
        
        if (destroying)
            return;

        if (layer <= 0)
            return;

        // Only chips destroyed by matching count, and stones and bombs are excluded. The chip's
        // slot must also list this healer's slot among its straight neighbours.
        if (content.context == null || content.context.reason != HitReason.Matching)
            return;

        if (!(content is IChip))
            return;

        if ((content is StoneChip) || (content is IBomb))
            return;

        if (!content.slot.nearStraightSlot.ContainsValue(slot))
            return;

        // Passes the chip's own context on, so Hit can read its match group and start slot.
        slot.HitAndScore(content.context);
    }

    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (!isActiveContent)
            return 0;

        if (destroying)
            return 0;

        if (layer <= 0)
            return 0;

        if (context == null || context.group == null)
            return 0;

        if (isHitted)
            return 0;
        
        // Further hits return 0 until IChangeLayer finishes and clears this flag.
        isHitted = true;

        // Snapshot of the layer before damage; IChangeLayer subtracts hitCount from it.
        tLife = layer;

        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            // Counts the group slots that are this slot or a straight neighbour of it. For
            // example, a group of five with two slots touching the healer gives hitCount 2, which
            // later removes two layers.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            // A non-matching hit takes exactly one layer and flies no effects.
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
        if (destroyStartSlot != null && tHit > 0)
        {
            // Emits one effect per counted hit, 0.1 s apart. Each arrival lowers the displayed
            // hearts by one more relative to the current layer.
            for (int i = 0; i < tHit; i++)
            {
                MyAxeEffect c = Content.Emit(axeEffect);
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

            // Waits frame by frame until every emitted effect has reported arrival, and only then
            // changes the layer.
            while (tHit != reachCount)
            {
                yield return null;
            }
        }

        // For example, tLife 4 and hitCount 2 give layer 2. A hitCount above tLife clamps the
        // layer to 0, which destroys the healer.
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        isHitted = false;
        tLife = 0;
        hitCount = 0;
        destroyStartSlot = null;

        if (layer > 0)
        {
            sound.Play("Hit");
            mbdAni.SetLayer(layer);
        }
        else
        {
            //파괴 로직
            sound.Play("Destroying");
            mbdAni.SetState(MyRandomAniBase.StateType.Destroy);

            // With no layers left the destroy animation state is set before MyDestroy runs.
            MyDestroy();

        }
    }

    public IEnumerator Destroying()
    {
        // Counts one destruction toward the daily quest, then waits for the destroy animation to
        // finish.
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard,1);
        yield return StartCoroutine(mbdAni.ICheckDestroyAni());
    }


    public IEnumerator ICheckAndReaction()
    {
        // Candidates are contents on matchable slots other than this one that are blocks or big
        // blocks, implement IMyHealerTarget and currently report CanHeal.
        List<IMyHealerTarget> blockList = ILiveContent.GetAll<ISlotContent>(x =>
        {
            if (x != null && x.slot && x.slot.IsMatchable && x.slot != this.slot)
            {
                if (x is IBlock || x is IBigBlock)
                {
                    if (x is IMyHealerTarget c)
                    {
                        return c.CanHeal();
                    }
                }
            }

            return false;
        }).OfType<IMyHealerTarget>().ToList();

        if (blockList.Count <= 0)
        {
            yield break;
        }

        // Asks for between half the candidates, rounded up, and one fewer than the total, because
        // the integer Random.Range excludes its maximum. For example, 5 candidates give 3 or 4;
        // with 1 candidate both bounds are 1 and Range returns 1.
        var targets = blockList.PickRandom(UnityEngine.Random.Range(Mathf.CeilToInt(blockList.Count * 0.5f),blockList.Count)).ToList();

        if (targets.Count <= 0)
        {
            yield break;
        }
        
        Debug.Log(this.name + "  ICheckAndReaction  리액션 시작 22  " + targets.Count);

        // Gravity is locked only during the animation wait and while effects are emitted. The lock
        // is released before the effects arrive.
        ISlotContent.gravityLockers.Add(this);
        
        sound.Play("Fire");

        mbdAni.SetState(MyRandomAniBase.StateType.Heal);
        
        yield return  waitEfs;
        
        for (int i = 0; i < targets.Count; i++)
        {
            var target = targets[i];
            
            NodeEffect effect = Content.Emit(this.nodeEffect);

            effect.transform.position =
                effectStartTrans.position;
            effect.SetTarget(target.GetSlot().transform);
            effect.Play();
            // Healing happens when an effect arrives, not when it is emitted, so each target's
            // layer rises after the flight.
            effect.onReach += () =>
            {
                target.Heal();
            };
        }
        
        ISlotContent.gravityLockers.Remove(this);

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
        xContent.Add(new XAttribute("layer", layer));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        // int.Parse throws if the stored attribute is not an integer.
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        // A stored layer of zero or less becomes 1, so a healer starts with at least one layer.
        layer = Mathf.Max(1, layer);

        initalLayer = layer;

        mbdAni.SetInit(layer);

        OnSetup(slot, ItemColor.Unknown);

        all.Add(this);

        // When the flag is set, the lock mark is shown and IsMovingSlotLockItem reports it.
        isMovingSlotLock = info["IsMSlotLock"].Bool;

        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
        
    }

    public bool CanHeal()
    {
        Debug.Log(this.name + "  " + slot.position +"  CanHeal  "+(initalLayer != layer && !destroying) + " layer  " + layer +"   initalLayer " +initalLayer);

        // True only while the healer has lost layers and is not being destroyed.
        return (initalLayer != layer && !destroying);
    }

    public void Heal()
    {
        this.layer++;
        // Adds one layer, capped at the setup value. For example, initial 4 and layer 2 give 3; at
        // 4 the layer stays 4.
        this.layer = Mathf.Min(this.layer, initalLayer);
        mbdAni.SetLayer(this.layer);
    }

    public Slot GetSlot()
    {
        return slot;
    }

    /// <summary>
    /// Must follow EndSlotMovingStart: it destroys the dummy created there, restores the saved
    /// effect states and turns mask interaction off.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
       
        foreach (var pair in effectState)
        {
            pair.Key.SetActive(pair.Value);
        }
        
        effectState.Clear();
        
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
        
    }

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
                // Dictionary.Add throws if effectGos lists the same object twice.
                effectState.Add(effectGos[i], effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }

        if (dummy)
        {
            Destroy(dummy.gameObject);
        }
        
        // A copy of the body is returned as the visual that moves, while the real effect objects
        // stay hidden.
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

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
