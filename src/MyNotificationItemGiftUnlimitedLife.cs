/*
 * A notification that grants a set number of hours of unlimited lives.
 */
using UnityEngine;
using UnityEngine.Events;

public class MyNotificationItemGiftUnlimitedLife : MyNotificationItemBase
{
    [SerializeField]
    int   hour;
    public override void OnBtnClicked( )
    {
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
        {
            return;
        }
        // Hours are converted to minutes: 2 hours grant 120.
        ProfileAssistant.main.SetUnlimitedLivesMinute(hour*60);
        base.OnBtnClicked();
    }

}
