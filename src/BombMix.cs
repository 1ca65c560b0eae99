/*
 * Holds two chips and the mix made from them, and exposes the two chips either as a pair of names
 * or as a pair of references.
 */
using Solsalor.GameCore;

[System.Serializable]
public class BombMix {
    public IChip firstBomb, secondBomb;
    public IChipMix mix;

    public Pair<string> pair {
        get { return new Pair<string>(firstBomb.name, secondBomb.name); }
    }

    public Pair<IChip> refPair {
        get { return new Pair<IChip>(firstBomb, secondBomb); }
    }

    /// <summary>
    /// Equality and hashing both come only from the name pair, so mix takes no part in comparison.
    /// </summary>
    public class Comparer : System.Collections.Generic.IEqualityComparer<BombMix> {
        public bool Equals(BombMix x, BombMix y) {
            return x.pair == y.pair;
        }

        public int GetHashCode(BombMix obj) {
            return obj.pair.GetHashCode();
        }
    }
}
