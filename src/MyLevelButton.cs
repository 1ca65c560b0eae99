/*
 * One level button on a map floor. SetInfo either parks the button (hidden, unsubscribed, level
 * -10) or binds it to a level and to the displayer's OnRefresh. Refresh then picks the locked,
 * current or played look from the user's scores and fills in the stars and number. Friends at that
 * level appear through an avatar group made on first need. A click selects the level only when it
 * is unlocked.
 */
using UnityEngine;
using TMPro;
using System.Linq;
using Yurowm.GameCore;
public class MyLevelButton : MonoBehaviour
{
    public int level_Num;

    public MyScoreStarFromMemory stars;
    public TextMeshProUGUI levelNumber;
    public TextMeshProUGUI levelNumber2;
    [SerializeField] GameObject root;
    [SerializeField] GameObject curBtnRoot;
    [SerializeField] GameObject btnRoot;
    [SerializeField] GameObject lockedBtnRoot;

    public Transform mTrans;
    [SerializeField] MyLevelMapAvatars mAvataPrefab;
    public GameObject visualRoot;
    bool isActivate;
    MyLevelMapDisplayer mapDisplayer;
    bool isCanCharacterPos = false;
    bool isActivePosition = false;

    MyLevelMapAvatars levelMapAvatar;

    /// <summary>
    /// Unsubscribing here stops the displayer's event from calling into a destroyed button.
    /// </summary>
    void OnDestroy()
    {
        if (mapDisplayer) mapDisplayer.OnRefresh -= Refresh;
    }

    void Initialize()
    {
        if (stars)
        {
            stars.level = level_Num;
            stars.Resresh();
        }

        if (stars) { stars.mGo.SetActive(true); }



        if (levelNumber) levelNumber.text = level_Num.ToString();
        if (levelNumber2) levelNumber2.text = level_Num.ToString();
    }
    bool IsLocked(int level)
    {
        // A level is locked when the previous level scores 0; level 1 is never locked. For
        // example, level 5 with score(4) = 0 is locked.
        return level > 1 && CurrentUser.main.GetScore(level - 1) == 0;
    }

    bool IsItCurrentLevel(int level)
    {
        // The current level is the first unscored one after a scored level. Score(5) = 0 with
        // score(4) > 0 makes 5 current; level 1 is current while it is unscored.
        return CurrentUser.main.GetScore(level) == 0 && (level == 1 || CurrentUser.main.GetScore(level - 1) > 0);
    }

    void DeleteAvata() 
    {
        if(levelMapAvatar) 
        {
            Destroy(levelMapAvatar.mGo);
            levelMapAvatar = null;
        }
    }
    void Refresh()
    {
        if (IsLocked(level_Num))
        {
            MakeAvata();
            isActivate = false;
            curBtnRoot.SetActive(false);
            btnRoot.SetActive(false);
            lockedBtnRoot.SetActive(true);
            // A locked button still lets CharacterPosBtn pass once the user's level has reached
            // it.
            isCanCharacterPos = (CurrentUser.main.level >= level_Num);
        }
        else
        {
            if (IsItCurrentLevel(level_Num))
            {
                MakeAvata();
                curBtnRoot.SetActive(true);
                btnRoot.SetActive(false);
            }
            else
            {
                MakeAvata();
                curBtnRoot.SetActive(false);
                btnRoot.SetActive(true);
            }
            lockedBtnRoot.SetActive(false);
            isActivate = true;
            isCanCharacterPos = true;
            Initialize();
        }
    }

    public void SetInfo(MyLevelMapDisplayer mapDisplayer, bool isActivePosition, int levelNum = 0)
    {
        this.mapDisplayer = mapDisplayer;
        this.isActivePosition = isActivePosition;
        visualRoot.SetActive(isActivePosition);
        if (!isActivePosition)
        {
            DeleteAvata();
            mapDisplayer.OnRefresh -= Refresh;
            isActivate = false;
            level_Num = -10;
            return;
        }
        
        // Removing before adding keeps a reused button from subscribing twice.
        mapDisplayer.OnRefresh -= Refresh;
        mapDisplayer.OnRefresh += Refresh;

        level_Num = levelNum;

        Refresh();
    }

    void MakeAvata()
    {
        // These are the online players whose level equals this button's. With none, nothing is
        // made or changed.
        var friends = MonoBehaviourAssistant<Online>.main.players.Where(p => p.level == level_Num).Cast<User>().ToList();
        if(friends.Count > 0)
        {
            if(!levelMapAvatar)
            {
                // The avatar group is made once and then reused; later calls only pass new IDs.
                levelMapAvatar = Instantiate(mAvataPrefab).GetComponent<MyLevelMapAvatars>();
                levelMapAvatar.transform.SetParent(mTrans);
                levelMapAvatar.transform.Reset();
            }

            levelMapAvatar.Set(friends.Select(x => x.facebookID).ToArray());
        }
        
    }

    public void OnButtonClicked()
    {
        if (isActivate) LevelAssistant.SelectDesign(level_Num);
        CharacterPosBtn();
    }

   
    public void CharacterPosBtn()
    {
        if(!isCanCharacterPos)return;
    }
}
