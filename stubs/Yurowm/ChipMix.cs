// Replacement for the match-3 framework's chip mixes: swapping two special chips plays the mix that
// the swap rule's table (BombMix) gives for their prefabs; IMixable chips mix with whatever they meet.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class IChipMix : MonoBehaviour {
        public virtual void Prepare(IChip first, IChip second) { }
        public abstract IEnumerator Destroying();
        public virtual void OnCreateDestroyingEffect(IEffect effect) { }
    }

    public interface IMixable {
        int GetMixingLogicPriority();
        IEnumerator Mixing(IChip second);
    }

    // Two values in no order: (a, b) equals (b, a).
    public class Pair<T> {
        readonly T a, b;

        public Pair(T a, T b) {
            this.a = a;
            this.b = b;
        }

        public static bool operator ==(Pair<T> x, Pair<T> y) {
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) return ReferenceEquals(x, y);
            return Equals(x.a, y.a) && Equals(x.b, y.b) || Equals(x.a, y.b) && Equals(x.b, y.a);
        }

        public static bool operator !=(Pair<T> x, Pair<T> y) { return !(x == y); }

        public override bool Equals(object obj) { return obj is Pair<T> p && this == p; }

        public override int GetHashCode() {
            return (a == null ? 0 : a.GetHashCode()) ^ (b == null ? 0 : b.GetHashCode());
        }
    }
}
