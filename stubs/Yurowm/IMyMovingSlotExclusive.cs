// Replacement for the match-3 framework's IMyMovingSlotExclusive: content that the moving slots
// (conveyor belts) do not carry.
namespace Yurowm.GameCore {
    public interface IMyMovingSlotExclusive { }
}
