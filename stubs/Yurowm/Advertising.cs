// Stand-in for the match-3 framework's ads front-end (Google Mobile Ads, Unity Ads behind it): no ad
// network is reachable, so no ad is ever ready and showing one fails: its reward callback never runs.
// Only a test's own call may give it ads to show (readyAds). A banner shown is handed to
// MyBannerHideBtn (OnShowBanner), and an ad that closes tells it so (OnAdClosed).
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Advertising : MonoBehaviourAssistant<Advertising> {
        public static int readyAds;

        public string bannerUnitId = "banner";

        public int CountOfReadyAds(AdType type) { return readyAds; }

        // onComplete runs once the player has watched the ad to its end.
        public void ShowAds(Action onComplete, bool rewarded = true, bool showLoading = true) {
            if (readyAds <= 0) {
                Debug.Log("Advertising: no ad is ready, nothing is shown");
                return;
            }
            readyAds--;
            onComplete();
            if (MyBannerHideBtn.main) MyBannerHideBtn.main.OnAdClosed();
        }

        public void ShowBanner() {
            if (CountOfReadyAds(AdType.Banner) <= 0) {
                Debug.Log("Advertising: no banner is ready, nothing is shown");
                return;
            }
            readyAds--;
            BannerView banner = new BannerView(bannerUnitId);
            banner.Show();
            if (MyBannerHideBtn.main) MyBannerHideBtn.main.OnShowBanner(banner);
        }

        public void HideAll() { }
    }
}
