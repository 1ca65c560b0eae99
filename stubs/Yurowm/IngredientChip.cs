// Replacement for the match-3 framework's IngredientChip: a chip of no colour, which matches nothing
// and which spreading pieces and hoppers pass by.
namespace Yurowm.GameCore {
    public class IngredientChip : IChip {
    }
}
