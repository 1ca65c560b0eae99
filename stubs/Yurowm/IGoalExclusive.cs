// Replacement for the match-3 framework's IGoalExclusive: slot content that plays only on a level
// with a goal of some kind (the field leaves it out of other levels).
namespace Yurowm.GameCore {
    public interface IGoalExclusive {
        bool IsCompatibleWithGoal(ILevelGoal goal);
    }
}
