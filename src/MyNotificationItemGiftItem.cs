/*
 * A notification that grants a configured item on OK, then lets the base remove it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class MyNotificationItemGiftItem : MyNotificationItemBase
{
    [SerializeField]
    public ItemID giftItem;
    [SerializeField]
    int   itemCount;
    public override void OnBtnClicked( )
    { 
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
        {
            return;
        }
        // Unlimited-life gifts go to the profile as minutes; any other item is added to the user's
        // count.
        if (giftItem == ItemID.ulifeminute)
        {
            ProfileAssistant.main.SetUnlimitedLivesMinute(itemCount);
        }
        else
        {
            CurrentUser.main[giftItem] += itemCount;
        }

        base.OnBtnClicked();
    }

}
