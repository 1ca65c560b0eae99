// Replacement for the match-3 framework's ItemColor and ItemColorUtils: the six physical chip colours
// and the special values (no colour known, colourless, matches every colour).
using System.Collections.Generic;

namespace Yurowm.GameCore {
    public enum ItemColor {
        Red = 0,
        Green = 1,
        Blue = 2,
        Yellow = 3,
        Purple = 4,
        Orange = 5,
        Unknown = 100,
        Uncolored = 101,
        Universal = 102
    }

    public static class ItemColorUtils {
        public static readonly ItemColor[] physicalColors = {
            ItemColor.Red, ItemColor.Green, ItemColor.Blue, ItemColor.Yellow, ItemColor.Purple, ItemColor.Orange
        };

        public static bool IsPhysicalColor(ItemColor color) {
            return color >= ItemColor.Red && color <= ItemColor.Orange;
        }

        public static bool IsUniversalColor(ItemColor color) {
            return color == ItemColor.Universal;
        }

        // A colour that takes part in matching: a physical one or the universal one.
        public static bool IsColored(ItemColor color) {
            return IsPhysicalColor(color) || IsUniversalColor(color);
        }

        public static bool IsMatchWith(ItemColor a, ItemColor b) {
            if (!IsColored(a) || !IsColored(b)) return false;
            return a == b || IsUniversalColor(a) || IsUniversalColor(b);
        }

    }
}
