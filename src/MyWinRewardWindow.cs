/*
 * Win window that reveals earned stars one by one, then flies the pending coin reward and plays
 * the win sound. Each enable runs IProcess. It waits for CPanel.uiAnimation to reach zero, runs
 * IStarEffect, then runs IRewardCoinEmitt, which launches a coin effect for
 * MyWinRewardManager.main.rewardcoin, zeroes that count and waits for the effect's completion
 * callback. OnDisable hides the stars and credits any reward still pending straight to the user,
 * then saves online state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Yurowm.GameCore;
using DG.Tweening;

public class MyWinRewardWindow : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI coinLbl;
    
    [SerializeField]
    private int rewardPerStar = 100;
        
    /// <summary>
    /// Scratch result that GetStar overwrites on every call.
    /// </summary>
    private bool filled;

    public GameObject star1;
    public GameObject star2;
    public GameObject star3;

    [SerializeField]
    private float intervalTime = 0.7f;
    [SerializeField]
    private string winner = "Winner";
    [SerializeField]
    private float lblTweenTime = 0.2f;

    private Transform coinLblTrans;
    /// <summary>
    /// Built once in Awake from intervalTime and shared by the three star steps.
    /// </summary>
    private WaitForSeconds starDelay;




    private void Awake()
    {
        // Must run before coinLblTrans is assigned below, because that still-null field is what
        // keeps this call from paying out.
        OnDisable();
        starDelay = new WaitForSeconds(intervalTime);

        coinLblTrans = coinLbl.transform;
    }

    private void OnEnable()
    {
        StartCoroutine(IProcess());      
    }

    private void OnDisable()
    {
        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);        
        // Coins that have not flown yet when the window is left are paid at once (not in the call from
        // Awake, before the window has shown).
        if (coinLblTrans && MyWinRewardManager.main.rewardcoin > 0)
        {
            CurrentUser.main[ItemID.coin] += MyWinRewardManager.main.rewardcoin;
            MyWinRewardManager.main.rewardcoin = 0;
            Online.main.Save();
            ItemCounter.RefreshAll();
        }
    }

    private bool GetStar(StarType star)
    {
        float goalScore = 0;
        this.filled = false;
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
            default:
                {
                    break;
                }
        }
        // In DailyMission mode the stars compare against DailyMissionGoal.count instead of the
        // session score. For example, a thirdStarScore of 5000 against a value of 4999 leaves the
        // third star hidden.
        int sessionScore = LevelAssistant.curMode == LevelAssistant.MyLevelMode.DailyMission ? DailyMissionGoal.count : SessionInfo.current.GetScore();
        this.filled = goalScore <= sessionScore;
        return filled;
    }

    IEnumerator IProcess()
    {
        while (CPanel.uiAnimation > 0)
        {
            yield return null;
        }
        yield return StartCoroutine(IStarEffect());
        yield return StartCoroutine(IRewardCoinEmitt());
        // Plays after the coin effect completes, or right after the stars when there was no
        // reward.
        AudioAssistant.Shot(winner);
    }

    private IEnumerator IStarEffect()
    {
        yield return starDelay;

        star1.SetActive( GetStar(StarType.First));
        yield return starDelay;
        star2.SetActive(GetStar(StarType.Second));
        yield return starDelay;
        star3.SetActive(GetStar(StarType.Third));
    }

    private IEnumerator IRewardCoinEmitt()
    {
        while (CPanel.uiAnimation > 0)
        {
            yield return null;
        }

        // With no pending coins the effect is skipped, and IProcess goes straight to the sound.
        if (MyWinRewardManager.main.rewardcoin <= 0) {
            yield break;
        }
        
        // Cleared only by MakeCoin's completion callback; the loop below keeps yielding until that
        // callback runs.
        bool isWait = true;

        MyGameAssistant.main.GetCoinRewardMaker().MakeCoin(ObjectTag.GetFirst("TestCoinStart").transform.position,
            ObjectTag.GetFirst("TestCoinTarget2").transform.position,
             MyWinRewardManager.main.rewardcoin,
             () =>
        {
            isWait = false;
        });
        // The reward is zeroed right after the effect starts, so OnDisable does not credit these
        // coins a second time if the window closes mid-flight.
        MyWinRewardManager.main.rewardcoin = 0;

        while (isWait)
        {
            yield return null;
        }
    }

    /// <summary>
    /// DOKill stops any running scale tween first, so each call restarts from 0.8 instead of
    /// stacking tweens, then sets the count text and scales back to 1 over lblTweenTime.
    /// </summary>
    private void CoinLbelTween(int coincount)
    {
        coinLblTrans.DOKill();

        coinLbl.text = coincount.ToString();

        coinLblTrans.transform.localScale = Vector3.one * 0.8f;
        
        coinLblTrans.DOScale(1, lblTweenTime);
    }
}
