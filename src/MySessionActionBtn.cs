/*
 * Runs one session step, chosen by Mode, when its UI button is clicked, and also on the Escape key
 * if isIncludeEscape is set. Both paths are skipped while CPanel.uiAnimation is positive or
 * UIAssistant.ProtectPreviousPage is true; otherwise they call into the shared SessionAssistant
 * instance.
 */
using UnityEngine;


[RequireComponent(typeof(UnityEngine.UI.Button))]
public class MySessionActionBtn : MonoBehaviour {

    [SerializeField]
    private bool isIncludeEscape;


    UnityEngine.UI.Button button;
    [SerializeField]
    private bool isBurnLife;

    public SessionAssistant.NextStep Mode;

    void Awake() {
        // Cached here so the listener added in Start can use it; RequireComponent ensures the
        // Button exists.
        button = GetComponent<UnityEngine.UI.Button>();

    }

    void Start() {
        button.onClick.AddListener(() => {
            if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage ) {
                return;
            }
            Action();
        });
    }

    private void Action() {
        switch (Mode) {
            // None and any unlisted mode do nothing.
            case SessionAssistant.NextStep.None:

                break;
            case SessionAssistant.NextStep.JustQuit:
                // isBurnLife is passed unchanged to JustQuit.
                Yurowm.GameCore.MonoBehaviourAssistant<SessionAssistant>.main.JustQuit(isBurnLife);
                break;
            case SessionAssistant.NextStep.Restart:
                Yurowm.GameCore.MonoBehaviourAssistant<SessionAssistant>.main.RestartLevel();
                break;

            case SessionAssistant.NextStep.RestartFromPause:
                Yurowm.GameCore.MonoBehaviourAssistant<SessionAssistant>.main.RestartPauseMenu();
                break;

            case SessionAssistant.NextStep.PlayNextLevel:
                Yurowm.GameCore.MonoBehaviourAssistant<SessionAssistant>.main.PlayNextLevel();
                break;

            default:
                break;
        }

    }

    void Update() {
        // Polled each frame, so Escape acts like a click under the same guard.
        if (isIncludeEscape && Input.GetKeyDown(KeyCode.Escape) ) {
            if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) {
                return;
            }
            Action();
        }
    }
}
