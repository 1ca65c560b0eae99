/*
 * Button for one Treasure Hunter level. A click selects that level's design through
 * TreasureHunterManager unless the level is cleared or the UI is busy. On each refresh the level
 * counts as cleared when it is recorded as complete, or when it is the current level and was just
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

[RequireComponent(typeof(Button))]
public class TreasureHunterLevelBtn : MonoBehaviour
{
    [SerializeField]
    private Animation openAni;

    public int levelNmber;
    public bool isClearedLevel;

    private Button selectBtn;
    private void Awake()
    {
        openAni.enabled = false;
    }


    // Start is called before the first frame update
    void Start()
    {
        selectBtn = GetComponent<Button>();

        selectBtn.onClick.AddListener(() =>
        {
            if (UIAssistant.ProtectPreviousPage) return;
            if (CPanel.uiAnimation > 0) return;
            if (isClearedLevel) return;

            TreasureHunterManager.main.SelectDesign(levelNmber);
        });
    }
    private void OnEnable()
    {
        ItemCounter.refresh += OnRefresh;
        OnRefresh();
    }

    IEnumerator IHideAnimation()
    {
        // The open animation is enabled one frame after the level is found cleared.
        yield return null;
        openAni.enabled = true;
    }

    private void OnDisable()
    {
        ItemCounter.refresh -= OnRefresh;
        // The animation object stays active for uncleared levels and is hidden for cleared ones.
        openAni.gameObject.SetActive(!isClearedLevel);
    }
    void OnRefresh()
    {
        isClearedLevel = TreasureHunterManager.main.IsCompletedLevel(levelNmber)
        || (TreasureHunterManager.main.isClearLevel && TreasureHunterManager.main.curLevel_Number == levelNmber);

        // The check on openAni.enabled keeps repeated refreshes from starting the coroutine again.
        if (isClearedLevel && !openAni.enabled)
        {
            StartCoroutine(IHideAnimation());
        }
    }
}
