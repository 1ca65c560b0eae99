/*
 * Moves a marker between league level buttons. On enable, once Start has run, it jumps to the
 * button of the manager's current level and runs IProcess, which does nothing unless a play level
 * was set. IProcess shows the league menu if needed and waits for UI animation and page protection
 * to end. It then protects the page, tweens to the target button and lifts protection after 0.3
 * seconds. If isShowPopup is still set, it calls SelectDesign. PlayLevelNum and isShowPopup are
 * static, so values set before this object exists take effect on its next enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;
using DG.Tweening;

public class LeagueDivisionLevelCursor : MonoBehaviourAssistant<LeagueDivisionLevelCursor> {

    public static int PlayLevelNum = -1;
    [SerializeField]
    private float tweenTime = 1;

    [SerializeField]
    private List<LeagueDivisionLevelButton> lBtns;

    Transform mTrans;
    [SerializeField]
    GameObject marker;
    [SerializeField]
    int curLevelNumber;
    bool isStarted;
    bool isProtecting;
    public static bool isShowPopup;

    private void Awake() {
        mTrans = transform;
    }

    /// <summary>
    /// Unity calls OnEnable before Start, so the first OnEnable returns early and Start replays it
    /// once isStarted is true.
    /// </summary>
    private void Start() {
        isStarted = true;
        OnEnable();
    }

    void OnFolderChange() {
    }

    private void OnEnable() {
        if (!isStarted)
            return;

        curLevelNumber = LeagueDivisionManager.main.curLevel_Number;

        var curBtn = lBtns.Find(x => x.levelNumber == curLevelNumber);
        if (!curBtn) {
            Debug.Log(" 현재 레벨의 버튼이 검색되지 않는다.. ");
            return;
        }

        mTrans.position = curBtn.mTrans.position;
        marker.SetActive(true);
        StartCoroutine(IProcess());
    }

    void OnDisable() {
        // Clearing isShowPopup here keeps a move interrupted by disabling from opening the level
        // popup later; the page protection that the move set is lifted with it.
        isShowPopup = false;
        if (isProtecting)
            UIAssistant.ProtectPreviousPage = isProtecting = false;
        StopAllCoroutines();
        mTrans.DOKill();
    }

    private IEnumerator IProcess() {
        if (PlayLevelNum == -1)
            yield break;

        if (MonoBehaviourAssistant<UIAssistant>.main.GetCurrentPage().name != "LeagueDivisionMenu")
            MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LeagueDivisionMenu");

        yield return null;

        // Waiting here keeps the move from starting while another page transition or protected
        // move is still running.
        while (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
            yield return null;

        bool isWait = true;
        UIAssistant.ProtectPreviousPage = isProtecting = true;

        yield return StartCoroutine(IDoTween(new System.Action(() => {
            isWait = false;
        })));

        // IDoTween ends as soon as the tween is started, so this flag is what waits for the
        // tween's OnComplete.
        while (isWait)
            yield return null;

        yield return new WaitForSeconds(0.3f);
        UIAssistant.ProtectPreviousPage = isProtecting = false;

        if (isShowPopup) {

            LeagueDivisionManager.main.SelectDesign(PlayLevelNum);
            isShowPopup = false;
        }
        curLevelNumber = PlayLevelNum;
        isShowPopup = false;
    }

    IEnumerator IDoTween(System.Action OnFinish) {
        yield return null;
        var targetBtn = lBtns.Find(x => x.levelNumber == PlayLevelNum);

        if (!targetBtn) {
            Debug.Log(" 현재 레벨의 버튼이 검색되지 않는다.. ");
            OnFinish();
            yield break;
        }

        // When the marker already sits on the target level, no tween runs and IProcess still goes
        // on to open the popup.
        if (curLevelNumber == PlayLevelNum) {
            marker.SetActive(true);
            OnFinish();
            yield break;
        }

        // self: 해상도가 변경되었거나 메뉴씬을 리로드 한후 레벨의 위치가 변경안된다;;; 
        yield return null;

        yield return null;

        yield return null;

        marker.SetActive(true);

        mTrans.DOMove(targetBtn.mTrans.position, tweenTime).SetEase(Ease.InOutCubic).OnComplete(() => {
            OnFinish();
        });
    }

    // 아직 스코어를 획득한 레벨이 아니라도 현재 보내진 레벨을 표시한다. 
    public static void SetPlayLevel(int levelNumber) {
        PlayLevelNum = levelNumber;
        isShowPopup = true;
    }

    public void MoveToPlayLevel(int levelNumber) {
        PlayLevelNum = levelNumber;
        isShowPopup = true;
        StartCoroutine(IProcess());
    }
}
