// Replacement for the match-3 framework's board helpers of Utils: the sides (straight ones, angles,
// offsets, rotation, mirror), board distances, chip colours, and emitting live content.
using System.Collections.Generic;

namespace Yurowm.GameCore {
    public static partial class Utils {
        public static readonly Side[] straightSides = { Side.Up, Side.Right, Side.Down, Side.Left };

        public static bool IsStraight(this Side side) {
            return side == Side.Up || side == Side.Right || side == Side.Down || side == Side.Left;
        }

        // Turns clockwise by steps of 45 degrees (2 steps = 90); negative steps turn back.
        public static Side RotateSide(this Side side, int steps) {
            if (side < Side.Up || side > Side.TL) return side;
            int i = ((int) side - 1 + steps) % 8;
            if (i < 0) i += 8;
            return (Side) (i + 1);
        }

        public static Side MirrorSide(this Side side) {
            return side.RotateSide(4);
        }

        public static int2 ToInt2(this Side side) {
            switch (side) {
                case Side.Up: return new int2(0, 1);
                case Side.TR: return new int2(1, 1);
                case Side.Right: return new int2(1, 0);
                case Side.BR: return new int2(1, -1);
                case Side.Down: return new int2(0, -1);
                case Side.BL: return new int2(-1, -1);
                case Side.Left: return new int2(-1, 0);
                case Side.TL: return new int2(-1, 1);
                default: return int2.zero;
            }
        }

        // Counter-clockwise from Right, in degrees (Up 90, Left 180, Down 270).
        public static float ToAngle(this Side side) {
            switch (side) {
                case Side.Right: return 0f;
                case Side.TR: return 45f;
                case Side.Up: return 90f;
                case Side.TL: return 135f;
                case Side.Left: return 180f;
                case Side.BL: return 225f;
                case Side.Down: return 270f;
                case Side.BR: return 315f;
                default: return 0f;
            }
        }

        // Steps between two cells moving only up, down, left and right.
        public static int FourSideDistanceTo(this int2 a, int2 b) {
            return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);
        }

        public static bool IsPhysicalColor(this ItemColor color) {
            return ItemColorUtils.IsPhysicalColor(color);
        }

        public static bool IsColored(this ItemColor color) {
            return ItemColorUtils.IsColored(color);
        }

        public static T Emit<T>(this T reference) where T : ILiveContent {
            return Content.Emit(reference);
        }

        public static T GetPrefab<T>(this string prefabName) {
            return Content.GetPrefab<T>(prefabName);
        }
    }
}
