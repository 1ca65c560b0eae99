// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): no ad network is reachable, so no banner
// loads by itself; a banner view shown or hidden writes that to the log.
using UnityEngine;

namespace GoogleMobileAds.Api {
    public class BannerView {
        readonly string adUnitId;

        public BannerView(string adUnitId) { this.adUnitId = adUnitId; }

        public void Show() { Debug.Log("Google Mobile Ads: banner " + adUnitId + " shown"); }

        public void Hide() { Debug.Log("Google Mobile Ads: banner " + adUnitId + " hidden"); }
    }
}
