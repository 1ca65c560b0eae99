// Replacement for the match-3 framework's LevelStatistic: what a player did on one level.
namespace Yurowm.GameCore {
    public class LevelStatistic {
        public int bestScore;
        public int totalCount;
        public int escapedCount;
    }
}
