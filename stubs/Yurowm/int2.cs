// Replacement for the match-3 framework's int2: an integer board coordinate (x to the right, y up).
using System;

namespace Yurowm.GameCore {
    [Serializable]
    public struct int2 : IEquatable<int2> {
        public int x;
        public int y;

        public int2(int x, int y) {
            this.x = x;
            this.y = y;
        }

        public static readonly int2 zero = new int2(0, 0);
        public static readonly int2 one = new int2(1, 1);
        public static readonly int2 up = new int2(0, 1);
        public static readonly int2 down = new int2(0, -1);
        public static readonly int2 left = new int2(-1, 0);
        public static readonly int2 right = new int2(1, 0);

        public static int2 operator +(int2 a, int2 b) { return new int2(a.x + b.x, a.y + b.y); }
        public static int2 operator -(int2 a, int2 b) { return new int2(a.x - b.x, a.y - b.y); }
        public static int2 operator -(int2 a) { return new int2(-a.x, -a.y); }
        public static int2 operator *(int2 a, int k) { return new int2(a.x * k, a.y * k); }
        public static int2 operator *(int k, int2 a) { return new int2(a.x * k, a.y * k); }
        public static bool operator ==(int2 a, int2 b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(int2 a, int2 b) { return !(a == b); }

        public bool Equals(int2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is int2 other && this == other; }
        public override int GetHashCode() { return x * 7919 + y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }

        public static int2 Parse(string text) {
            string[] parts = text.Trim('(', ')', ' ').Split(',');
            return new int2(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
        }
    }
}
