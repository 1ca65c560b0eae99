/*
 * Opens the app store through ServiceAssistant when its button is clicked, unless the previous
 * page is protected or a panel animation is running.
 */
using UnityEngine;
using UnityEngine.UI;

using Yurowm.GameCore;

[RequireComponent (typeof (Button))] 
public class MyOpenAppStoreBtn : MonoBehaviour {
	Button btn;

	void Awake () {
		btn = GetComponent<Button> ();
		btn.onClick.AddListener (OnClickedBtn);
	}

	void OnClickedBtn () {
        if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0){
            return;
        }
        MonoBehaviourAssistant<ServiceAssistant>.main.OpenAppStore();
    }
}
