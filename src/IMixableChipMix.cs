/*
 * Hands a chip combination to the mixing logic of whichever chip implements IMixable, and replays
 * that logic's steps as its own destroying sequence.
 */
using System.Collections;
using Yurowm.GameCore;
using Ext = Yurowm.GameCore.Utils;
using static Yurowm.GameCore.int2;

public class IMixableChipMix : IChipMix {
    IEnumerator logic;

    /// <summary>
    /// Forwards every value the chosen logic yields. Prepare must run first, because that is where
    /// logic is set.
    /// </summary>
    public override IEnumerator Destroying() {
        while (logic.MoveNext())
            yield return logic.Current;
    }

    public override void Prepare(IChip firstChip, IChip secondChip) {
        
        IMixable mixable = null;
        IChip with = null;
        IMixable mixChip1 = firstChip as IMixable;
        IMixable mixChip2 = secondChip as IMixable;
        
        if (mixChip1 != null && mixChip2 != null) {
            // The higher priority wins. On a tie, the second chip's logic is used, and the first
            // chip becomes its partner.
            mixable = mixChip1.GetMixingLogicPriority() > mixChip2.GetMixingLogicPriority() ? mixChip1 : mixChip2;
            with = mixable == mixChip1 ? secondChip : firstChip;
        }
        else if (mixChip1 != null) {
            mixable = mixChip1;
            with = secondChip;
        }
        else if (mixChip2 != null) {
            mixable = mixChip2;
            with = firstChip;
        }
        else
            throw new System.Exception("IMixableChipMix: one of mixed chips must implement IMixable interface");
        logic = mixable.Mixing(with);
    }
}
