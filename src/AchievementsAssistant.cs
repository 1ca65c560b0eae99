/*
 * Reports Google Play Games achievements for each game mode and opens the achievements screen.
 * Inspector lists pair a threshold with an achievement id for each mode, one set for total stars
 * and one for cleared levels. CheckStarCount and CheckClearLevel pick the lists for
 * LevelAssistant.curMode and unlock every reached entry through Unlock. Every public path first
 * checks ServiceAssistant sign-in, and OpenAchievement starts a login instead when the player is
 * signed out.
 */
using SA.Android.App;
using SA.Android.App.Notification;
using SA.Android.Content;
using SA.Android.GMS.Games;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using UnityEngine;
using Yurowm.GameCore;

public class AchievementsAssistant : MonoBehaviourAssistant<AchievementsAssistant>
{
    private bool isProcess;

    /// <summary>
    /// One threshold: requireCount is compared with the total stars or the current level, and
    /// achievementId is the Play Games id to unlock.
    /// </summary>
    [System.Serializable]
    public class AchievementInfo
    {
        public int requireCount;
        public string achievementId;
    }


    /// <summary>
    /// Threshold lists for each mode. The Blast, Swap and Link lists go with ClickMode, SwapMode
    /// and ChainMode.
    /// </summary>
    public List<AchievementInfo> lStarCuntInBlast;
    public List<AchievementInfo> lStarCountInSwap;
    public List<AchievementInfo> lStarCountInLink;
    public List<AchievementInfo> lClearLevelInBlast;
    public List<AchievementInfo> lClearLevelInSwap;
    public List<AchievementInfo> lClearLevelInLink;

    // achievements
    public void OpenAchievement()
    {
        if(!ServiceAssistant.main.IsGoogleSignIn)
        {
            Debug.Log($" OpenAchievement   isSignin   false ");
            ServiceAssistant.main.GooglePlayLogin();
        }
        else
        {
            // Requests the achievements intent, launches it through a proxy activity, and finishes
            // the proxy when that screen returns a result. A failed request only logs the error.
            AN_Games.GetAchievementsClient().GetAchievementsIntent(
           (result) =>
           {
               if (result.IsSucceeded)
               {
                   AN_Intent intent = result.Intent;
                   AN_ProxyActivity proxy = new AN_ProxyActivity();
                   proxy.StartActivityForResult(intent, (intentResult) =>
                   {
                       proxy.Finish();
                       Debug.Log($" OpenAchievement Success ");
                   });
               }
               else
               {
                   Debug.Log("Failed to Get Achievements Intent " + result.Error.FullMessage);
               }
           });
        }
       
    }

    /// <summary>
    /// Unlock and Increment do nothing while the player is signed out.
    /// </summary>
    private void Unlock(string achievementId)
    {
        if (!ServiceAssistant.main.IsGoogleSignIn) return;

        AN_Games.GetAchievementsClient().Unlock(achievementId);

    }

    private void Increment(string achievementId, int numSteps)
    {
        if (!ServiceAssistant.main.IsGoogleSignIn) return;

        AN_Games.GetAchievementsClient().Increment(achievementId, numSteps);

    }
    
    /// <summary>
    /// Sums collectStars over every episode of the current mode and unlocks each achievement whose
    /// requireCount is at most that sum. Example: 45 stars with thresholds 30 and 50 unlocks only
    /// the first. Achievements already reached are sent again on each call, and a mode outside the
    /// three cases leaves both lists null, so nothing happens.
    /// </summary>
    public void CheckStarCount()
    {
        if (!ServiceAssistant.main.IsGoogleSignIn) return;

        List<EpisodeInfo> lEpisodeInfo = null;
        List<AchievementInfo> lAchievementInfo = null;

        switch (LevelAssistant.curMode)
        {
            case LevelAssistant.MyLevelMode.ClickMode:
                lEpisodeInfo = LevelMapAssistant.main.lepisodeInfos[LevelAssistant.MyLevelMode.ClickMode];
                lAchievementInfo = lStarCuntInBlast;
                break;
            case LevelAssistant.MyLevelMode.SwapMode:
                lEpisodeInfo = LevelMapAssistant.main.lepisodeInfos[LevelAssistant.MyLevelMode.SwapMode];
                lAchievementInfo = lStarCountInSwap;
                break;
            case LevelAssistant.MyLevelMode.ChainMode:
                lEpisodeInfo = LevelMapAssistant.main.lepisodeInfos[LevelAssistant.MyLevelMode.ChainMode];
                lAchievementInfo = lStarCountInLink;
                break;
        }
        if (lEpisodeInfo != null && lAchievementInfo != null)
        {
            int totalCount = lEpisodeInfo.Sum(x => x.collectStars);
            for (int i = 0; i < lAchievementInfo.Count; i++)
            {
                if (lAchievementInfo[i].requireCount <= totalCount)
                {
                    Unlock(lAchievementInfo[i].achievementId);
                }
            }
        }
    }

    /// <summary>
    /// Unlocks each achievement whose requireCount is strictly below CurrentUser.main.level. With
    /// requireCount 10, level 11 unlocks it and level 10 does not, unlike the at-most test in
    /// CheckStarCount.
    /// </summary>
    public void CheckClearLevel()
    {
        if (!ServiceAssistant.main.IsGoogleSignIn) return;

        List<AchievementInfo> lAchievementInfo = null;

        switch (LevelAssistant.curMode)
        {
            case LevelAssistant.MyLevelMode.ClickMode:

                lAchievementInfo = lClearLevelInBlast;
                break;
            case LevelAssistant.MyLevelMode.SwapMode:
                lAchievementInfo = lClearLevelInSwap;
                break;
            case LevelAssistant.MyLevelMode.ChainMode:
                lAchievementInfo = lClearLevelInLink;
                break;
        }
        if (lAchievementInfo != null)
        {

            int clevel = CurrentUser.main.level;
            for (int i = 0; i < lAchievementInfo.Count; i++)
            {
                if (lAchievementInfo[i].requireCount < clevel)
                {
                    Unlock(lAchievementInfo[i].achievementId);
                }
            }
        }
    }

}
