/*
 * Maps a multi-slot object's shape onto actual slots, where the shape is a sequence of offsets
 * from an anchor slot. Setup attaches the object to each slot it covers. CheckDestiney tests
 * whether every offset from a target anchor holds a SimpleChip. GetDestinyShapSlots only resolves
 * which slots are covered.
 */
using System;
using System.Collections.Generic;
using Yurowm.GameCore;

public static class BigObjectHelper {
    /// <summary>
    /// Content that is not an IBigObject is ignored. Setup throws if an offset has no slot or if
    /// the shape never yields (0,0). Slots already in the list are not attached again.
    /// </summary>
    public static void Setup(Slot slot, List<Slot> slots, ISlotContent obj) {
        if (obj is IBigObject) {
            bool hasZero = false;
            var shape = (obj as IBigObject).Shape();
            while (shape.MoveNext()) {
                if (shape.Current == int2.zero)
                    hasZero = true;

                Slot relatedSlot = Slot.all.Get(shape.Current + slot.position);
                if (!relatedSlot)
                    throw new NullReferenceException("The big object is located in the place without slot");
                if (!slots.Contains(relatedSlot)) {
                    relatedSlot.AttachContent(obj);
                    slots.Add(relatedSlot);
                }
            }
            if (!hasZero)
                throw new Exception("The shape is not centered. It must contain a zero coordinate");
        }
    }

    /// <summary>
    /// A 2x2 block made of the anchor plus one step along +x, one along +y, and one along both.
    /// </summary>
    public static IEnumerator<int2> DefaultShape() {
        yield return new int2(0, 0);
        yield return new int2(1, 0);
        yield return new int2(0, 1);
        yield return new int2(1, 1);
    }

    /// <summary>
    /// Stops at the first offset that has no slot or holds content other than a SimpleChip, and
    /// returns false. In that case resultSlots holds only the slots checked before the failure. An
    /// empty shape returns true with an empty list.
    /// </summary>
    public static bool CheckDestiney(Slot destiney, List<Slot> resultSlots, IBigObject obj) {
        bool result = true;
        var shape = obj.Shape();
        resultSlots.Clear();
        while (shape.MoveNext()) {
            Slot relatedSlot = Slot.all.Get(shape.Current + destiney.position);
            if (!relatedSlot) {
                result = false;
                break;
            }
            if (!(relatedSlot.GetCurrentContent() is SimpleChip)) {
                result = false;
                break;
            }
            if (!resultSlots.Contains(relatedSlot))
                resultSlots.Add(relatedSlot);
        }
        return result;
    }

    /// <summary>
    /// Returns null if any offset has no slot, and an empty list for content that is not an
    /// IBigObject.
    /// </summary>
    public static List<Slot> GetDestinyShapSlots(Slot destiney, ISlotContent obj) {
        List<Slot> result = new List<Slot>();
        if (obj is IBigObject) {
            var shape = (obj as IBigObject).Shape();
            while (shape.MoveNext()) {
                Slot relatedSlot = Slot.all.Get(shape.Current + destiney.position);
                if (!relatedSlot)
                    return null;
                if (!result.Contains(relatedSlot))
                    result.Add(relatedSlot);
            }
        }
        return result;
    }
}
