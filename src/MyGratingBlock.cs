/*
 * Runs a layered block that a chip can share its slot with, losing layers when matches form on or
 * beside that slot. Hit records the layers a hit removes and locks out further hits. IChangeLayer,
 * started from OnChangeLayer, plays one axe effect per hit, then lowers layer, swaps the sprite
 * and spawns a pooled layer-down or destroy effect. Slot-move hooks hide effect objects and return
 * a clone of the body until the move ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MyUtils;
using UnityEngine;
using Yurowm.GameCore;

public class MyGratingBlock :
    IBlock,
    ILayered,
    IDestroyable,
    INeedToBeSetup,
    IMyMovingSlotItem,
    IMyGetIcon,
    IMyBlockHitProcess
{
    /// <summary>
    /// True from an accepted Hit until IChangeLayer finishes; neighbour matches and other hits are
    /// ignored meanwhile.
    /// </summary>
    private bool isHitted;
    /// <summary>
    /// Layers the pending change removes, subtracted from tLife, the layer captured by Hit.
    /// </summary>
    private int hitCount;
    private int tLife;
    private int matchData = -1;

    /// <summary>
    /// Where the axe effects start; null applies the change without effects.
    /// </summary>
    private Slot destroyStartSlot;
    [Yurowm.GameCore.ContentSelector]
    public MyAxeEffect axeEffect;
    // END HIT
    //----------------------------------------
    [SerializeField] private SpriteRenderer blockRender;
    [SerializeField] private GameObject destroyEffect;
    [SerializeField] private GameObject layerDownEffect;

    /// <summary>
    /// One sprite per layer, indexed by layer - 1, so it needs as many entries as the highest layer
    /// a level uses; layer 3 shows element 2.
    /// </summary>
    [SerializeField] private Sprite[] blockImage;

    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;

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
        base.OnKill();
    }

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

    /// <summary>
    /// A chip may occupy the slot together with this block.
    /// </summary>
    public override bool CanItContainChip()
    {
        return true;
    }

    public int GetLayerCount()
    {
        return 4;
    }

    // End layer
    //---------------------------------------------------

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    // Hit
    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// A matching destruction of an ordinary chip in a straight neighbour slot becomes a hit on
    /// this slot with the same HitContext; stone chips and bombs are skipped, as is everything
    /// while a hit is pending, while destroying or at zero layers.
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

    /// <summary>
    /// Records the pending loss and returns base.Hit; a matching hit counts the group slots that
    /// are this slot or its straight neighbours, so a group holding this slot plus one neighbour
    /// gives 2, while any other reason gives 1.
    /// </summary>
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

        return base.Hit(context);
    }

    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
            return;

        // The coroutine derives the new layer from tLife and hitCount, not from the argument.
        StartCoroutine(IChangeLayer(layer));
    }

    IEnumerator IChangeLayer(int _layer)
    {
        var tHit = hitCount;
        var reachCount = 0;
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Content.Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                effect.onReach += () => { reachCount++; };
                yield return wfs;
            }

            // Layer drops only after every launched effect has reported onReach.
            while (tHit != reachCount)
            {
                yield return null;
            }
        }

        // Example: tLife 4 and hitCount 2 give layer 2, showing blockImage[1].
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        isHitted = false;
        tLife = hitCount = 0;
        destroyStartSlot = null;

        if (layer > 0)
        {
            animator.Play("Hit");
            sound.Play("Hit");
            blockRender.sprite = blockImage[layer - 1];
            // Optional pooled effect at the block's position; a null prefab is skipped.
            if (layerDownEffect)
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, layerDownEffect).position = transform.position;
        }
        else
        {
            animator.Play("Destroying");
            sound.Play("Destroying");
            if (destroyEffect)
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, destroyEffect).position = transform.position;
            MyDestroy();
        }
    }
    //------------------------------------
    // END layer

    public IEnumerator Destroying()
    {
        // Counts the destruction toward a daily quest before destruction continues.
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.Sandwich, 1);
        yield return null;
    }
    // END Hit
    //---------------------------------------------------

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);
        // Layer is at least 1 here, so the index is never negative.
        blockRender.sprite = blockImage[layer - 1];

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    // FileSaver
    //---------------------------------------------------

    public override void Serialize(XElement xContent)
    {
        // Only the layer is saved; Deserialize reads the same attribute and throws if it is
        // missing or not an integer.
        xContent.Add(new XAttribute("layer", layer));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
    }
    // END FileSaver
    //---------------------------------------------------

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock = false;

    /// <summary>
    /// Must follow EndSlotMovingStart, since it dereferences dummy; restores the effect objects'
    /// saved states and turns mask interaction off.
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
    /// Saves and hides each effect object and returns the transform of a new clone of bodyRoot,
    /// destroying any earlier clone first; effectGos must not repeat an object, as Dictionary.Add
    /// throws on duplicates.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if(bodyMask)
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
    private GameObject dummy;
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

    WaitForSeconds wfs = new WaitForSeconds(0.1f);
    private Dictionary<GameObject, bool> effectState = new(); 
}
