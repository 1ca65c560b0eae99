// Replacement for the match-3 framework's PlayingMode and StarType: the state of the running rule
// (Wait = waiting for the player's move) and the three score stars.
namespace Yurowm.GameCore {
    public enum PlayingMode {
        PreLevel,
        Wait,
        Matching,
        Gravity,
        Bonus,
        Complete,
        Failed
    }

    public enum StarType {
        None = 0,
        First = 1,
        Second = 2,
        Third = 3
    }
}
