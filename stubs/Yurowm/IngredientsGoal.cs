// Replacement for the match-3 framework's IngredientsGoal, only as far as the conveyors read it:
// whether an ingredients goal is in play. The goal itself comes with the goals (J39).
namespace Yurowm.GameCore {
    public abstract class IngredientsGoal : ILevelGoal {
        public static bool IsActive {
            get { return SessionInfo.current != null && SessionInfo.current.IsLevelGoal<IngredientsGoal>(); }
        }
    }
}
