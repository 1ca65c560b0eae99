/*
 * Button for a level-reach reward. It hides when the league's maximum level number is below
 * canRewardLevelNumber. It is clickable only when that level is below the last playable level and
 * the reward is not marked as claimed. It re-checks on every enable and whenever
 * ItemCounter.refresh fires. A click stores this button in the static current and opens the item
 * view with GetLevelReachRewardBtn as the claim callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class LeagueDivisionLevelReachRewardBtn : MonoBehaviour {
    [SerializeField]
    Button btn;

    public int canRewardLevelNumber;
    public List<RewardItem> lItems;

    public static LeagueDivisionLevelReachRewardBtn current;

    void Start() {
        btn.onClick.AddListener(OnClicked);
        ItemCounter.refresh += OnEnable;
    }

    void OnDestroy() {
        ItemCounter.refresh -= OnEnable;
    }

    private void OnEnable() {
        if (LeagueDivisionManager.main.MaxLevelNumber() < canRewardLevelNumber) {
            gameObject.SetActive(false);
        } else {
            btn.interactable = canRewardLevelNumber < LeagueDivisionManager.main.GetLastLevelNumber() && (LeagueDivisionManager.main.levelReachRewardStatus.ContainsKey(canRewardLevelNumber) && !LeagueDivisionManager.main.levelReachRewardStatus[canRewardLevelNumber] || !LeagueDivisionManager.main.levelReachRewardStatus.ContainsKey(canRewardLevelNumber));
        }
    }

    void OnClicked() {
        current = this;

        MonoBehaviourAssistant<MyItemViewWindow>.main.ShowPage(lItems, LeagueDivisionManager.main.GetLevelReachRewardBtn);
    }
}
