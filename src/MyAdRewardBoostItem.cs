/*
 * Offers a rewarded ad in exchange for a random booster. On enable the button shows only if at
 * least one rewarded ad is ready, and clicking hides it. The ad callback adds one to a random
 * single booster from BoosterPanel.lSingleBooster and marks it as the current session's selected
 * booster.
 */
using UnityEngine;
using UnityEngine.UI;

using Yurowm.GameCore;

public class MyAdRewardBoostItem : MonoBehaviour
{
    public Button showAdBtn;

    void Awake(){
        showAdBtn.onClick.AddListener(() =>{
            ShowAd();
        });
    }
    private void OnEnable()
    {
        // 광고 준비중일때는 버튼 비활성화
        showAdBtn.gameObject.SetActive(MonoBehaviourAssistant<Advertising>.main.CountOfReadyAds(AdType.Rewarded) > 0);
    }

    private void ShowAd(){
        // 버튼 중복 클릭 방지
        showAdBtn.gameObject.SetActive(false);
        MonoBehaviourAssistant<Advertising>.main.ShowAds (delegate () {
         
            SetResult();
        }, false,false);
    }

    private void SetResult(){
      
        IBooster randomTempItem = Utils.GetRandom (BoosterPanel.lSingleBooster);
        CurrentUser.main [randomTempItem.itemID]++;
        SessionInfo.current.mBooster = randomTempItem;
        SessionInfo.current.boosterSelected = true;
    }
}
