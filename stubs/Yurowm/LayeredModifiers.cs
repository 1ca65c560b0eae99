// Replacement for the match-3 framework's layered slot modifiers that the creators spread: Dirt and
// Glass lie in a slot under its chip; each hit on the slot (a match there, a bomb) takes a layer off
// and the last layer takes them away (a CollectionGoal of Dirt counts them then).
using System.Collections;

namespace Yurowm.GameCore {
    public abstract class LayeredModifier : ISlotModifier, ILayered, IDestroyable {
        public int reward = 20;
        public int layerCount = 3;

        public int layer { get; set; }

        public int destroyReward { get { return reward; } }

        public int GetLayerCount() { return layerCount; }

        public void OnChangeLayer(int layer) {
            this.layer = layer;
            if (layer <= 0) MyDestroy();
        }

        public void AddLayer(int count = 1) {
            layer += count;
        }

        public void OnSetupByContentInfo(Slot slot, int layer) {
            this.layer = layer;
        }

        public IEnumerator Destroying() { yield break; }
    }

    public class Dirt : LayeredModifier { }

    public class Glass : LayeredModifier { }
}
