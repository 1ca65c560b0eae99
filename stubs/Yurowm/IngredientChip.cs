// Replacement for the match-3 framework's IngredientChip: a chip of no colour, which matches nothing
// and which spreading pieces and hoppers pass by.
using System;

namespace Yurowm.GameCore {
    public class IngredientChip : IChip {
        // Whether the chip stands on an exit (with collect, it is taken there); onCheck gets the
        // answer. The exits come with the ingredients goal (J39): until then there is none.
        public void CheckHolder(Action<bool> onCheck, bool collect) {
            onCheck?.Invoke(false);
        }
    }
}
