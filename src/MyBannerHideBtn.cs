/*
 * Shows a hide button while a banner is up. OnShowBanner stores the BannerView and reveals the
 * button, OnAdClosed hides the button, and clicking it hides both the stored banner and the
 * button. Each step checks hideBtn first, so the component works with no button assigned.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using Yurowm.GameCore;
using UnityEngine.UI;

public class MyBannerHideBtn : MonoBehaviourAssistant<MyBannerHideBtn> {
    [SerializeField] Button hideBtn;
    BannerView bv;

    void Start(){
        if (hideBtn){
            hideBtn.onClick.AddListener(HideBtnClicked);
        }
    }

    public void OnShowBanner(BannerView bv){
        this.bv = bv;
        if (hideBtn){
            hideBtn.gameObject.SetActive(true);
        }
        Debug.Log("MyBannerCloseBtn  OnShowBanner ");
    }

    public void OnAdClosed(){
        if (hideBtn){
            hideBtn.gameObject.SetActive(false);
        }
        Debug.Log("MyBannerCloseBtn  OnAdClosed ");
    }

    void HideBtnClicked(){
        // Clicks that come before any OnShowBanner do nothing, because no banner is stored yet.
        if (bv == null){
            return;
        }

        bv.Hide();

        if (hideBtn){
            hideBtn.gameObject.SetActive(false);
        }
    }
}
