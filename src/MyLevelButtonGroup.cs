/*
 * A scroller cell for one map floor. SetData parks every button, then either shows "coming soon"
 * for the end cell or binds the buttons named in the floor's active gate indices to consecutive
 * level numbers. OnRefresh runs from SetData and from the displayer's event. It claims a free
 * invite figure for this floor once and stands it on a random hidden button. Start shows one
 * background, picked at random.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;
using System.Linq;
using Yurowm.GameCore;

public class MyLevelButtonGroup : EnhancedScrollerCellView
{
    MyLevelMapDisplayer mapDisplayer;

    [SerializeField] GameObject commingSoon;
    [SerializeField] MyLevelButton[] lBtns;
    FloorInfo data;
    int scrollviewIndex;
    [SerializeField] GameObject[] bgs;



    MyInviteCharacter inviteCharacter;


    void Start()
    {
        GameObject shownBg = bgs.GetRandom();
        for (int i = 0; i < bgs.Length; i++)
        {
            bgs[i].SetActive(shownBg == bgs[i]);
        }

        // Only subscribes if SetData has already run before Start; otherwise mapDisplayer is still null
        // here.
        if(mapDisplayer) mapDisplayer.OnRefresh += OnRefresh;
    }


    public void SetData(MyLevelMapDisplayer mapDisplayer,  FloorInfo data, bool isEnd, int scrollviewIndex)
    {
        this.mapDisplayer = mapDisplayer;
        this.data = data;
        this.scrollviewIndex = scrollviewIndex;
        int i;

        for (i = 0; i < lBtns.Length; i++)
        {
            lBtns[i].SetInfo(mapDisplayer, false); // this is a reset.
        }
        

        if (isEnd)
        {
            commingSoon.SetActive(true);
            return;
        }
        else
        {
            Debug.Log(name + "  SetData " + scrollviewIndex + "    "+ data.activeGateIndex[0]);

            commingSoon.SetActive(false);

            // Gate indices are matched in ascending order. For example, gates {1,3,4} with start
            // level 20 bind buttons 1, 3 and 4 to levels 20, 21 and 22. A gate that is out of
            // range, or not above the previous match, binds nothing.
            int activeBtnIndex = 0;
            for (i = 0; i < data.activeGateIndex.Length; i++)
            {
                for (int j = activeBtnIndex; j < lBtns.Length; j++) {
                    if (j == data.activeGateIndex[i])
                    {
                        lBtns[j].SetInfo(mapDisplayer, true, data.startlevelNumber + i);
                        activeBtnIndex = j + 1;
                        break;
                    }
                }
            }

            
        }
        OnRefresh();
        
    }

    void OnDisable()
    {
        inviteCharacter = null;
    }

    void OnDestroy()
    {
        if (mapDisplayer) mapDisplayer.OnRefresh -= OnRefresh;
    }

    void OnRefresh()
    {
        // A cell that already holds a figure keeps it. OnDisable drops the reference, so a reused
        // cell can claim a figure again.
        if (inviteCharacter)  return;

        inviteCharacter = mapDisplayer.GetInviteCharacter(scrollviewIndex);

        if (inviteCharacter)
        {
            MyLevelButton btn = this.lBtns.Where(x => !x.visualRoot.activeSelf).GetRandom();

            if(btn)
            {
                inviteCharacter.mTrans.SetParent(btn.mTrans);
                inviteCharacter.mTrans.Reset();
                inviteCharacter.mGo.SetActive(true);
            }
        }
    }

    
}
