/*
 * Slot modifier covering several slots, set up like IBigBlock except that its slot list is private
 * and is not cleared before BigObjectHelper fills it.
 */
using System.Collections.Generic;
using Solsalor.GameCore;
using UnityEngine;

public abstract class IBigModifier : ISlotModifier, IBigObject {
    public Color editorColor = Color.white;

    private List<Slot> slots = new List<Slot>();

    public Color GetEditorColor() => editorColor;

    public List<Slot> GetSlots() => slots;

    public void BigSetup(Slot slot) {
        Setup(slot);
        BigObjectHelper.Setup(slot, slots, this);
    }

    public virtual IEnumerator<int2> Shape() => BigObjectHelper.DefaultShape();
}
