// Replacement for the match-3 framework's ILevelRuleExclusive: content that only some rules play with
// (the field leaves it out of a level whose rule it is not compatible with).
namespace Yurowm.GameCore {
    public interface ILevelRuleExclusive {
        bool IsCompatibleWith(LevelRule rule);
    }
}
