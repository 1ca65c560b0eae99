/*
 * Shows its Image only when a score reaches the threshold for one star, checked again on each
 * enable. fromCurrentScore chooses the source. When it is on, the check uses the running session's
 * score, or DailyMissionGoal.count in daily mission mode. When it is off, it uses the score
 * CurrentUser holds for the selected level.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

[RequireComponent(typeof(Image))]
public class StarImageActivator : MonoBehaviour
{
    public bool fromCurrentScore = true;

    public StarType starType;

    Image image;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    void OnEnable()
    {
        image.enabled = GetStar(starType);
    }

    bool GetStar(StarType star)
    {
        float threshold = 0;

        if (fromCurrentScore)
        {
            switch (star)
            {
                case StarType.First:
                    threshold = SessionInfo.current.design.firstStarScore;
                    break;
                case StarType.Second:
                    threshold = SessionInfo.current.design.secondStarScore;
                    break;
                case StarType.Third:
                    threshold = SessionInfo.current.design.thirdStarScore;
                    break;
            }

            // The comparison includes equality: with a third-star threshold of 3000, a score of
            // exactly 3000 shows the star and 2999 hides it.
            return threshold <= (LevelAssistant.curMode == LevelAssistant.MyLevelMode.DailyMission ? DailyMissionGoal.count : SessionInfo.current.GetScore());
        }
        else
        {
            switch (star)
            {
                case StarType.First:
                    threshold = LevelDesign.selected.firstStarScore;
                    break;
                case StarType.Second:
                    threshold = LevelDesign.selected.secondStarScore;
                    break;
                case StarType.Third:
                    threshold = LevelDesign.selected.thirdStarScore;
                    break;
            }

            return threshold <= CurrentUser.main.GetScore(LevelDesign.selected.number);
        }
    }
}
