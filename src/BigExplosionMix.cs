/*
 * Destroys a diamond of slots around the point where two chips were combined. Prepare records the
 * second chip's slot position, the sum of both chips' destroy rewards and the first chip's color.
 * Destroying triggers an explosion, then hits every active slot inside the diamond through one
 * shared hit context and puts a small particle burst on each. After a 0.1 second pause it shows
 * the stored score at the mix position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;
using static Yurowm.GameCore.int2;
using UnityEngine;
using Ext = Yurowm.GameCore.Utils;


public class BigExplosionMix : IChipMix {
    [ContentSelector]
    public ParticleEffect smallExplosionEffect;
    int2 position;
    ItemColor color = ItemColor.Unknown;
    int score = 0;

    /// <summary>
    /// These are the 25 offsets whose |x| + |y| is at most 3, centered on (0,0). For example, from
    /// position (4,4) the first entry targets (4,7).
    /// </summary>
    public static int2[] targetPos = new int2[]{
        new int2(0, 3),
        new int2(-1, 2), new int2(0, 2), new int2(1, 2),
        new int2(-2, 1), new int2(-1, 1), new int2(0, 1), new int2(1, 1), new int2(2, 1),
        new int2(-3, 0), new int2(-2, 0), new int2(-1, 0), new int2(0, 0), new int2(1, 0), new int2(2, 0), new int2(3, 0), 
        new int2(-2, -1), new int2(-1, -1), new int2(0, -1), new int2(1, -1), new int2(2, -1),
        new int2(-1, -2), new int2(0, -2), new int2(1, -2),
        new int2(0, -3)
    };

    public override void Prepare(IChip firstChip, IChip secondChip) {
        position = secondChip.slot.position;
        score += firstChip.destroyable.destroyReward;
        score += secondChip.destroyable.destroyReward;
        
        if (firstChip.colored != null) 
            color = firstChip.colored.color;
    }

    public override IEnumerator Destroying() {
        IChip.Explode(transform.position, 8, 60);

        var targetSlots = new List<Slot>();

        foreach (int2 pos in targetPos) {
            int2 slotPos = position + pos;
            // Offsets that land outside the active slots are skipped, so the blast is clipped at
            // the edges of the field.
            if (Slot.allActive.ContainsKey(slotPos)) {
                Slot slot = Slot.allActive[slotPos];
                // The check against targetSlots keeps any slot from being hit twice.
                if (slot != null && !targetSlots.Contains(slot))
                    targetSlots.Add(slot);
            }
        }

        var hitCtx = new HitContext(targetSlots, HitReason.BombExplosion, null, Side.Unknown);

        for(int i = 0; i < targetSlots.Count; i++)
        {
         targetSlots[i].HitAndScore(hitCtx);
         
         ParticleEffect ef = smallExplosionEffect.Emit<ParticleEffect> ();
         ef.transform.SetParent(FieldAssistant.main.sceneFolder);
         ef.transform.position = targetSlots[i].transform.position;
         ef.Play ();
           
        }

        yield return new WaitForSeconds(0.1f);

        ScoreEffect.ShowScore(Slot.allActive[position].transform.position, score, color);
    }

     
}
