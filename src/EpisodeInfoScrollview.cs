/*
 * Drives a recycled list of episodes for the current episode mode, acting as the
 * EnhancedScroller's delegate so the scroller asks it for the cell count, a fixed cell size and
 * filled cells. The list runs in reverse: data index 0 holds the last episode, and GetCellView
 * maps each data index back with Count - 1 - dataIndex. Each time the view is enabled it re-reads
 * the episode count, refreshes group state and jumps to the focused episode. Tapping an episode
 * asks the map displayer to jump to that episode's first level, and only one jump may run at a
 * time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;

public class EpisodeInfoScrollview : MonoBehaviour, IEnhancedScrollerDelegate
{
    /// <summary>
    /// Each Awake overwrites this, so it holds the last instance that awoke; other code reaches the
    /// list through it.
    /// </summary>
    public static EpisodeInfoScrollview main;
    public EnhancedScroller enhancedScroller;
    [SerializeField]
    MyLevelMapDisplayer mmDisplayer;

    public Sprite lockedSprite;
    public Sprite clearedSprite;
    public Sprite curSprite;
    [SerializeField]
    EnhancedScrollerCellView eViewItemPrefab;

    bool isStarted;

    int itemCount;

    public float viewItemSize = 170f;
    public int curEpisodeScrollViewIndex;
    private bool isLoading;

    void Awake()
    {
        main = this;
        enhancedScroller.Delegate = this;
    }
    void Start()
    {
        isStarted = true;
        // Unity runs the first OnEnable before Start, while isStarted is still false, so that call
        // returns early and Start repeats it here.
        OnEnable();
        
    }

    void OnEnable()
    {
        if (isStarted==false)
        {
            return;
        }
        // Cached because GetNumberOfCells and GetCellView read it during the reload that follows.
        itemCount = LevelMapAssistant.main.lepisodeInfos[LevelAssistant.curEpisodeMode].Count;
        LevelMapAssistant.main.UpdateEpisodeGroupState();
        JumpToFocusedEpisode();
    }

    private void OnDisable()
    {
        enhancedScroller.ClearAll();
        // A jump cut short by leaving the page never calls back.
        isLoading = false;
    }

    void JumpToFocusedEpisode()
    {
        // With 5 episodes and focusedEpisodeIndex 1, the data index is (5 - 1) - 1 = 3, which
        // GetCellView maps back to episode 4 - 3 = 1.
        curEpisodeScrollViewIndex =
            (LevelMapAssistant.main.lepisodeInfos[LevelAssistant.curEpisodeMode].Count - 1) - LevelMapAssistant.main.focusedEpisodeIndex;
        // Reloading first makes the scroller pick up the new itemCount before the jump.
        enhancedScroller.ReloadData(0);
        enhancedScroller.JumpToDataIndex(curEpisodeScrollViewIndex);
    }


    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        
        EpisodeScrollViewItem cellView = enhancedScroller.GetCellView(eViewItemPrefab)
            as EpisodeScrollViewItem;

        cellView.name = "Cell " + dataIndex.ToString();


        // Reverses the data order; the two clamps keep an out-of-range dataIndex on the first or
        // last episode.
        var episodeIndex = (itemCount - 1) - dataIndex;
        episodeIndex = Mathf.Max(episodeIndex, 0);
        episodeIndex = Mathf.Min(episodeIndex, itemCount-1);

        cellView.SetInfo(LevelMapAssistant.main.lepisodeInfos[LevelAssistant.curEpisodeMode][episodeIndex], episodeIndex);
        return cellView;

    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {

        return viewItemSize; 
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return itemCount;
    }





    /// <summary>
    /// isLoading blocks further taps until the displayer calls back; OnDisable also clears it.
    /// </summary>
    public void ForcuseLevelMap(EpisodeInfo episode)
    {
        if (isLoading)
        {
            return;
        }
        isLoading = true;
       
        mmDisplayer.JumpToLevel(episode.startLevelNumber,()=> { isLoading = false; }, true);
    }


}
