// Replacement for the match-3 framework's content interfaces: bombs, destroyable and layered content,
// and content that names its sounds and animation clips.
using System.Collections;
using System.Collections.Generic;

namespace Yurowm.GameCore {
    public interface IBomb : JustDestroyOnExplosion {
        void Explode();
    }

    public interface IDestroyable {
        int destroyReward { get; }
        // The score of a layer taken off layered content; content without layers keeps none.
        int destroyLayerReward { get { return 0; } }
        IEnumerator Destroying();
    }

    public interface ILayered {
        int layer { get; set; }
        int GetLayerCount();
        void OnChangeLayer(int layer);
    }

    public interface ISounded {
        IEnumerator GetSoundNames();
    }

    public interface IAnimated {
        IEnumerator GetAnimationNames();
    }

    // Layered content whose layers the level editor does not set.
    public interface ILayeredEditorExclusive { }

    // A block that hits pass by.
    public interface IDontHitableBlock { }

    // Content that covers more than one slot: its cells, relative to its own slot.
    public interface IBigObject {
        IEnumerator<int2> Shape();
    }
}
