/*
 * Fires line explosions from the mix point along each enabled direction, optionally adding
 * parallel lines beside each one. Prepare stores the second chip's slot position and the color of
 * the first chip whose color is physical. Destroying starts one MyCrossBombEffect coroutine per
 * line and counts them. It finishes only after every line has reported completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ext = Yurowm.GameCore.Utils;
using static Yurowm.GameCore.int2;
using Yurowm.GameCore;
using UnityEngine;

public class CrossExplosionMix : IChipMix {
    [Range(0, 2)]
    public int offset = 0;

    public bool top, topRight, right, bottomRight, bottom, bottomLeft, left, topLeft = false;

    [ContentSelector]
    public LineExplosionEffect lineEffect;

    int2 position;
    ItemColor color = ItemColor.Unknown;
 
    
    /// <summary>
    /// Yields the enabled directions in a fixed order, clockwise starting from top.
    /// </summary>
    public IEnumerator<Side> Sides() {
        if (top)          yield return Side.T;
        if (topRight)     yield return Side.TR;
        if (right)        yield return Side.R;
        if (bottomRight)  yield return Side.BR;
        if (bottom)       yield return Side.B;
        if (bottomLeft)   yield return Side.BL;
        if (left)         yield return Side.L;
        if (topLeft)      yield return Side.TL;
    }

    public override void Prepare(IChip firstChip, IChip secondChip) {
        position = secondChip.slot.position;
        
        if (firstChip.colored != null && firstChip.colored.color.IsPhysicalColor()) 
            color = firstChip.colored.color;
        else
        if (secondChip.colored != null && secondChip.colored.color.IsPhysicalColor()) 
            color = secondChip.colored.color;
    }

    public override IEnumerator Destroying() {
        MyCrossBombEffect mbEffect = new MyCrossBombEffect();
         
        WaitForSeconds wfs = new WaitForSeconds(0.05f);

        var sides = Ext.ToList<Side>(Sides);
        
        int tweenCount = 0;
        // With two enabled sides and offset 1, six lines start. Each side gets one line from the
        // mix point and two lines shifted by the side rotated by -2 and by +2.
        for (int x = 0; x < sides.Count; x++) {
            // The counter goes up before each coroutine starts and comes down through its
            // callback. The wait at the end therefore ends only when all lines are done.
            tweenCount++;
            
            StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], Side.Unknown.ToInt2(), () => tweenCount--));
            for (int l = 1; l <= offset; l++) {
                tweenCount += 2;
              
            
                StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], sides[x].RotateSide(-2).ToInt2() * l, () => tweenCount--));
                StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], sides[x].RotateSide(2).ToInt2() * l, () => tweenCount--));
              

                // Pauses 0.05 seconds after each pair of shifted lines. With offset 0, no pause
                // occurs, so all sides start within the same call.
                yield return wfs;
            }
        }


        while (tweenCount > 0)
            yield return null;
         
    }

    public override void OnCreateDestroyingEffect(IEffect effect) {
        
    }
}
