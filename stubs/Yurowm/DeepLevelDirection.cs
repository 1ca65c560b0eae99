// Replacement for the match-3 framework's DeepLevelDirection: the way the view of a deep level moves
// over its board (deeper down, or back up).
namespace Yurowm.GameCore {
    public enum DeepLevelDirection {
        Down,
        Up
    }
}
