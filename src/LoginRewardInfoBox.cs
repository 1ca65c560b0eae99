/*
 * Destroys its own GameObject once the user's rewardFBlogin counter equals 1. It checks at Start
 * and on each ItemCounter.refresh while enabled, and after that isRewarded makes further calls
 * return at once.
 */
using UnityEngine;

public class LoginRewardInfoBox : MonoBehaviour
{
    GameObject mGo;

    bool isRewarded;

    void Awake(){
        mGo = gameObject;
    }

    void Start(){
        Refresh();
    }

    void OnEnable()
    {
        ItemCounter.refresh += Refresh;
    }

    void OnDisable()
    {
        ItemCounter.refresh -= Refresh;
    }

    void Refresh(){
        if (isRewarded) {
            return;
        }

        isRewarded = CurrentUser.main [ItemID.rewardFBlogin] == 1;
        if (isRewarded) {
            Destroy(mGo);
        }
    }
}
