using System.Collections;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives one level button on the league division map, re-reading LeagueDivisionManager on every
/// enable. The button hides when its level number exceeds the loaded level data or the level has no
/// design. Otherwise it shows the stars, hard mark, level-type icon, number, lock and current-level
/// highlight. A level is locked when the previous level's score is 0. It is current when it has no
/// score yet and is either level 1 or follows a scored level. Clicks on unlocked buttons ask
/// LeagueDivisionLevelCursor to move to this level.
/// </summary>
public class LeagueDivisionLevelButton : MonoBehaviour, IAnimated, ISounded {

    public int levelNumber;
    public LeagueDivisionScoreStar stars;
    public Text levelNumberLbl;
    public Transform mTrans;
    public GameObject mGo;

    [SerializeField]
    private ContentAnimator ani;
    [SerializeField]
    private ContentSound sound;
    [SerializeField]
    private GameObject aniGo;
    [SerializeField]
    private GameObject hardMark;    // hard 마크
    [SerializeField]
    private Image btnIcon; // 레벨 버튼 아이콘(팝 레벨인지, 레일 레벨인지)
    [SerializeField]
    private GameObject lockIcon;  // 레벨 버튼 아이콘(잠김)
    [SerializeField]
    private GameObject curLevelImage;  // 레벨 버튼 아이콘(현재 레벨)

    [SerializeField]
    private bool isLockedBtn;
    private Button btn;

    /// <summary>
    /// Awake runs before OnEnable, so the listener and mGo are set before Initialize uses them.
    /// </summary>
    private void Awake() {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
        mGo = gameObject;
    }

    void OnDisable() {

    }

    private void OnEnable() {
        Initialize();
    }

    // 초기 장착시 초기화
    public void Initialize() {

        // Example: with 20 loaded levels, levelNumber 21 hides the button, while 20 goes on to the
        // design check.
        if (LeagueDivisionManager.main.levelData.Count < levelNumber) {
            mGo.SetActive(false);
            return;
        }

        var design = LeagueDivisionManager.main.GetDesign(levelNumber);
        if (design == null) {
            mGo.SetActive(false);
            return;
        }

        mGo.SetActive(true);

        // 스코어 점수 초기화
        if (stars) {
            stars.levelNumber = levelNumber;
            stars.Resresh();
        }

        if (stars)
            stars.gameObject.SetActive(true);

        // 하드 표시 온오프
        if (hardMark)
            hardMark.SetActive(design.hard);

        // 버튼 팝 레벨과 레일 레벨 구분.
        if (btnIcon)
            btnIcon.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(MyLevelTypeMask.GetLevelType(design));

        // 버튼 레벨 숫자 초기화
        if (levelNumberLbl)
            levelNumberLbl.text = levelNumber.ToString();

        // 레벨 잠김, 또는 강조 처리
        isLockedBtn = IsLocked(levelNumber);
        lockIcon.SetActive(isLockedBtn);

        curLevelImage.SetActive(IsItCurrentLevel(levelNumber));
    }

    internal static bool IsLocked(int levelNumber) {
        if (levelNumber <= 1)
            return false;
        // Level 5 is locked while level 4's score is 0; level 1 and lower are never locked.
        if (LeagueDivisionManager.main.GetScore(levelNumber - 1) == 0)
            return true;
        return false;
    }

    internal static bool IsItCurrentLevel(int levelNumber) {
        // Example: with level 3 scored and level 4 unscored, only level 4 returns true; an
        // unscored level 1 is always current.
        if (LeagueDivisionManager.main.GetScore(levelNumber) == 0)
            if ((levelNumber == 1) || (LeagueDivisionManager.main.GetScore(levelNumber - 1) > 0))
                return true;
        return false;
    }

    private void OnClick() {
        // Clicks are ignored while a UI panel animates or the previous page is protected, which
        // the cursor does during its move.
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
            return;

        if (isLockedBtn)
            return;

        if (sound)
            sound.Play("OnClicked");

        if (ani)
            ani.Play("OnClicked");

        MonoBehaviourAssistant<LeagueDivisionLevelCursor>.main.MoveToPlayLevel(levelNumber);
    }

    // Content animation calls after button is loaded
    public void OnAwakeAnimationFinish() {
        if (stars)
            stars.AwakeTween();
    }

    public IEnumerator GetAnimationNames() {
        yield return "OnAwake";
        yield return "OnClicked";
    }

    public IEnumerator GetSoundNames() {
        yield return "OnClicked";
    }
}
