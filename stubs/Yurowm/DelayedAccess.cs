// Replacement for the match-3 framework's DelayedAccess: grants access once the given real (wall
// clock) time has passed since the last access, so long loops know when to yield a frame.
using System.Diagnostics;

namespace Yurowm.GameCore {
    public class DelayedAccess {
        readonly double delay;
        readonly Stopwatch clock = Stopwatch.StartNew();
        double last;

        public DelayedAccess(float seconds) {
            delay = seconds;
        }

        public bool GetAccess() {
            double now = clock.Elapsed.TotalSeconds;
            if (now - last < delay) return false;
            last = now;
            return true;
        }
    }
}
