// Stand-in for the match-3 framework's ads front-end (Google Mobile Ads, Unity Ads behind it): no ad
// network is reachable, so no ad is ever ready and showing one fails: its reward callback never runs.
// Only a test's own call may give it ads to show (readyAds).
using System;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Advertising : MonoBehaviourAssistant<Advertising> {
        public static int readyAds;

        public int CountOfReadyAds(AdType type) { return readyAds; }

        // onComplete runs once the player has watched the ad to its end.
        public void ShowAds(Action onComplete, bool rewarded = true, bool showLoading = true) {
            if (readyAds <= 0) {
                Debug.Log("Advertising: no ad is ready, nothing is shown");
                return;
            }
            readyAds--;
            onComplete();
        }

        public void HideAll() { }
    }
}
