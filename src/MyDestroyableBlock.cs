/*
 * Implements a layered board block that holds no chip and loses layers when matched chips next to
 * it are destroyed or when it is hit directly. Initialize subscribes OnContentDestroyed to a
 * project-wide event, which turns an adjacent matched chip into a hit on this block's slot. Hit
 * records how many layers to remove and marks the block busy. IChangeLayer, started from
 * OnChangeLayer, flies axe effects, applies the loss, swaps the sprite and destroys the block at
 * zero. The moving-slot methods show a temporary clone of the body and restore the hidden effects
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyDestroyableBlock : IBlock, ILayered, IDestroyable, INeedToBeSetup, IMyMovingSlotItem, IMyGetIcon, ILayeredEditorExclusive, IMyBlockHitProcess
{
    [ContentSelector]
    public MyAxeEffect axeEffect;
    [SerializeField] private SpriteRenderer blockRender;
    [SerializeField] private GameObject destroyEffect;
    /// <summary>
    /// Last matchDate seen by CanHit; -1 lets the first check pass.
    /// </summary>
    private int matchData = -1;
    // Image 타입별 레이어 수가 다름
    [SerializeField] GameObject layerDownEffect;

    /// <summary>
    /// Attribute names for Serialize and Deserialize and keys into SlotContent; the literal "layer"
    /// used elsewhere in this class equals LayerKey.
    /// </summary>
    public static string ImagetypeKey = "imagetype";
    public static string ShapeType = "ShapeType";
    public static string LayerKey = "layer";

    /// <summary>
    /// GetLayerCount returns this plus one, so 4 with the default value.
    /// </summary>
    public static int layerImageTypeIndex = 3;

    public int imagetype;
    public int shapeType;

    public int layer { get; set; }

    /// <summary>
    /// Stays true from an accepted Hit until IChangeLayer finishes, so any hit or adjacent match
    /// arriving in between is ignored.
    /// </summary>
    private bool isHitted;
    /// <summary>
    /// Hit stores the current layer count in tLife and the number of layers to remove in hitCount;
    /// IChangeLayer subtracts them and then resets both to zero.
    /// </summary>
    private int hitCount;
    private int tLife;

    public int destroyReward => 3;
    public int destroyLayerReward => 1;

    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();

        // Both listeners are removed again in OnKill.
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

    public override bool CanItContainChip() => false;

    /// <summary>
    /// Cached 0.1 second pause between successive axe effects in IChangeLayer.
    /// </summary>
    private WaitForSeconds wfs = new WaitForSeconds(0.1f);

    public int GetLayerCount() => layerImageTypeIndex + 1;

    private void OnPlayingModeChanged(PlayingMode m)
    {
    }

    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            return false;
        }
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Turns a matched chip destroyed next to this block into a hit on the block's own slot, using
    /// the chip's hit context so Hit sees HitReason.Matching and the match group.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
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
        // Only plain chips count: stone chips, bombs and non-chip contents never damage the block
        // this way.
        if (content is StoneChip || content is IBomb)
        {
            return;
        }
        // The chip's slot must have this block's slot among its straight neighbours.
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }
        slot.HitAndScore(content.context);
    }
    Slot destroyStartSlot;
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
            // Each slot of the match group that is this slot or one of its straight neighbours
            // removes one layer, e.g. a five-chip match with two chips beside the block gives
            // hitCount 2, so layer 3 drops to 1.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            // Any non-matching hit removes exactly one layer and flies no axe.
            hitCount = 1;
        }

        return base.Hit(context, false);
    }

    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }

        // The argument is only checked for sign; IChangeLayer computes the new layer from tLife
        // and hitCount.
        StartCoroutine(IChangeLayer(layer));
    }

    IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        // Axe effects fly only for matching hits, one per counted slot, all starting from the
        // match's start slot and tinted with its color.
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                effect.onReach += () => reachCount++;
                yield return wfs;
            }
            // reachCount is raised by each effect's onReach callback, so this waits until every
            // axe has arrived before the layer drops.
            while (tHit != reachCount)
            {
                yield return null;
            }
        }
        layer = tLife - hitCount;
        // Clamped so extra hits cannot push the layer below zero, e.g. tLife 1 with hitCount 3
        // gives 0.
        layer = Mathf.Max(0, layer);
        isHitted = false;
        tLife = hitCount = 0;
        destroyStartSlot = null;

        if (layer > 0)
        {
            animator.Play("Hit");
            sound.Play("Hit");
            // Sprites are indexed from zero, so a remaining layer of 1 shows layerSprite[0].
            blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.destroyableBlockTypeInfo[imagetype].shapeImageInfo[shapeType].layerSprite[layer - 1];
            if (layerDownEffect)
            {
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, layerDownEffect).position = transform.position;
            }
        }
        else
        {
            animator.Play("Destroying");
            sound.Play("Destroying");
            if (destroyEffect)
            {
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, destroyEffect).position = transform.position;
            }
            // Reaching zero layers removes the block; the destroy effect is spawned at its
            // position first.
            MyDestroy();
        }
    }

    public IEnumerator Destroying()
    {
        // Each destroyed block adds one to the Sandwich daily quest.
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.Sandwich, 1);
        yield return null;
    }

    /// <summary>
    /// Reads and clamps setup values so every table index stays in range: layer is at least 1 and
    /// at most the number of layer sprites for the chosen image type and shape, e.g. layer 5 with
    /// three sprites becomes 3 and shows layerSprite[2].
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);

        imagetype = info[ImagetypeKey].Int;
        imagetype = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.destroyableBlockTypeInfo.Count - 1, imagetype);

        shapeType = info[ShapeType].Int;
        shapeType = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.destroyableBlockTypeInfo[imagetype].shapeImageInfo.Count - 1, shapeType);

        layer = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.destroyableBlockTypeInfo[imagetype].shapeImageInfo[shapeType].layerSprite.Count, layer);

        blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.destroyableBlockTypeInfo[imagetype].shapeImageInfo[shapeType].layerSprite[layer - 1];

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if(movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute(LayerKey, layer));
        xContent.Add(new XAttribute(ImagetypeKey, imagetype));
        xContent.Add(new XAttribute(ShapeType, shapeType));
    }
    //SlotContentEditor에서 Chip 정보를 XML파일 형식으로 Write

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        // The layer and image type attributes must be present; a missing one makes this line fail,
        // unlike ShapeType below.
        slotContent["layer"].Int = int.Parse(xContent.Attribute(LayerKey).Value);
        slotContent[ImagetypeKey].Int = int.Parse(xContent.Attribute(ImagetypeKey).Value);
        // Levels saved before the shape type was written have none: their blocks keep shape 0.
        slotContent[ShapeType].Int = (int?) xContent.Attribute(ShapeType) ?? 0;
    }
    //SlotContentEditor에서 Chip 정보를 XML 데이터값에서 Read

    [SerializeField]
    private GameObject bodyRoot;

    [SerializeField]
    private GameObject[] effectGos;

    private MySpriteRendererMaskInterAction bodyMask;
    private GameObject dummy;
    Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
    public void OnSetup(Slot slot, ItemColor c)
    {
    }
    #region [MovingSlot Interface]

    /// <summary>
    /// Must follow EndSlotMovingStart, since dummy is dereferenced here; restores every effect
    /// object to the active state saved there.
    /// </summary>
    public void EndSlotMovingFinish()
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
    /// Hides the effect objects while the slot moves, recording each one's active state, and
    /// returns the transform of a fresh clone of bodyRoot for the mover to use.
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
                // Dictionary.Add throws if the same GameObject appears twice in effectGos.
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

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }
    #endregion

    #region [IMyGetIcon Interface]
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;

    [SerializeField] private Sprite icon;
    /// <summary>
    /// The same icon is returned for every color.
    /// </summary>
    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
    #endregion
}
