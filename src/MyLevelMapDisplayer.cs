using System.Collections.Generic;
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using System.Linq;
using Yurowm.GameCore;

/// <summary>
/// Feeds floors to the scroller in reverse order: data index 0 is the "coming soon" cell at the top
/// and the last index is floor 0.
/// </summary>
public class MyLevelMapDisplayer : MonoBehaviour, IEnhancedScrollerDelegate
{
    public static MyLevelMapDisplayer main;

    public EnhancedScroller masterScroller;
    public EnhancedScrollerCellView LevelbtnGroupPrefab;

    [SerializeField] int MiniumOffset = 4;
    [SerializeField] int floorNumber = 8;
    [SerializeField] float height = 256;

    public int focuseFloorIndex;
    bool isStarted;
    int floorCount;

    public System.Action OnRefresh = delegate () { };


    readonly int inviteCharaterNum = 2;
    List<MyInviteCharacter> lInviteCharacter = new List<MyInviteCharacter>();

    public Transform mTrans;
    List<int> inviteCharacterFloor = new List<int>();

    bool isInitalInviteCharacter;
    public bool isNextLevelPlay;
    void Awake()
    {
        main = this;
        Debug.Log("Screen.height   "+ Screen.height);
        // Needs MyLevelMapManager.main to be set before this Awake runs.
        floorCount = MyLevelMapManager.main.lFloorInfo.Count;
    }

    void Start()
    {
        for (int i = 0; i < inviteCharaterNum; i++)
        {
            Transform trans = MonoBehaviourAssistant<MyGameAssistant>.main.GetItemInstance("inviteCharacter");
            trans.SetParent(mTrans);
            trans.gameObject.SetActive(false);
            lInviteCharacter.Add(trans.GetComponent<MyInviteCharacter>());
        }

        masterScroller.scrollerSnapped += OnSnaped;
        masterScroller.Delegate = this;
        masterScroller.ReloadData(0f);
        isStarted = true;
        // OnEnable returns early before Start, so it is called again here once the scroller is
        // ready.
        OnEnable();

        ItemCounter.refresh += Refresh;
    }

    void Refresh()
    {
        if (!isInitalInviteCharacter)
        {
            if (Online.main.mode == FacebookMode.Online)
            {
                // Runs only once, in Online mode, and gives each invite character a different
                // random friend.
                isInitalInviteCharacter = true;
                List<string> fIDs = Online.main.FriendList.Select(x => x.facebookID).ToList();
                for(int i = 0; i < lInviteCharacter.Count; i ++)
                {
                    if(fIDs.Count <= 0)break;

                    string friendID = fIDs.GetRandom<string>();
                    lInviteCharacter[i].SetInfo(friendID);
                    fIDs.Remove(friendID );
                }
            }
        }
    }

    public MyInviteCharacter GetInviteCharacter(int floorIndex)
    {
        if (!inviteCharacterFloor.Contains(floorIndex)) return null;
        for (int i = 0; i < lInviteCharacter.Count; i++)
            if (!lInviteCharacter[i].mGo.activeSelf) return lInviteCharacter[i];

        return null;
    }



    /// <summary>
    /// This is called by the scroller when the snapping has finished
    /// </summary>
    /// <param name="scroller"></param>
    /// <param name="cellIndex"></param>
    /// <param name="dataIndex"></param>
    /// <param name="cellView"></param>
    void OnSnaped(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        focuseFloorIndex = cellIndex;
        Debug.Log("  cellIndex  " + cellIndex + "  dataIndex " + dataIndex);
    }

    void OnEnable()
    {
        if (!isStarted) return;
        int floor;
        if (LevelDesign.selected == null)
        {
            floor = MyLevelMapManager.main.GetFloorIndex(CurrentUser.main.level, false);
            focuseFloorIndex = GerForcusedFloor(CurrentUser.main.level);
        }
        else
        {
            // After a win with isNextLevelPlay, the map focuses on the next level; the flag is
            // cleared at the end.
            floor = MyLevelMapManager.main.GetFloorIndex(LevelDesign.selected.number + (isNextLevelPlay ? 1 : 0), false);
            focuseFloorIndex = GerForcusedFloor(LevelDesign.selected.number + (isNextLevelPlay ? 1 : 0));
        }

        masterScroller.JumpToDataIndex(focuseFloorIndex, 0, 0f, false, EnhancedScroller.TweenType.immediate);


        // Loads the mode's levels on the map; the buttons and the star gauge refresh again once they are in.
        int lastFloor = floorCount - 1;
        MonoBehaviourAssistant<LevelAssistant>.main.LoadEpisodeLevel(1, MyLevelMapManager.main.lFloorInfo[lastFloor].startlevelNumber + MyLevelMapManager.main.lFloorInfo[lastFloor].activeGateIndex.Length - 1, () => { OnRefresh(); SpawnEpisodeNodes(); CollectStarRewardManager.main.CheckCollectStar(() => { }); });

        inviteCharacterFloor.Clear();
        // The floor is kept in 2..floorCount-2, so the invite floors either side (floor-1, floor+1)
        // stay inside the list.
        floor = Mathf.Max(2, floor);
        floor = Mathf.Min(floorCount - 2, floor);
        inviteCharacterFloor.Add(floor - 1);
        if (floor + 1 < floorCount) inviteCharacterFloor.Add(floor + 1);

        OnRefresh();
        isNextLevelPlay = false;
    }

    void OnDisable()
    {
        inviteCharacterFloor.Clear();
    }

    void OnDestroy()
    {
        ItemCounter.refresh -= Refresh;
    }

    public int GerForcusedFloor(int levelNumber)
    {
        int floor = 0;

        floor = MyLevelMapManager.main.GetFloorIndex(levelNumber, true);


        floor -= MiniumOffset; // 스크롤 건너 뛰기 방지
        floor = Mathf.Max(floor, 0);

        // Keeps at least four floors below the focused one; with fewer than four floors this goes
        // negative.
        floor = Mathf.Min(floor, floorCount - 4);

        Debug.Log("GerForcusedFloor " + floor);
        return floor;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // One extra cell for the "coming soon" row.
        return floorCount + 1;
    }
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {

        // The top cell is twice as tall.
        if (dataIndex == 0) return 2f * height;
        else return height;
    }


    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        MyLevelButtonGroup cellView = scroller.GetCellView(LevelbtnGroupPrefab) as MyLevelButtonGroup;
        cellView.name = "Master Cell " + dataIndex.ToString();

        // Data index d maps to floor floorCount-d; d = 0 gives floorCount, the "coming soon"
        // cell, which passes floor 0 only as a placeholder.
        int floor = floorCount - dataIndex;
        floor = Mathf.Max(floor, 0);
        floor = Mathf.Min(floor, floorCount);

        if (floor >= floorCount)
        {
            cellView.SetData(this, MyLevelMapManager.main.lFloorInfo[0], true, floor);
        }
        else
        {
            cellView.SetData(this, MyLevelMapManager.main.lFloorInfo[floor], false, floor);
        }
        return cellView;
    }

    public void JumpToLevel(int level)
    {
        // Stops a running jump before a new one starts.
        masterScroller.StopAllCoroutines();
        focuseFloorIndex = GerForcusedFloor(level);
        masterScroller.JumpToDataIndex(focuseFloorIndex, 0, 0f, false, EnhancedScroller.TweenType.easeOutCubic, 0.5f, null, EnhancedScroller.LoopJumpDirectionEnum.Down);
    }

    /// <summary>
    /// Scrolls the map to the floor of the level, with a tween when isTween, then calls onDone.
    /// </summary>
    public void JumpToLevel(int level, System.Action onDone, bool isTween)
    {
        masterScroller.StopAllCoroutines();
        focuseFloorIndex = GerForcusedFloor(level);
        masterScroller.JumpToDataIndex(focuseFloorIndex, 0, 0f, false, isTween ? EnhancedScroller.TweenType.easeOutCubic : EnhancedScroller.TweenType.immediate, isTween ? 0.5f : 0f, onDone);
    }

    /// <summary>
    /// The camera that draws the map.
    /// </summary>
    public static Camera mapCamera
    {
        get { return Camera.main; }
    }

    [SerializeField] Transform episodeNodesRoot;
    [SerializeField] float episodeNodeSpacing = 2f;

    /// <summary>
    /// The episode map: a node for each loaded level of the mode, made from the button of its state
    /// (locked, current or played), one above the other.
    /// </summary>
    void SpawnEpisodeNodes()
    {
        if (!episodeNodesRoot) return;
        episodeNodesRoot.DestroyChilds();
        foreach (int level in MonoBehaviourAssistant<LevelAssistant>.main.designs.Keys.OrderBy(x => x))
        {
            LevelButtonType type = LevelButton.IsLocked(level) ? LevelButtonType.LevelButtonLocked
                : LevelButton.IsItCurrentLevel(level) ? LevelButtonType.LevelButtonCurrent : LevelButtonType.LevelButton;
            Transform node = MonoBehaviourAssistant<MyGameAssistant>.main.GetLevelBtn(type);
            node.name = "Node" + level;
            node.SetParent(episodeNodesRoot, false);
            node.localPosition = new Vector3(0f, level * episodeNodeSpacing, 0f);
            LevelButton button = node.GetComponent<LevelButton>();
            button.level = level;
            button.Initialize(0.1f * level);
        }
        EpisodeCurLevelCursor.main.SetCursor(LevelAssistant.LastEpisodeLevel, false);
        SpawnGiftBoxes();
    }

    [SerializeField] LongTimeNoSeeGiftIBoxOnMap giftBoxPrefab;
    [SerializeField] int[] giftBoxLevels = new int[0];
    readonly string ConsumedGiftBoxSaveKey = "consumedGiftBoxes";
    List<int> consumedGiftBoxes = new List<int>();

    /// <summary>
    /// A gift box beside the node of each of its levels, but for the boxes taken before; each box
    /// gets its order, by which it is reported taken.
    /// </summary>
    void SpawnGiftBoxes()
    {
        if (!giftBoxPrefab) return;
        if (!CurrentUser.main.TryGetValue(ConsumedGiftBoxSaveKey, out consumedGiftBoxes))
            consumedGiftBoxes = new List<int>();
        for (int i = 0; i < giftBoxLevels.Length; i++)
        {
            if (consumedGiftBoxes.Contains(i)) continue;
            LongTimeNoSeeGiftIBoxOnMap box = Instantiate(giftBoxPrefab, episodeNodesRoot);
            box.name = "GiftBox" + i;
            box.transform.localPosition = new Vector3(episodeNodeSpacing, giftBoxLevels[i] * episodeNodeSpacing, 0f);
            box.SetIndex(this, i);
        }
    }

    /// <summary>
    /// Records the gift box of that order as taken, and saves it, so the map offers it no more;
    /// the box is disabled so that it takes no more taps while it opens (its coroutine runs on).
    /// </summary>
    public void ConsumeGiftBox(LongTimeNoSeeGiftIBoxOnMap box)
    {
        box.enabled = false;
        consumedGiftBoxes.Add(box.order);
        CurrentUser.main.SaveValue(true, ConsumedGiftBoxSaveKey, consumedGiftBoxes);
    }

    public int GetForcusedFloorLevel()
    {
        return MyLevelMapManager.main.GetLevelNumberAtFloor(focuseFloorIndex);
    }
}
