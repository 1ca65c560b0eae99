/*
 * A layered blocker that loses layers when chips are matched beside it or when blasts reach it
 * along its guarded axis. OnSetupByContentInfo reads layer, image type, shape and orientation from
 * level data, clamps them to the sprite tables and sets the guarded sides. Hit records how many
 * layers to remove and passes on to the base class, and OnChangeLayer then starts IChangeLayer.
 * IChangeLayer flies one axe effect per counted slot, waits for all of them to arrive, subtracts,
 * and either swaps the sprite or destroys the block. The moving-slot methods hide the effects and
 * hand a copy of the body to the slot animation.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;
using System.Linq;

public class MyDirectionalBlock : IBlock, INeedToBeSetup, ILayered, IDestroyable , IMyMovingSlotItem,IMyPretectedDirectionBlock, IMyGetIcon,IMyBlockHitProcess {

    public static readonly Side[] sides = new Side[]
    {
        Side.right, Side.up
    };

    public static readonly string IsHorizentalKey = "IsHorizental";
    public static readonly string ShapeType = "ShapeType";
    public static readonly string ImagetypeKey = "imagetype";

    public static readonly string LayerKey = "layer";
    public static readonly int MinimumLayerCount = 4;
    public static int layerImageTypeIndex = 3;
    /// <summary>
    /// Last rule.matchDate seen by CanHit; -1 means none has been seen yet.
    /// </summary>
    private int matchData = -1;

    [SerializeField]
    private SpriteRenderer blockImage;
    /// <summary>
    /// isHitted, hitCount, tLife and destroyStartSlot carry one hit from Hit to IChangeLayer. While
    /// isHitted is set, further hits and neighbour matches are ignored.
    /// </summary>
    bool isHitted;
    int hitCount;
    int tLife;
    Slot destroyStartSlot;

    [Yurowm.GameCore.ContentSelector]
    public MyAxeEffect axeEffect;

    /// <summary>
    /// Gap between successive axe effects; one instance is reused.
    /// </summary>
    WaitForSeconds wfs = new WaitForSeconds(0.1f);

    [ShowInInspector]
    List<Side> guardDirection = new List<Side>();

    public int layer { get; set; }
    public int imagetype;
    public int shapeType;

    [SerializeField]
    private Transform blockImageRotateTrans;
    [SerializeField]
    private GameObject bodyRoot;
    [SerializeField]
    private GameObject[] effectGos;//effect object array

    [SerializeField]
    private float offsetAngle = 90f;

    private MySpriteRendererMaskInterAction bodyMask;
    /// <summary>
    /// Remembers each effect object's active state while the body is copied for a slot move, so
    /// EndSlotMovingFinish can restore it.
    /// </summary>
    Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
    GameObject dummy;
    
    [SerializeField]
    GameObject movingSlotLockMark;

    private bool isMovingSlotLock;

    [SerializeField]
    private Sprite icon;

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
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        base.Initialize();
    }

    public override void OnKill()
    {
        if(dummy)
        {
            Destroy(dummy.gameObject);
        }
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        base.OnKill();
    }

    void OnPlayingModeChanged(PlayingMode m)
    {

    }

    /// <summary>
    /// Returns true at most once per matchDate value: the first call stores it, and later calls
    /// with the same value return false.
    /// </summary>
    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
            return false;

        matchData = SessionInfo.current.rule.matchDate;
        return true;

    }

    /// <summary>
    /// Turns a plain chip destroyed by matching in a straight neighbour slot into a hit on this
    /// slot. Bombs, stones, non-chips and other reasons are ignored, as is everything while a hit
    /// is pending or the block is destroying.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
            return;
        if (destroying)
            return;
        if (layer <= 0)
            return;

        if (content.context == null || content.context.reason != HitReason.Matching)
        {
            return;
        }

        if (!(content is IChip))
        {
            return;
        }

        if (content is StoneChip || content is IBomb)
            return;

        if (!content.slot.nearStraightSlot.ContainsValue(slot)) { return; }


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

       
        // Snapshot of the layer before the hit; IChangeLayer subtracts hitCount from this value.
        tLife = layer;
        
        if (context.reason == HitReason.Matching || context.reason == HitReason.TotalBomb || context.reason == HitReason.Booster)
        {
            isHitted = true;
            destroyStartSlot = context.myStartSlot;

            // Each slot in the hitting group that is this slot or one of its straight neighbours
            // removes one layer. Example: a match of three with two slots beside the block gives
            // hitCount 2, so a 3-layer block drops to 1.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));

            return base.Hit(context, false);
        }

        if (context.reason == HitReason.BombExplosion)
        {
            // Blasts with no direction always land; directional ones land only along the guarded
            // axis, so a vertical block takes up and down blasts. Either way exactly one layer is
            // removed.
            if(context.explosionDirection == Side.Unknown || (context.explosionDirection!=Side.Unknown && guardDirection.Contains(context.explosionDirection))) 
            {
                isHitted = true;
                destroyStartSlot = null;
                hitCount = 1;//just default 1;

                return base.Hit(context, false);
            }
        }
       
        
        // Any other reason, or a blast from an unguarded side, leaves the block untouched.
        return 0;
    }

    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
            return;
        // Negative values are ignored. IChangeLayer works out the new layer itself from tLife and
        // hitCount.
        StartCoroutine(IChangeLayer(layer));
    }

    IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        // Effects fly only when the hit recorded a start slot. Explosions set it to null and go
        // straight to the subtraction.
        if (destroyStartSlot && tHit>0)
        {
            for (int i = 0; i < tHit; i++)
            {
                var effect = Content.Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                // Each effect counts itself on arrival, and the loop below waits frame by frame
                // until all tHit have arrived before the layer drops.
                effect.onReach += () => reachCount++;
                yield return wfs;
            }

            while (tHit != reachCount)
                yield return null;
        }

        layer = tLife - hitCount;
        // Clamped at zero: tLife 2 with hitCount 3 gives 0, which destroys the block.
        layer = Mathf.Max(0, layer);

        isHitted = false;
        hitCount = 0;
        destroyStartSlot = null;

        if (layer > 0)
        {
            sound.Play("Hit");

            // Sprite tables are indexed by image type, then shape, then layer-1, so layer 1 uses
            // the first sprite.
            blockImage.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.lDirectionalBlock[imagetype]
                .shapeImageInfo[shapeType].layerSprite[layer-1];
        }
        else
        {
            MyDestroy();
        }
    }

    /// <summary>
    /// Counts one daily quest point, then waits for IChangeLayer; the outcome still comes from
    /// tLife minus hitCount.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyNearReactionBlock, 1);
        yield return StartCoroutine(IChangeLayer(0));
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
    }

    public override void Serialize(XElement xContent)
    {
        
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        
    }

    /// <summary>
    /// GetLayerCount reports this value, while setup clamps layer against the sprite list.
    /// </summary>
    public int MaxLayer = 4;
    public int destroyReward { get { return 3; } }

    public int destroyLayerReward { get
        {
            return 1;
        } }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        // Layer is kept between 1 and the number of layer sprites, and imagetype and shapeType are
        // capped at the last table index.
        layer = Mathf.Max(1, layer);

        imagetype = info[ImagetypeKey].Int;
        imagetype = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.lDirectionalBlock.Count - 1, imagetype);

        shapeType = info[ShapeType].Int;
        shapeType = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.lDirectionalBlock[imagetype].shapeImageInfo.Count - 1,shapeType);

        layer = Mathf.Min(MonoBehaviourAssistant<MyGameAssistant>.main.lDirectionalBlock[imagetype].
            shapeImageInfo[shapeType].layerSprite.Count, layer);

        bool _isHorizental = info[IsHorizentalKey].Bool;

        blockImage.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.lDirectionalBlock[imagetype].
            shapeImageInfo[shapeType].layerSprite[layer-1];

        OnSetup(slot, ItemColor.Unknown);

        // Horizontal blocks rotate the image 90 degrees and guard left and right; otherwise they
        // guard up and down.
        if (_isHorizental)
        {
            blockImageRotateTrans.rotation = Quaternion.Euler(Vector3.forward * 90);
            guardDirection.Add(Side.right);
            guardDirection.Add(Side.left);
        }
        else
        {
            guardDirection.Add(Side.up);
            guardDirection.Add(Side.down);
        }
        // Lock flag read from level data; the mark object only displays it.
        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if(movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
        
    }

    public void OnSetup(Slot slot, ItemColor c)
    {

    }


    public Dictionary<Side, Slot> GetProtectedSlot()
    {
        // Straight neighbours on the guarded sides, keyed by side.
        return slot.nearStraightSlot.Where(x => guardDirection.Contains(x.Key)).ToDictionary();
    }

    public void EndSlotMovingFinish()
    {
        // Counterpart of EndSlotMovingStart: it destroys the copy, restores each effect's saved
        // active state and turns masking off, so it expects dummy to have been created first.
        Destroy(dummy.gameObject);

        foreach (var vKBPair in effectState)
        {
            vKBPair.Key.SetActive(vKBPair.Value);
        }
        effectState.Clear();

        if(bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    /// <summary>
    /// Before a slot move this enables mask interaction, saves and hides the effects, replaces any
    /// old copy, and returns a fresh copy of bodyRoot for the caller to move.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if(bodyMask)
        {
            bodyMask.SetMaskInteraction(true);
        }
        effectState.Clear();
        if (effectGos!=null)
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

        if(dummy)
            return dummy.transform;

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
