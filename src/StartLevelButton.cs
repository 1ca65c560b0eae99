/*
 * The first time the button is enabled for the current user, stores a flag and attaches a help
 * indicator under the button. Clicks start a session unless a panel animation is running.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

[RequireComponent(typeof(Button))]
public class StartLevelButton : MonoBehaviour
{
    void OnEnable()
    {
        if (CurrentUser.main["FirstStartLevelButton"] != "1")
        {
            CurrentUser.main["FirstStartLevelButton"] = "1";
            Transform helper = MyGameAssistant.main.GetStartLevelButtonHelpIndicatorPreb();
            helper.SetParent(transform);
            helper.Reset();
        }
    }

    public void OnClick()
    {
        if (CPanel.uiAnimation > 0)
            return;

        SessionAssistant.main.StartSession();
    }
}
