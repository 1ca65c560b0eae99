// Replacement for the match-3 framework's IDefaultSlotContent: marks the plain content that fills the
// board (the default chip), which rewards and boosters may replace.
namespace Yurowm.GameCore {
    public interface IDefaultSlotContent { }
}
