/*
 * A scroller cell that shows one episode. SetInfo replaces the icon under the background image,
 * picks the background sprite and whether clicks count from the episode's mode, and fills in the
 * star count, the star gauge and the level range. A click that the mode allows asks the shared
 * EpisodeInfoScrollview to focus the level map on the stored episode.
 */
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;

public class EpisodeScrollViewItem : EnhancedScrollerCellView {
    [SerializeField] Image bgImage;
    [SerializeField] TextMeshProUGUI collectStarLbl;
    [SerializeField] TextMeshProUGUI mapNumber;
    [SerializeField] Button btn;
    [SerializeField] Slider starSlider;

    EpisodeInfo episode;
    Transform bgImageTrans;
    bool canClick;
    GameObject spawnedIcon;
    void Awake()
    {
        btn.onClick.AddListener(OnClicked);
        bgImageTrans = bgImage.transform;
    }

    public void SetInfo(EpisodeInfo episode, int episodeIndex)
    {
        // The scroller reuses cells, so the previous episode's icon is destroyed before a new one
        // is made from this episode's prefab.
        if(spawnedIcon) 
        {
            Destroy(spawnedIcon);
        }
        spawnedIcon = null;

        spawnedIcon = Instantiate(episode.iconPrefab);
        Transform t= spawnedIcon.transform;
        t.SetParent(bgImageTrans);
        t.Reset();

        this.episode = episode;

        // Only the three listed modes set canClick; any other mode keeps the value from the
        // previous SetInfo.
        switch(episode.mode)
        {
            case EpisodeInfo.Mode.Locked:
                canClick = false;
                bgImage.sprite = EpisodeInfoScrollview.main.lockedSprite;
                break;
            case EpisodeInfo.Mode.Current:
                canClick = true;
                bgImage.sprite = EpisodeInfoScrollview.main.curSprite;
                break;
            case EpisodeInfo.Mode.Cleared:
                canClick = true;
                bgImage.sprite = EpisodeInfoScrollview.main.clearedSprite;
                break;
        }
        // Each level is worth three stars. For example, 10 levels with 18 stars collected show
        // "18/30" and a gauge at 0.6. The 1f factor below makes this float division.
        int maxStars = episode.levelCount * 3;


        collectStarLbl.text = string.Format("{0}/{1}",episode.collectStars, maxStars);
        starSlider.value = (1f * episode.collectStars) / maxStars;
        mapNumber.text = string.Format("{0} ~ {1}", episode.startLevelNumber, episode.endLevelNumber);
    }

    void OnClicked()
    {
        if (!canClick) return;
        AudioAssistant.Shot("UIButton");


        EpisodeInfoScrollview.main.ForcuseLevelMap(episode);
    }
}
