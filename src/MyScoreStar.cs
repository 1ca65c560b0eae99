/*
 * Reveals up to three star objects one after another, and lights each one only if the score
 * reaches its threshold. Awake hides all three stars and builds the shared delay. Each enable
 * starts IDelay, which waits while CPanel.uiAnimation is above zero and then pauses before setting
 * each star from GetStar. GetStar compares the running session's design thresholds with the
 * session score when fromCurrentScore is true. Otherwise it uses the selected level's thresholds
 * and the user's stored score for that level number.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyScoreStar : MonoBehaviour {
    
    /// <summary>
    /// Scratch result that GetStar overwrites on every call; nothing else reads it.
    /// </summary>
    private bool filled;
    
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    /// <summary>
    /// Picks the score source in GetStar: true means the live session, false means the selected
    /// level's saved best.
    /// </summary>
    public bool fromCurrentScore = true;
    
    [SerializeField]
    private float intervalTime = 0.7f;

    /// <summary>
    /// Built once in Awake from intervalTime, so a later change to intervalTime does not change the
    /// pacing.
    /// </summary>
    private WaitForSeconds starDelay;

    private void Awake()
    {
        HideStars();
        starDelay = new WaitForSeconds(intervalTime);
    }
    

    private void OnEnable()
    {
        StartCoroutine(IDelay());        
    }

    /// <summary>
    /// Stars are hidden only in Awake, so on a second enable the stars from the previous run stay
    /// visible until each is set again here.
    /// </summary>
    System.Collections.IEnumerator IDelay()
    {
        while (CPanel.uiAnimation > 0)
        {
            yield return null;
        }        
        yield return starDelay;
        star1.SetActive( GetStar(StarType.First));
        yield return starDelay;
        star2.SetActive(GetStar(StarType.Second));
        yield return starDelay;
        star3.SetActive(GetStar(StarType.Third));
    }
    
    #region Method
    private void HideStars()
    {
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);        
    }
    private bool GetStar(StarType star)
    {
        float goalScore = 0;
        this.filled = false;
        if (this.fromCurrentScore)
        {
            switch (star)
            {
                case StarType.First:                  
                    {                        
                        goalScore = SessionInfo.current.design.firstStarScore;
                        break;
                    }
                case StarType.Second:
                    {
                        goalScore = SessionInfo.current.design.secondStarScore;
                        break;
                    }
                case StarType.Third:
                    {
                        goalScore = SessionInfo.current.design.thirdStarScore;
                        break;
                    }
                // An unknown star type keeps a goal of 0, so it counts as filled for any score of
                // 0 or more.
                default:
                    {
                        break;
                    }
            }
            // The comparison is inclusive: with firstStarScore 1000 and a score of 1000, the first
            // star is filled.
            this.filled = goalScore <= SessionInfo.current.GetScore();
        }
        else
        {
            switch (star)
            {
                case StarType.First:
                    {
                        goalScore = LevelDesign.selected.firstStarScore;
                        break;
                    }
                case StarType.Second:
                    {
                        goalScore = LevelDesign.selected.secondStarScore;
                        break;
                    }
                case StarType.Third:
                    {
                        goalScore = LevelDesign.selected.thirdStarScore;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            filled = goalScore <= CurrentUser.main.GetScore(LevelDesign.selected.number);
        }
        return filled;
    }
    #endregion

}
