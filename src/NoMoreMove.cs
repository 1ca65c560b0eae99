/*
 * Holds the player's choice from the out-of-moves prompt so other code can poll it. ShowWindow
 * instantiates the window under windowRoot, resets the result to None, sets the waiting flag and
 * shows the NoMoreMoves panel. SetResult stores the choice, clears the waiting flag and hides the
 * panel. Callers poll Wait until it returns false, then read GetResult.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Yurowm.GameCore;
using Sirenix.OdinInspector;

public class NoMoreMove : MonoBehaviour {

    public enum ResultMode
    {
        None,
        BuyBtn,
        ShowAdBtn,
        CancelBtn
    }

    /// <summary>
    /// Set in Awake; NoMoreMoveWindow reports its choices through it.
    /// </summary>
    public static NoMoreMove main;

    private bool wainting = false;

    private int Result;
    public NoMoreMove.ResultMode result;

    [SerializeField]
    private GameObject windowPrefab;
    [SerializeField]
    private Transform windowRoot;

    private void Awake()
    {

        main = this;
    }

    [Button]
    public void ShowWindow()
    {
        GameObject window = Instantiate(windowPrefab);
        window.transform.SetParent(windowRoot);
        window.transform.Reset();
                
        
        wainting = true;
        // Reset before showing, so a choice from an earlier prompt is not reported for this one.
        result = NoMoreMove.ResultMode.None;
        MonoBehaviourAssistant<UIAssistant>.main.SetPanelVisible("NoMoreMoves");
    }

    private void ShowAd()
    {
        Advertising.main.ShowAds(() =>
        {
            SetResult(NoMoreMove.ResultMode.ShowAdBtn);
        });
    }


    public void SetResult(NoMoreMove.ResultMode r) {
        result = r;
        wainting = false;

        ///위도우 없애줌
        MonoBehaviourAssistant<UIAssistant>.main.SetPanelVisible("NoMoreMoves", false);
    }

    public ResultMode GetResult() {
        return result;
    }

    public bool Wait() {
        return wainting;
    }
}
