// Replacement for the match-3 framework's IBooster: a booster prefab (Content) that the player buys
// as an item (itemID) and plays on the board instead of a move. The rule calls Initialize, then Use
// on the slot that the player tapped while the booster was selected (SessionInfo.mBooster).
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class IBooster : MonoBehaviour {
        public ItemID itemID;
        public Sprite icon;

        public virtual void Initialize() { }

        // Plays the booster on the tapped slot; the board settles and the reactions run afterwards.
        public abstract IEnumerator Use(Slot target);
    }
}
