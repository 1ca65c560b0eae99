/*
 * Implements a layered block that is damaged by matches beside it. When a matched chip on a
 * straight neighbour is about to be destroyed, the block hits its own slot. Hit counts how many
 * slots of the match group touch the block, and IChangeLayer sends that many axe effects from the
 * match start before removing that many layers. A layer change while not destroying also flags the
 * block for MyPainterBlockReaction. Live blocks are kept in a shared static list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;
using Yurowm.GameCore;

public class MyPainterBlock : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem, IMyHealerTarget, IMyGetIcon, IMyBlockHitProcess
{
    [ShowInInspector]
    public static List<MyPainterBlock> all = new List<MyPainterBlock>();

    public int MaxLayer = 4;

 
    public int layer { get; set; }

 
    public int destroyReward => 3;
    public int destroyLayerReward => 1;
    [SerializeField] private MyBlockBody mbdAni;
    /// <summary>
    /// Set by the first accepted hit and cleared at the end of IChangeLayer; while it is set, later
    /// hits and neighbour destructions are ignored, since hitCount already covers the whole group.
    /// </summary>
    private bool isHitted;
    /// <summary>
    /// The layers to remove, the layer before the hit and the axe start slot, all saved by Hit for
    /// IChangeLayer.
    /// </summary>
    private int hitCount;
    private int tLife;
    private Slot destroyStartSlot;

    private int matchData = -1;
    /// <summary>
    /// Set on a layer change; MyPainterBlockReaction counts and clears it.
    /// </summary>
    public bool isReactionTarget;
    [ContentSelector]
    public MyAxeEffect axeEffect;
    /// <summary>
    /// One wait instance reused for every 0.1 second gap between axe effects.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.1f);

    #region 베이스바디
    private int initalLayer;
    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;

    private GameObject dummy;

    #endregion //베이스바디

    #region 무빙슬롯
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;
    #endregion //무빙슬롯

    [SerializeField] private Sprite icon;


    public int GetLayerCount()
    {
        return MaxLayer;
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    /// <summary>
    /// Listening to content destruction lets matches next to the block damage it; both listeners
    /// are removed in OnKill.
    /// </summary>
    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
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

    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            Debug.Log(name + " CanHit  matchData  같아서 리턴" + matchData);
            return false;
        }
        
        Debug.Log(name + " CanHit  matchData " + this.layer);

        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Ignored during a hit, while destroying, when no layers are left, for non-matching reasons,
    /// for non-chips, stones and bombs, and for chips whose slot is not a straight neighbour.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted) return;
        if (destroying)
            return;
        if (layer <= 0)
            return;
        if (content.context == null || content.context.reason != HitReason.Matching) return;
        
        if (!(content is IChip)) return;
        if (content is StoneChip || content is IBomb) return;

        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        slot.HitAndScore(content.context);
    }

    /// <summary>
    /// For a match, hitCount counts the group slots that are this slot or its straight neighbours:
    /// a group of five with three beside the block gives 3. Any other reason gives 1.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (!isActiveContent) return 0;
        if (destroying)
            return 0;
        if (layer <= 0)
            return 0;
        if (context == null || context.group == null) return 0;
        if (isHitted) return 0;
        
        isHitted = true;
        tLife = layer;
        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            hitCount = 1;
        }

        return base.Hit(context, false);
    }

    /// <summary>
    /// The argument only gates the call; IChangeLayer computes the new layer from the values saved
    /// in Hit.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0) return;
        StartCoroutine(IChangeLayer(layer));

        if (!destroying)
        {
            isReactionTarget = true;
        }
    }


    /// <summary>
    /// Axe effects leave 0.1 seconds apart, each lowering the shown hearts on arrival, and the
    /// layer is set only after all have arrived. Layer 4 hit 3 times leaves 1; hit 5 times it is
    /// clamped to 0 and the block is destroyed.
    /// </summary>
    private IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Content.Emit<MyAxeEffect>(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                effect.onReach += () => { mbdAni.SetHeart(layer-(++reachCount)); };

                yield return wfs;
            }

            while (tHit!=reachCount)
            {
                yield return null;
            }
        }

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
    /// Counts toward a daily quest, then waits for the body's destroy animation.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyContentWizard, 1);
        yield return StartCoroutine(mbdAni.ICheckDestroyAni());
    }


    public override IEnumerator GetAnimationNames()
    {
        yield return "Awake";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
    }

    public override void Serialize(System.Xml.Linq.XElement xContent)
    {
        xContent.Add(new System.Xml.Linq.XAttribute("layer", layer));
    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        // The starting layer is also kept as the healing cap.
        initalLayer = layer = info[MyBigBlock.LayerKey].Int;

        mbdAni.SetInit(layer);
        this.OnSetup(slot, ItemColor.Unknown);


        all.Add(this);

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark) movingSlotLockMark.SetActive(isMovingSlotLock);
    }

    public void OnSetup(Slot slot, ItemColor c)
    {

    }

    /// <summary>
    /// Healable only while below the starting layer and not being destroyed.
    /// </summary>
    public bool CanHeal()
    {
        return initalLayer != this.layer && !destroying;
    }

    /// <summary>
    /// Adds one layer, never going above the starting layer.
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
    Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
    

  
    /// <summary>
    /// Must follow EndSlotMovingStart, whose dummy it destroys, and restores the effect states
    /// saved there.
    /// </summary>
    public void EndSlotMovingFinish() //움직임 슬롯에서 이동이 끝나면 호출.
    {
        Destroy(dummy.gameObject);
        foreach (var item in effectState)
        {
            item.Key.SetActive(item.Value);
        }

        effectState.Clear();

        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    /// <summary>
    /// Saves the effect states and hides the effect objects, then returns the transform of a fresh
    /// body copy to move.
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
        return dummy ? dummy.transform : null;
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
