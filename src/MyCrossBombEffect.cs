using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// One line of a cross explosion: from the cell at position + offset it runs in the direction to
/// the edge of the board, hitting each slot it passes, with the line effect flying along it.
/// </summary>
public class MyCrossBombEffect
{
    public float stepDelay = 0.03f;

    public IEnumerator Destroy(int2 position, LineExplosionEffect effect, Side direction, int2 offset, Action onDone)
    {
        int2 start = position + offset;
        int2 step = direction.ToInt2();
        int size = 0;
        foreach (int2 p in Slot.all.Keys)
            size = Mathf.Max(size, Mathf.Max(Mathf.Abs(p.x - start.x), Mathf.Abs(p.y - start.y)));

        List<Slot> line = new List<Slot>();
        for (int i = 0; i <= size; i++)
        {
            Slot slot;
            if (Slot.allActive.TryGetValue(start + step * i, out slot) && slot)
                line.Add(slot);
        }

        FieldAssistant field = FieldAssistant.main;
        if (effect && field)
        {
            LineExplosionEffect e = effect.Emit();
            e.transform.position = field.GetPosition(start);
            e.SetSides(direction, field.GetPosition(start + step * size));
            e.Play();
        }

        HitContext context = new HitContext(line, HitReason.BombExplosion, null, direction);
        foreach (Slot slot in line)
        {
            if (slot) slot.HitAndScore(context);
            if (stepDelay > 0f) yield return new WaitForSeconds(stepDelay);
        }
        if (onDone != null) onDone();
    }
}
