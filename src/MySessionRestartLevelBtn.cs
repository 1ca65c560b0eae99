/*
 * Hooks its button's click to the shared SessionAssistant's RestartLevel, ignoring clicks while a
 * panel animation runs or the previous page is protected.
 */
using UnityEngine;


[RequireComponent(typeof(UnityEngine.UI.Button))]
public class MySessionRestartLevelBtn : MonoBehaviour {

    UnityEngine.UI.Button button;

    void Awake() {
        button = GetComponent<UnityEngine.UI.Button>();
    }

    void Start() {
        button.onClick.AddListener(() => {
            if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) {
                return;
            }
            Debug.Log(name + "MySessionQuitBtn        ~~~~  ");
            Yurowm.GameCore.MonoBehaviourAssistant<SessionAssistant>.main.RestartLevel();
        });
    }
}
