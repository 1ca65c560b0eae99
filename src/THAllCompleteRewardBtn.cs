/*
 * Button for the reward for finishing every Treasure Hunter level. The reward counts as claimable
 * when the number of completed levels equals LastLevelNumber and the index one past the last level
 * is not yet recorded. While claimable the button's animation plays, and a click makes this reward
 * and index current and opens the reward window; otherwise a click opens the info popup.
 */
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class THAllCompleteRewardBtn : MonoBehaviour
{
    Button btn;


    [SerializeField]
    private Animation ani;

    public RankingRewardItemList completRewardItem = new RankingRewardItemList();
    private int AllCompleteIndex;
    private bool canReward;

    private void Awake()
    {
        // The all-complete reward is tracked in the same completed list under one past the last
        // level, for example 16 when the last level is 15.
        AllCompleteIndex = TreasureHunterManager.main.LastLevelNumber + 1;
    }

    // Start is called before the first frame update
    void Start()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClicked);
    }

    private void OnEnable()
    {
        ItemCounter.refresh += Refresh;

        Refresh();
    }

    private void OnDisable()
    {
        ItemCounter.refresh -= Refresh;
    }

    void Refresh()
    {
        // With 15 levels: 15 completed entries and no 16 make it claimable; once 16 is added, the
        // count becomes 16 and the check fails.
        canReward =
            TreasureHunterManager.main.lCompleteLevel.Count == TreasureHunterManager.main.LastLevelNumber &&
            !TreasureHunterManager.main.lCompleteLevel.Contains(AllCompleteIndex);

        if(canReward)
        {
            ani.enabled = true;
            ani.Play();
        }

        else
        {
            ani.enabled = false;
        }
    }
    void OnClicked()
    {
        // Clicks are ignored while a panel animates or the previous page is protected.
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)return;
        if(canReward)
        {
            TreasureHunterManager.main.curRewardItemList = completRewardItem.lRewardItems;
            TreasureHunterManager.main.curLevel_Number = AllCompleteIndex;
            UIAssistant.main.ShowPage("TreasureHunterRewardWindow");
        }
        else
        {
            UIAssistant.main.ShowPage("TreasureHunterInfoPopup");
        }
    }

}
