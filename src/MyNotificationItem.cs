/*
 * A notification whose button does nothing while a UI animation runs or the previous page is
 * protected.
 */
using UnityEngine;
using UnityEngine.Events;

public class MyNotificationItem : MyNotificationItemBase
{

    public override void OnBtnClicked()
    {
        if (CPanel.uiAnimation > 0|| UIAssistant.ProtectPreviousPage)
        {
            return;
        }

        base.OnBtnClicked();
    }
}
