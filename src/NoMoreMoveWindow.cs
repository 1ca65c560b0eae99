/*
 * Button handlers for one out-of-moves window instance, each reporting the player's choice through
 * NoMoreMove.main.SetResult.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Yurowm.GameCore;

public class NoMoreMoveWindow : MonoBehaviour {

    public Button buyBtn;
    public Button showAdBtn;
    public Button cancelBtn;

    private void Awake()
    {
        buyBtn.onClick.AddListener(() =>
        {
            SetResult(NoMoreMove.ResultMode.BuyBtn);
        });
        showAdBtn.onClick.AddListener(() =>
        {
            ShowAd();
        });

        cancelBtn.onClick.AddListener(() =>
        {
            AudioAssistant.Shot("Loser");
            SetResult(NoMoreMove.ResultMode.CancelBtn);
        });
    }

    private void OnEnable()
    {
        // Checked on every enable. The ad button shows only when isShowAdsExtraResource is false
        // and at least one rewarded ad is ready; the buy button shows only when isBuyExtraResource
        // is false.
        showAdBtn.gameObject.SetActive(!SessionInfo.current.rule.isShowAdsExtraResource && Advertising.main.CountOfReadyAds(AdType.Rewarded) > 0);
        buyBtn.gameObject.SetActive(!SessionInfo.current.rule.isBuyExtraResource);
    }

    private void OnDisable()
    {
        // Disabling destroys the instance, so each prompt uses a fresh copy made by
        // NoMoreMove.ShowWindow.
        Destroy(gameObject);
    }

    private void ShowAd()
    {
        // The result is set only in the ad's completion callback, so the prompt keeps waiting
        // while the ad plays.
        Advertising.main.ShowAds(() => {
            SetResult(NoMoreMove.ResultMode.ShowAdBtn);
        });
    }

    private void SetResult(NoMoreMove.ResultMode r) {
        NoMoreMove.main.SetResult(r);
    }
}
