/*
 * Describes one hit: the slots it covers, its reason, the side an explosion came from and its
 * color. Each constructor that takes slots fills these fields and only then passes itself to
 * Project.onHitSolution, so handlers see complete data. The reason-only constructor does not raise
 * that event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solsalor.GameCore;

public class HitContext {
    internal Slot[] group;
    internal HitReason reason;
    internal Side explosionDirection = Side.None;
    internal Slot myStartSlot;
    public ItemColor color = ItemColor.Uncolored;
    
    public HitContext(HitReason reason = HitReason.Unknown, Side explosionDirection = Side.None) {
        this.reason = reason;
        this.explosionDirection = explosionDirection;
    }
    
    public HitContext(Slot[] group, HitReason reason = HitReason.Unknown
        , Side explosionDirection = Side.None):this(reason, Side.None) {
        this.group = group;
        this.explosionDirection = explosionDirection;

        Project.onHitSolution.Invoke(this);
    }

    public HitContext(IEnumerable<Slot> group, HitReason reason = HitReason.Unknown, Slot myStartSlot = null
        , Side explosionDirection = Side.None):this(reason, Side.None) {
        this.myStartSlot = myStartSlot;
        // Without a start slot the color stays Uncolored.
        if (myStartSlot)
            color = myStartSlot.color;
        // The sequence is enumerated once and kept as an array.
        this.group = group.ToArray();
        this.explosionDirection = explosionDirection;

        Project.onHitSolution.Invoke(this);
    }

    public HitContext(Slot slot, HitReason reason = HitReason.Unknown, Slot myStartSlot = null
        , Side explosionDirection = Side.None):this(reason, Side.None) {
        this.myStartSlot = myStartSlot;
        if (myStartSlot)
            color = myStartSlot.color;
        group = new Slot[] { slot };
        this.explosionDirection = explosionDirection;

        Project.onHitSolution.Invoke(this);
    }

}
