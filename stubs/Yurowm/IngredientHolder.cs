// Replacement for the match-3 framework's IngredientHolder: the exit of an ingredients level, a mark
// in a slot of the exit row. IngredientReaction takes the ingredient that stands on it; hits leave
// the mark alone.
namespace Yurowm.GameCore {
    public class IngredientHolder : ISlotContent {
        // The ingredient on it is taken: its "Get" clip and sound.
        public void GetAnimation() {
            if (animator) animator.Play("Get");
            if (sound) sound.Play("Get");
        }
    }
}
