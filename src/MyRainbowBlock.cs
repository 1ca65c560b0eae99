/*
 * Implements a board block that carries one colored item per layer and loses an item each time it
 * is hit, so its layer always equals the number of items left. OnSetupByContentInfo picks the item
 * colors from the level data and the session's color mask, keeps only the matching RainbowItem
 * objects and destroys the rest. A matched chip destroyed beside the block sets targetColor, when
 * its color is still present, and hits the slot. Hit then marks the block busy, choosing a random
 * remaining color for any other kind of hit. IChangeLayer flies an axe for matching hits, removes
 * the target item and destroys the block when none remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

//아이온 블럭
public class MyRainbowBlock : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyExceptTotalExplosion, IMyMovingSlotItem, ILayeredEditorExclusive, IMyGetIcon, IMyBlockHitProcess
{
    [SerializeField]
    MyRandomAniBase mbdAni;

    /// <summary>
    /// True from an accepted Hit until a Gravity playing-mode change clears it.
    /// </summary>
    bool isHitted;
    /// <summary>
    /// Last matchDate accepted by CanHit; -1 lets the first check pass.
    /// </summary>
    private int matchData = -1;
    Slot destroyStartSlot;
    /// <summary>
    /// Color of the item to remove on the next layer change; Uncolored means none was chosen by a
    /// match.
    /// </summary>
    ItemColor targetColor = ItemColor.Uncolored;
    [ContentSelector]
    public MyAxeEffect axeEffect;
    [SerializeField]
    private GameObject destroyEffect;

    /// <summary>
    /// Parameters whose names contain ColorKeyPrefix supply the item colors in setup;
    /// ColorKeyFormat builds names such as "color_0".
    /// </summary>
    public static readonly string LayerKey = "layer";
    public static readonly string ColorKeyPrefix = "color_";
    public static readonly string ColorKeyIndex = "{0}";
    public static readonly string ColorKeyFormat = ColorKeyPrefix + ColorKeyIndex;

    [SerializeField] private MyGrid mGrid;

    public RainbowItem[] rItem;

    /// <summary>
    /// Remaining items keyed by their color, filled in OnSetupByContentInfo and shrunk by
    /// RemoveRainbowItem.
    /// </summary>
    Dictionary<ItemColor, RainbowItem> dRainbowItem = new Dictionary<ItemColor, RainbowItem>();

    public int layer { get; set; }

    public int destroyReward => 7;
    public int destroyLayerReward => 1;

    public int GetLayerCount() => 6;

    public override bool CanItContainChip() => false;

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

    /// <summary>
    /// Entering Gravity mode clears the busy flag, the last accepted matchDate and the chosen
    /// color, so the block can be hit again.
    /// </summary>
    private void OnPlayingModeChanged(PlayingMode m)
    {
        if(m != PlayingMode.Gravity)
        {
            return;
        }
        matchData = -1;
        isHitted = false;
        targetColor = ItemColor.Uncolored;
    }

    /// <summary>
    /// Accepts one color-targeted hit per matchDate value; a second call with the same value
    /// returns false.
    /// </summary>
    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            return false;
        }
        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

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
        if (content is StoneChip || content is IBomb)
        {
            return;
        }
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        // Only a colored chip whose color is still among the remaining items can target that item.
        if(!(content is IColored))
        {
            return;
        }
        ItemColor mColor = (content as IColored).color;
        if (!dRainbowItem.ContainsKey(mColor))
        {
            return;
        }
        if (!CanHit())
        {
            return;
        }
        // Stored for Hit, which keeps it on the matching path, and for RemoveRainbowItem.
        targetColor = mColor;
        
        slot.HitAndScore(content.context);
    }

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
        if (context == null)
        {
            return 0;
        }
        if (isHitted)
        {
            return 0;
        }

        // A matching hit with a color chosen by OnContentDestroyed removes that color's item and
        // flies an axe from the match's start slot.
        if(context.reason == HitReason.Matching && dRainbowItem.ContainsKey(targetColor))
        {
            isHitted = true;
            destroyStartSlot = context.myStartSlot;
            return base.Hit(context, false);
        }
        else
        {
            // Any other hit, including a matching hit with no chosen color, removes a random
            // remaining item with no axe; with no items left the hit returns 0.
            if (dRainbowItem.Count > 0)
            {
                isHitted = true;
                targetColor = dRainbowItem.Keys.GetRandom();
                destroyStartSlot = null;
                return base.Hit(context, false);
            }
        }

        return 0;
    }
    
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }

        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// Removes one item; for matching hits it first waits for the axe to reach the block.
    /// </summary>
    IEnumerator IChangeLayer(int _layer)
    {
        MyAxeEffect effect;
        if (destroyStartSlot)
        {
            // The block stays in ISlotContent.gravityLockers only while the axe is in flight.
            ISlotContent.gravityLockers.Add(this);
            effect = Emit(axeEffect);
            effect.SetChipColor(destroyStartSlot.color);
            effect.transform.position = destroyStartSlot.transform.position;
            effect.SetTarget(slot.transform);
            effect.Play();
            bool isWait = true;
            effect.onReach += () => isWait = false;
            while (isWait)
            {
                yield return null;
            }
            destroyStartSlot = null;
            ISlotContent.gravityLockers.Remove(this);
        }


        // This drops the layer by one, so the branch below sees the new count.
        RemoveRainbowItem();

        if (layer > 0)
        {
            sound.Play("Hit");
            mbdAni.SetState(MyRandomAniBase.StateType.Hit);
        }
        else
        {
            // With no items left the block is removed and its destroy animation started;
            // Destroying waits for that animation.
            MyDestroy();
            sound.Play("Destroying");
            mbdAni.SetState(MyRandomAniBase.StateType.Destroy);
            if (destroyEffect)
            {
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, destroyEffect).position = transform.position;
            }
        }
    }

    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyRainbowBlock, 1);
        // Each destroyed block adds one to its daily quest count, then waits until the destroy
        // animation reports it has finished.
        yield return StartCoroutine(mbdAni.ICheckDestroyAniFinish());
    }

    /// <summary>
    /// Spawns the item's own destroy effect at its position, drops it from the dictionary and
    /// destroys its object. Afterwards targetColor no longer keys the dictionary, so a later hit
    /// without a new target takes the random path.
    /// </summary>
    void RemoveRainbowItem()
    {
        if (!dRainbowItem.ContainsKey(targetColor))
        {
            return;
        }

        RainbowItem mItem = dRainbowItem[targetColor];
        MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, mItem.destroyEffectKey).position = mItem.itemRoot.transform.position;
        dRainbowItem.Remove(targetColor);
        Destroy(mItem.itemRoot);

        // Layer always equals the items left, e.g. three items hit once leave layer 2.
        layer = dRainbowItem.Count;
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Destroying";
    }

    /// <summary>
    /// Called by name through Invoke in setup, so renaming it breaks that call.
    /// </summary>
    void DelayInvoke()
    {
        mGrid.Reposition();
    }
    
    /// <summary>
    /// Clamps layer to the range from 1 to the session's color count and builds the item set from
    /// it.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info[LayerKey].Int;
        layer = Mathf.Max(1, layer);
        layer = Mathf.Min(layer, SessionInfo.current.design.colorCount);

        Dictionary<ItemColor, ItemColor> mColors = SessionInfo.current.colorMask;

        // Any parameter whose name contains "color_" contributes its color, in parameter order.
        List<ItemColor> iColorKey = info.parameters.Where(x => x.name.Contains(ColorKeyPrefix)).Select(p => p.ItemColor).ToList();

        // Keeps only the first layer colors, e.g. layer 2 with [Red, Unknown, Blue] leaves [Red,
        // Unknown].
        for (int i = iColorKey.Count - 1; i >= 0; i--)
        {
            if (i >= layer)
            {
                iColorKey.RemoveAt(i);
            }
        }

        for (int i = 0; i < iColorKey.Count; i++)
        {
            if (iColorKey[i] == ItemColor.Unknown)
            {
                // Unknown becomes a random mask color not already listed.
                iColorKey[i] = mColors.Keys.Except(iColorKey).GetRandom();
            }
        }

        // Duplicates and colors outside the mask are dropped, and layer follows the resulting
        // count.
        iColorKey = iColorKey.Distinct().ToList();
        iColorKey.RemoveAll(x => !mColors.Keys.Contains(x));
        layer = iColorKey.Count;

        // Colors are translated through the mask to their mapped values, and the dictionary is
        // keyed by those mapped colors.
        List<ItemColor> lColorValue = mColors.Where(x => iColorKey.Contains(x.Key)).Select(y => y.Value).ToList();

        // ToDictionary throws if two entries in rItem share a color.
        dRainbowItem = rItem.Where(x => lColorValue.Contains(x.color)).ToDictionary(p => p.color);
        dRainbowItem.ForEach(x =>
        {
            x.Value.sSColor.SetColor(x.Value.color, false);
        });

        // Items whose color is not used are destroyed, so only the chosen ones remain visible.
        for (int i = 0; i < rItem.Length; i++)
        {
            if (!dRainbowItem.ContainsKey(rItem[i].color))
            {
                Destroy(rItem[i].itemRoot);
            }
        }

        // Grid repositioning runs 0.01 seconds later, after the unused items are destroyed.
        Invoke("DelayInvoke", 0.01f);

        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    public override void Serialize(XElement xContent)
    {
        // Only the layer count is written; Deserialize likewise reads only the layer count.
        xContent.Add(new XAttribute(LayerKey, layer));
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent[LayerKey].Int = int.Parse(xContent.Attribute(LayerKey).Value);
    }

    #region [MovingSlot Interface]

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

    /// <summary>
    /// Must follow EndSlotMovingStart, since dummy is dereferenced here; restores each effect
    /// object's saved active state and turns the mask interaction off.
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
    /// Turns mask interaction on, records and hides each effect object, then replaces any old clone
    /// with a new copy of bodyRoot and returns its transform.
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
