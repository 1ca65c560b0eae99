// Stand-in for the match-3 framework's ads front-end (Google Mobile Ads, Unity Ads behind it): no ad
// network is reachable, so no ad is ever ready and showing one fails: its reward callback never runs.
using System;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Advertising : MonoBehaviourAssistant<Advertising> {
        public int CountOfReadyAds(AdType type) { return 0; }

        // onComplete runs once the player has watched the ad to its end.
        public void ShowAds(Action onComplete, bool rewarded = true, bool showLoading = true) {
            Debug.Log("Advertising: no ad is ready, nothing is shown");
        }

        public void HideAll() { }
    }
}
