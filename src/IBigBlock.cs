/*
 * Base for blocks that cover several slots. BigSetup runs the normal setup on the given slot, then
 * lets BigObjectHelper fill slots, with Shape supplying the layout.
 */
using System.Collections.Generic;
using System.Linq;
using Solsalor.GameCore;
using UnityEngine;

public abstract class IBigBlock : IBlock, IBigObject {
    public enum FlipMode {
        None, Reverse, Random
    }

    public static readonly string FlipModePara = "FMode_{0}";
    /// <summary>
    /// Holds the modes in the same order as the enum.
    /// </summary>
    public static readonly FlipMode[] FMode = new FlipMode[] { FlipMode.None, FlipMode.Reverse, FlipMode.Random };

    
    public Color editorColor = Color.white;

    public List<Slot> slots = new List<Slot>();

    public Color GetEditorColor() => editorColor;

    public List<Slot> GetSlots() => slots;

    public void BigSetup(Slot slot) {
        Setup(slot);
        // Cleared first so that slots from an earlier setup are dropped.
        slots.Clear();
        BigObjectHelper.Setup(slot, slots, this);
    }

    public virtual IEnumerator<int2> Shape() => BigObjectHelper.DefaultShape();
    
    /// <summary>
    /// True when every covered slot is matchable, and also when the list is empty.
    /// </summary>
    public bool CheckAllMatchableSlots()
        => !slots.Any(x => !x.IsMatchable);
}
