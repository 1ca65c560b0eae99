// Stand-in for the match-3 framework's analytics front-end: no analytics service is signed in, so
// each event is written to the log.
using UnityEngine;

namespace Yurowm.GameCore {
    public static class BerryAnalytics {
        // keyValues are "Key:Value" pairs.
        public static void Event(string name, params string[] keyValues) {
            Debug.Log("Analytics (not signed in): " + name + (keyValues != null && keyValues.Length > 0 ? " " + string.Join(", ", keyValues) : ""));
        }
    }
}
