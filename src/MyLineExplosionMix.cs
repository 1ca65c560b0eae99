/*
 * Runs the same line-explosion sequence as CrossExplosionMix, but takes its directions from
 * whichever combined chip implements IMyRotateLineBomb. The first chip is checked before the
 * second. If neither chip implements it, no directions are stored and Destroying ends at once.
 */
using System;

using System.Collections;
using System.Collections.Generic;
using Ext = Yurowm.GameCore.Utils;
using static Yurowm.GameCore.int2;
using Yurowm.GameCore;
using UnityEngine;

public class MyLineExplosionMix : IChipMix
{
    [Range(0, 2)]
    public int offset = 0;

    [ContentSelector]
    public LineExplosionEffect lineEffect;


    /// <summary>
    /// The direction sequence is fetched from the bomb in Prepare and read in Destroying.
    /// </summary>
    IEnumerator<Side> Sides;

    int2 position;
    ItemColor color = ItemColor.Unknown;

    public override void Prepare(IChip firstChip, IChip secondChip)
    {
        if (firstChip is IMyRotateLineBomb)
        {
            IMyRotateLineBomb rotatebomb = firstChip as IMyRotateLineBomb;
            Sides = rotatebomb.GetSides();
    
        }else if (secondChip is IMyRotateLineBomb)
        {
            IMyRotateLineBomb rotatebomb = secondChip as IMyRotateLineBomb;
            Sides = rotatebomb.GetSides();
    
        }
        
        // The position is always the second chip's slot. The color comes from the first physical
        // color found, checking the first chip before the second.
        position = secondChip.slot.position;

        if (firstChip.colored != null && firstChip.colored.color.IsPhysicalColor())
            color = firstChip.colored.color;
        else
        if (secondChip.colored != null && secondChip.colored.color.IsPhysicalColor())
            color = secondChip.colored.color;
    }

    public override IEnumerator Destroying()
    {
        if (Sides == null) {
            yield break; 
        }
        
       
        
        MyCrossBombEffect mbEffect = new MyCrossBombEffect();
         
        WaitForSeconds wfs = new WaitForSeconds(0.05f);

        var sides = Ext.ToList(Sides);

        int tweenCount = 0;
        // Each side starts one line plus two more per offset step, shifted l steps by the side
        // rotated by -2 and +2. tweenCount tracks the running lines, and the final loop waits
        // until every callback has fired.
        for (int x = 0; x < sides.Count; x++) {
            tweenCount++;

            StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], Side.Unknown.ToInt2(), () => tweenCount--));
            for (int l = 1; l <= offset; l++) {
                tweenCount += 2;
              
            
                StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], sides[x].RotateSide(-2).ToInt2() * l, () => tweenCount--));
                StartCoroutine(mbEffect.Destroy(position, lineEffect, sides[x], sides[x].RotateSide(2).ToInt2() * l, () => tweenCount--));
              

                yield return wfs;
            }
        }


        while (tweenCount > 0)
            yield return null;
    }

 

    public override void OnCreateDestroyingEffect(IEffect effect)
    {
    }
}
