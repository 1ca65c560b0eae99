/*
 * Shows the animated top-panel background that matches the current level's game mode and plays its
 * animations on game events. OnEnable subscribes to score, completion, failure and move-count
 * events, and spawns the background under root if root is empty. OnDisable unsubscribes and
 * destroys the background. Each event handler calls OnPanelEvent.
 */
using UnityEngine;
using Yurowm.GameCore;
using UnityEngine.Events;

public class TopPanelBGDisplayer : MonoBehaviourAssistant<TopPanelBGDisplayer>
{
    [SerializeField] private RectTransform root;
    private MyFieldTopPaneBG spawnedBg;
    private GameObject mGo;
    //LevelMode 에 따른 배경이미지
    [SerializeField] private MyFieldTopPaneBG swapModeBG;
    [SerializeField] private MyFieldTopPaneBG clickModeBG;
    [SerializeField] private MyFieldTopPaneBG chainModeBG;

    void Awake()
    {
        mGo = gameObject;
    }

    void OnEnable()
    {
        Project.onScoreChanged.AddListener(OnScoreChange);
        Project.onLevelComplete.AddListener(OnLevelComplete);
        Project.onLevelFailed.AddListener(OnLevelFailed);
        Project.onMoveCountChange.AddListener(OnMoveCountChange);

        if (root.childCount == 0)
        {
            // Uses the selected level's number when a level is selected, otherwise the player's
            // current level, so the initial 1 is always replaced.
            int target_level_number = 1;
            if (LevelDesign.selected != null)
                target_level_number = LevelDesign.selected.number;
            else
                target_level_number = CurrentUser.main.level;
            CreateLevel(target_level_number);
        }
    }

    void OnDisable()
    {
        Project.onScoreChanged.RemoveListener(OnScoreChange);
        Project.onLevelComplete.RemoveListener(OnLevelComplete);
        Project.onLevelFailed.RemoveListener(OnLevelFailed);
        Project.onMoveCountChange.RemoveListener(OnMoveCountChange);

        // DestroyImmediate removes the child at once, so a re-enable in the same frame sees an
        // empty root and spawns a new background.
        if (spawnedBg)
            DestroyImmediate(spawnedBg.gameObject);
        spawnedBg = null;

    }

    void OnScoreChange()
    { OnPanelEvent(TopPanelEvent.Score); }

    void OnLevelComplete()
    { OnPanelEvent(TopPanelEvent.Complete); }

    void OnLevelFailed()
    { OnPanelEvent(TopPanelEvent.Failed); }

    void OnMoveCountChange()
    { OnPanelEvent(TopPanelEvent.MoveCountChange); }
  

    /// <summary>
    /// Events that arrive while this object is inactive, the background is missing, or an animation
    /// is playing are dropped, not queued.
    /// </summary>
    void OnPanelEvent(TopPanelEvent panelEvent)
    {
        if (!mGo.activeInHierarchy || spawnedBg == null )
            return;

        if (spawnedBg.IsPlaying())
            return;
        spawnedBg.PlayAni(panelEvent);
    }

    /// <summary>
    /// The mode is read from LevelDesign.selected, or with none selected from the numbered level's
    /// design.
    /// </summary>
    void CreateLevel(int target_level_Number)
    {
        MyFieldTopPaneBG spawnBg = swapModeBG;
        LevelDesign design = LevelDesign.selected ?? MonoBehaviourAssistant<LevelAssistant>.main.GetDesign(target_level_Number);
        
        // Any rule type not listed here (or no design) uses the swap-mode background.
        if (design?.type is MatchThreeSwapRule)
            spawnBg = swapModeBG;
        else if(design?.type is MatchClickRule)
            spawnBg = clickModeBG;
        else if (design?.type is MatchChainRule)
            spawnBg = chainModeBG;
        else
            spawnBg = swapModeBG;

        // The prefab must carry MyFieldTopPaneBG. The clone is stretched to fill root and starts
        // with its Awake animation.
        spawnedBg = Instantiate(spawnBg).GetComponent<MyFieldTopPaneBG>();
        
      
        var rt = spawnedBg.myRT;

        rt.SetParent(root);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;
        rt.sizeDelta = root.sizeDelta;
        spawnedBg.PlayAni(TopPanelEvent.Awake);
    }
    
}
