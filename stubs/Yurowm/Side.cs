// Replacement for the match-3 framework's Side: the eight directions around a slot, clockwise from
// Up. The spellings that the scripts use (Up/up/top/T, None/none/Unknown...) are aliases of one value.
namespace Yurowm.GameCore {
    public enum Side {
        None = 0, none = None, Unknown = None,
        Up = 1, up = Up, top = Up, T = Up,
        TR = 2,
        Right = 3, right = Right, R = Right,
        BR = 4,
        Down = 5, down = Down, B = Down,
        BL = 6,
        Left = 7, left = Left, L = Left,
        TL = 8,
        stem = 9
    }
}
