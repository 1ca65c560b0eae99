/*
 * Implements a rainbow bomb block that holds one coloured piece for each of several chip colours
 * and loses a piece when a chip of a matching colour is destroyed by a match next to it. Setup
 * picks the colours, keeps the matching RainbowItem objects and arranges them and the background
 * slots in a ring. Each accepted hit flies an axe effect from the match to the bomb and then
 * removes that colour's piece. Losing the last piece starts the explosion, which sends strike
 * effects to every other slot whose content can be hit and advances the rule's matchDate.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;
using static DailyQuestManager;

public class MyRainbowBomb : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem,
    ILayeredEditorExclusive, IMyGetIcon, IMyBoosterException
{
    /// <summary>
    /// Animator whose Hit and Destroy states are set here; the explosion waits for its destroy
    /// animation to finish.
    /// </summary>
    [SerializeField]
    private MyBlockRandomAni mbdAni;
    /// <summary>
    /// Set when a match hit is accepted and cleared only when the playing mode changes to Gravity,
    /// so until then Hit and OnContentDestroyed ignore further matches.
    /// </summary>
    private bool isHitted;
    /// <summary>
    /// Start slot of the match that caused the current hit; the axe effect flies from it, and
    /// IChangeLayer clears it once the axe arrives.
    /// </summary>
    private Slot destroyStartSlot;
    [ContentSelector]
    public MyAxeEffect axeEffect;
    private bool isExplosion;

    [ContentSelector]
    public RocketEffect startBombEffect;
    [ContentSelector]
    public StrikeEffect spreadBombEffect;
    /// <summary>
    /// Key used for the layer count in XML serialization and in the SlotContent read during setup.
    /// </summary>
    public static readonly string LayerKey = "layer";

    /// <summary>
    /// During setup, each parameter whose name contains this prefix is read as one colour entry, in
    /// parameter order.
    /// </summary>
    public static readonly string ColorKeyPrefix = "color_";
    public static readonly string ColorKeyIndex = "{0}";
    public static readonly string ColorKeyFormat = ColorKeyPrefix + ColorKeyIndex;

    public int layer { get; set; }

    public RainbowItem[] rItem;

    [SerializeField] private List<Transform> lslotBG;
    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;

    private MySpriteRendererMaskInterAction bodyMask;

    private GameObject dummy;
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;
    [SerializeField] private Sprite icon;

    public int destroyReward => 8;
    public int destroyLayerReward => 1;

    /// <summary>
    /// The rule's matchDate at the last accepted hit; -1 means no hit has been accepted yet.
    /// </summary>
    int matchData = -1;
    /// <summary>
    /// Colour of the chip that caused the current hit; Hit checks it, and RemoveRainbowItem uses it
    /// to choose which piece to remove.
    /// </summary>
    ItemColor targetColor = ItemColor.Uncolored;
    public int GetLayerCount() => 6;

    /// <summary>
    /// The result includes the bomb's own slot, which IMyExplosion removes before striking.
    /// </summary>
    public virtual List<Slot> GetTargets()
    {
        return Slot.allActive.Values
            .Where(x => x.isTotalActiveSlot && x.Content().Any(y => y.IsTotalHitable()))
            .ToList();
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    /// <summary>
    /// Pieces that remain, keyed by RainbowItem.color. A removed colour leaves the dictionary, so
    /// it can no longer trigger a hit.
    /// </summary>
    Dictionary<ItemColor, RainbowItem> dRainbowItem = new Dictionary<ItemColor, RainbowItem>();

    /// <summary>
    /// Lower bound for the number of background slots and for the number of divisions in the ring.
    /// </summary>
    [SerializeField] int minSlotCount = 3;

    /// <summary>
    /// The listeners added here are removed in OnKill; without that, a killed bomb would keep
    /// reacting to destroyed content.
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
        base.OnKill();
    }

    /// <summary>
    /// Switching to Gravity mode re-arms the bomb: matchData, isHitted and targetColor go back to
    /// their starting values, so the next match can hit again.
    /// </summary>
    void OnPlayingModeChanged(PlayingMode m)
    {
        if (m != PlayingMode.Gravity)
        {
            return;
        }

        matchData = -1;
        isHitted = false;
        targetColor = ItemColor.Uncolored;
    }

    /// <summary>
    /// Allows one hit for each matchDate. Example: with matchDate 5, the first call stores 5 and
    /// returns true, and later calls return false until matchDate becomes 6.
    /// </summary>
    bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            return false;
        }

        matchData = SessionInfo.current.rule.matchDate;
        return true;
    }

    /// <summary>
    /// Turns a nearby match into a hit on this bomb. Only a matching-reason, coloured, non-stone,
    /// non-bomb chip that is straight-adjacent to this slot counts.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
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

        // The destroyed chip's straight neighbours must include this bomb's slot.
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        if (!(content is IColored))
        {
            return;
        }

        ItemColor c = (content as IColored).color;

        // Only a colour that still has a piece on the bomb can cause a hit.
        if (!dRainbowItem.ContainsKey(c))
        {
            return;
        }

        // CanHit runs last, so a rejected chip does not use up the hit for this matchDate.
        if (!CanHit())
        {
            return;
        }

        // Must be set before HitAndScore, because Hit accepts a match only when targetColor is
        // still a key in dRainbowItem.
        targetColor = c;
        slot.HitAndScore(content.context);
    }

    /// <summary>
    /// Accepts only matching hits caused by OnContentDestroyed (through targetColor) and returns 0
    /// otherwise. Bombs and other non-matching reasons never damage it.
    /// </summary>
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

        if (context.reason == HitReason.Matching && dRainbowItem.ContainsKey(targetColor))
        {
            isHitted = true;
            // Remembers where the match started so the axe effect can fly from there.
            destroyStartSlot = context.myStartSlot;
            return base.Hit(context);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The new count sets layer. At zero the bomb is destroyed, and the final piece is removed
    /// inside Destroying; above zero, IChangeLayer removes one piece.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }

        this.layer = layer;
        // The last piece is removed by Destroying.
        if (layer == 0)
        {
            MyDestroy();
            return;
        }

        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// Plays the hit for one piece: if there is a start slot, it waits for the axe effect to reach
    /// the bomb, then removes the piece of targetColor.
    /// </summary>
    IEnumerator IChangeLayer(int layer)
    {
        if (destroyStartSlot)
        {
            // Registering in gravityLockers while the axe is in flight holds gravity until the
            // effect arrives; the lock is released afterwards.
            ISlotContent.gravityLockers.Add(this);
            MyAxeEffect axe = Content.Emit(axeEffect);
            axe.SetChipColor(destroyStartSlot.color);
            axe.transform.position = destroyStartSlot.transform.position;
            axe.SetTarget(slot.transform);
            axe.Play();
            bool isWait = true;
            // The loop below waits for this callback, so the coroutine pauses until the axe
            // reaches the bomb.
            axe.onReach += () => { isWait = false; };
            while (isWait)
            {
                yield return null;
            }

            destroyStartSlot = null;
            ISlotContent.gravityLockers.Remove(this);
        }

        // The hit sound and animation play only for non-final pieces; the final piece uses the
        // destroy sound in IMyExplosion.
        if (layer > 0)
        {
            sound.Play("Hit");
            mbdAni.SetState(MyRandomAniBase.StateType.Hit);
        }

        RemoveRainbowItem();
    }

    /// <summary>
    /// The order matters: first the last piece is removed through IChangeLayer(0), then the
    /// explosion runs. Destroying finishes only after both coroutines finish.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(QuestTarget.MyRainbowBomb, 1);

        yield return StartCoroutine(IChangeLayer(0));
        yield return StartCoroutine(IMyExplosion());
        while (isExplosion)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Waits for the destroy animation, then launches a firework to a point above the camera. When
    /// it arrives, a strike flies from there to every target slot and calls HitAndScoreBooster on
    /// arrival.
    /// </summary>
    IEnumerator IMyExplosion()
    {
        sound.Play("Destroying");
        mbdAni.SetState(MyRandomAniBase.StateType.Destroy);
        yield return StartCoroutine(mbdAni.ICheckDestroyAniFinish());

        List<Slot> targets = GetTargets();

        targets.Remove(slot);

        HitContext context = new HitContext(targets, HitReason.BombExplosion);
        bool exploded = false;

        RocketEffect firework = Content.Emit(startBombEffect);
        Vector3 targetPos = GameCamera.mTrans.position;

        // The offset is random. For example, (0.5, 4) puts the burst point half a unit right of
        // and four units above the camera position.
        targetPos += new Vector3(Random.Range(-1f, 1f), Random.Range(3f, 5f), 0);
        targetPos = Utils.Scale(targetPos, 1, 1, 0);
        firework.transform.position = mbdAni.transform.position;
        firework.SetTarget(targetPos);
        firework.onReach += () => { exploded = true; };
        firework.Play();
        while (!exploded)
        {
            yield return null;
        }

        foreach (Slot t in targets)
        {
            StrikeEffect strike = Content.Emit(spreadBombEffect);
            strike.transform.position = firework.transform.position;
            strike.SetTarget(t.transform);
            strike.Play();
            // Each strike hits its own slot when it arrives, so targets are struck one by one as
            // their effects land, not all at once.
            strike.onReach += t.HitAndScoreBooster;
        }
        // Advancing matchDate makes later CanHit calls, including this bomb's own, treat the next
        // match as new.
        SessionInfo.current.rule.matchDate++;
    }

    /// <summary>
    /// Spawns the piece's destroy effect from the pool at the piece's position, then removes the
    /// entry and destroys its object. It does nothing if targetColor has no piece, for example
    /// Uncolored.
    /// </summary>
    void RemoveRainbowItem()
    {
        if (!dRainbowItem.ContainsKey(targetColor))
        {
            return;
        }

        RainbowItem ri = dRainbowItem[targetColor];
        MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, ri.destroyEffectKey).position = ri.itemRoot.transform.position;
        dRainbowItem.Remove(targetColor);
        Destroy(ri.itemRoot);
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Destroying";
    }

    public override void Serialize(System.Xml.Linq.XElement xContent)
    {
        xContent.Add(new System.Xml.Linq.XAttribute(LayerKey, layer));
    }

    /// <summary>
    /// int.Parse throws if the stored layer attribute is not an integer.
    /// </summary>
    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {
        slotContent[LayerKey].Int = int.Parse(xContent.Attribute(LayerKey).Value);
    }

    #region INeedToBeSetup
    /// <summary>
    /// Builds the bomb from level data. The colour list decides the final layer count, the kept
    /// pieces and the layout of the ring.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        // Clamped to the range 1..colorCount. Example: with colorCount 5, a stored 7 becomes 5 and
        // a stored 0 becomes 1.
        layer = info[LayerKey].Int;
        layer = Mathf.Max(1, layer);
        layer = Mathf.Min(layer, SessionInfo.current.design.colorCount);

        Dictionary<ItemColor, ItemColor> mColors = SessionInfo.current.colorMask;

        List<ItemColor> iColorKey = info.parameters.Where(x => x.name.Contains(ColorKeyPrefix)).Select(p => p.ItemColor).ToList();

        // Keeps entries 0..layer-1, which is layer colours at most; the Distinct and mask filters
        // below can reduce this further.
        for (int i = iColorKey.Count - 1; i >= 0; i--)
        {
            if (i >= layer)
            {
                iColorKey.RemoveAt(i);
            }
        }

        // Each Unknown entry is replaced by a random colorMask key that is not already in the
        // list.
        for (int i = 0; i < iColorKey.Count; i++)
        {
            if (iColorKey[i] == ItemColor.Unknown)
            {
                iColorKey[i] = mColors.Keys.Except(iColorKey).GetRandom();
            }
        }

        // Duplicates and colours missing from colorMask are dropped, and layer becomes the number
        // that remain, which can be lower than the clamped value.
        iColorKey = iColorKey.Distinct().ToList();
        iColorKey.RemoveAll(x => !mColors.Keys.Contains(x));

        layer = iColorKey.Count;

        // Keys are turned into their colorMask values; pieces are matched by those values, and
        // dRainbowItem is keyed by them.
        List<ItemColor> lColorValue = mColors.Where(x => iColorKey.Contains(x.Key)).Select(y => y.Value).ToList();
        dRainbowItem = rItem.Where(x => lColorValue.Contains(x.color)).ToDictionary(p => p.color);

        dRainbowItem.ForEach(x =>
        {
            x.Value.sSColor.SetColor(x.Value.color, false);
        });

        // Destroys the objects of the pieces that were not chosen.
        for (int i = 0; i < rItem.Length; i++)
        {
            if (!dRainbowItem.ContainsKey(rItem[i].color))
            {
                Destroy(rItem[i].itemRoot);
            }
        }

        // At least minSlotCount positions are used. Example: 2 colours with minSlotCount 3 give
        // count 3, and one extra background slot is removed when lslotBG holds 4; if
        // needClearCount is negative, nothing is removed.
        int count = Mathf.Max(minSlotCount, dRainbowItem.Count);
        int needClearCount = lslotBG.Count - count;

        for (int i = 0; i < needClearCount; i++)
        {
            Destroy(lslotBG[lslotBG.Count - 1].gameObject);
            lslotBG.RemoveAt(lslotBG.Count - 1);
            lslotBG.TrimExcess();
        }

        // With count 7 the step is 51.43 degrees.
        float rotateStep = 360f / count;
        int index = 0;
        // Pieces are spaced rotateStep apart in dictionary order. With count 3, two pieces sit at
        // 0 and 120 degrees.
        foreach (KeyValuePair<ItemColor, RainbowItem> kv in dRainbowItem)
        {
            Quaternion q = Quaternion.Euler(0, 0, rotateStep * index);
            kv.Value.itemRoot.transform.rotation = q;
            index++;
        }

        index = 0;
        // Background slots use the same spacing, so a position without a piece shows an empty
        // slot.
        for (int i = 0; i < lslotBG.Count; i++)
        {
            Quaternion q = Quaternion.Euler(0, 0, rotateStep * index);
            lslotBG[index].rotation = q;
            index++;
        }

        // Read from the content info; IsMovingSlotLockItem reports it and the lock mark shows it.
        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }
    public void OnSetup(Slot slot, ItemColor c) { }
    #endregion

    #region BaseContent
    /// <summary>
    /// Ends the moving-slot display started by EndSlotMovingStart: it destroys the copy, restores
    /// each effect's saved active state and turns off mask interaction.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (var x in effectState)
        {
            x.Key.SetActive(x.Value);
        }
        effectState.Clear();

        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    readonly Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    /// <summary>
    /// Turns on mask interaction, saves and hides each effect object, and returns a fresh copy of
    /// bodyRoot to be moved in the bomb's place. EndSlotMovingFinish undoes this.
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

        if (dummy)
        {
            return dummy.transform;
        }

        return null;
    }

    public void BeforeMoving() { }

    public void AfterMoving() { }

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
    #endregion
}

/// <summary>
/// One coloured piece: its colour, the object shown and destroyed, the sprite tinted at setup, and
/// the pooled effect spawned when it is removed.
/// </summary>
[System.Serializable]
public class RainbowItem
{
    public ItemColor color;
    public GameObject itemRoot;
    public SetSpriteColor sSColor;
    public GameObject destroyEffectKey;
}
