using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Paint bucket of one colour standing in a slot. A match in a straight neighbour triggers it, and
/// MyColorChangeBucketReaction then has it repaint chips of the board to its colour.
/// </summary>
public class MyColorChangeBucket : IBlock, INeedToBeSetup, IMyBlockColored
{
    /// <summary>
    /// Buckets triggered by the matches of this pass; the reaction clears it once they are done.
    /// </summary>
    public static List<MyColorChangeBucket> listTriggerdBucket = new List<MyColorChangeBucket>();

    /// <summary>
    /// How many chips one trigger repaints.
    /// </summary>
    public int changeCount = 5;

    [SerializeField] private SetSpriteColor bodyColor;

    private WaitForSeconds wfs = new WaitForSeconds(0.05f);

    public ItemColor color { get; set; }

    public override bool CanItContainChip()
    {
        return false;
    }

    public override void Initialize()
    {
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        base.Initialize();
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        listTriggerdBucket.Remove(this);
        base.OnKill();
    }

    /// <summary>
    /// A chip matched in one of the four straight neighbours triggers the bucket, once a pass.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if (content.context == null || content.context.reason != HitReason.Matching || !(content is IChip))
            return;

        if (content.slot.nearStraightSlot.ContainsValue(slot) && !listTriggerdBucket.Contains(this))
            listTriggerdBucket.Add(this);
    }

    /// <summary>
    /// Repaints up to changeCount chips of other colours, picked from the reaction's slots; a slot
    /// taken by one bucket is left to no other. onDone is called when the last chip is painted.
    /// </summary>
    public void ChangeColor(Action onDone)
    {
        StartCoroutine(IChangeColor(onDone));
    }

    private IEnumerator IChangeColor(Action onDone)
    {
        List<Slot> targets = MyColorChangeBucketReaction.alSlot
            .Where(x => x.color.IsPhysicalColor() && x.color != color).PickRandom(changeCount).ToList();
        MyColorChangeBucketReaction.alSlot.RemoveAll(x => targets.Contains(x));

        sound.Play("Pour");

        foreach (Slot target in targets)
        {
            target.Repaint(color);
            yield return wfs;
        }

        onDone();
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Pour";
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        OnSetup(slot, SessionInfo.current.MaskColor(info["color"].ItemColor));
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
        color = c;
        bodyColor.SetColor(color, true);
    }
}
