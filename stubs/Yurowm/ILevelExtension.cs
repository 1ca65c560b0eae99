// Replacement for the match-3 framework's ILevelExtension: a level-wide add-on (conveyors, anti-gravity...)
// emitted when the field is built, set up from its own per-slot data of the level file.
using System.Collections.Generic;

namespace Yurowm.GameCore {
    public abstract class ILevelExtension : ILiveContent {
        // An extension as the level names it: <extension name="..."> with a <slot x y .../> list.
        public class LevelExtensionInfo {
            public string name;
            public ILevelExtension prefab;
            public Dictionary<int2, SlotExtension> slots = new Dictionary<int2, SlotExtension>();

            public SlotExtension GetSlot(int2 position) {
                return slots.TryGetValue(position, out SlotExtension s) ? s : null;
            }
        }

        public virtual void Setup(LevelExtensionInfo info) { }
    }
}
