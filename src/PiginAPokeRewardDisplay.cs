/*
 * Shows a reward group's items in a fixed set of info boxes, one item per box, with an icon and a
 * localized name-and-count label.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class PiginAPokeRewardDisplay : MonoBehaviour {

    public RectTransform mTrans;

    public PigRewardInfoBox[] infoBoxs;

    public void SetInfo(RewardGroup rg) {
        // Boxes beyond the item count are hidden, and items beyond the box count are not shown.
        // With 3 boxes and 2 items, the third box is hidden.
        for (int i = 0; i < infoBoxs.Length; i++)
        {
            if (i < rg.rewardItems.Length)
            {
                infoBoxs[i].mGo.SetActive(true);
                infoBoxs[i].itemIcon.sprite = rg.rewardItems[i].icon;
                // Builds a label such as "Name (x5)", taking the name from a localization key made
                // with PigInAPokeRewarder.LocalizationItemFormat.
                infoBoxs[i].countLbl.text = string.Format("{0} (x{1})",
                    MonoBehaviourAssistant<LocalizationAssistant>.main[string.Format(PigInAPokeRewarder.LocalizationItemFormat, rg.rewardItems[i].item.ToString())],
                    rg.rewardItems[i].count);
            }
            else {
                infoBoxs[i].mGo.SetActive(false);
            }
        }
    }
}
