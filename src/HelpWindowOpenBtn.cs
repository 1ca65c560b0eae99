/*
 * Makes the attached Button ask HelpWindowManager to open the help panel named in aciveWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

[RequireComponent(typeof(Button))]
public class HelpWindowOpenBtn : MonoBehaviour
{
    Button btn;
    [SerializeField] string aciveWindow;

    void Awake() 
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClickedBtn);
    }

    void OnClickedBtn()
    {
        // Clicks are ignored while UIAssistant.ProtectPreviousPage is set or CPanel.uiAnimation is
        // above zero.
        if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0)
            return;

        
        MonoBehaviourAssistant<HelpWindowManager>.main.SetActiveWindow(aciveWindow);
    }
}
