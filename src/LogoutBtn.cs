/*
 * Logs out through Online.main and hides the LogoutConfirm panel when its button is clicked,
 * ignoring clicks while a panel animation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;



[RequireComponent(typeof(Button))]
public class LogoutBtn : MonoBehaviour
{
    Button btn;

    void Awake(){
        btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClicked);
    }

    void OnClicked(){
        if(CPanel.uiAnimation > 0){
            return;
        }
        Online.main.Logout();
        MonoBehaviourAssistant<UIAssistant>.main.SetPanelVisible("LogoutConfirm", false, false);

    }
}
