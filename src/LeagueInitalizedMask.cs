/*
 * Enables or dims the UI for one league mode, using the matching manager's initialized, expired
 * and active flags. An instance subscribes to the shared static OnRefresh only while enabled, and
 * only if the online mode is Online at enable time. SetRefresh broadcasts a league to every
 * subscriber, and each one ignores any league other than its own targetLeague.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using TMPro;

using Yurowm.GameCore;

public class LeagueInitalizedMask : MonoBehaviour
{
    [SerializeField] LevelAssistant.MyLevelMode targetLeague;
    [SerializeField] GameObject[] targetGos;
    [SerializeField] CanvasGroup canvasGroup;

    public bool isInitalized;
    public bool isExpired;
    public bool isActiveState;
    [SerializeField] bool isButton;

   
    void Awake(){

    }

    void OnEnable()
    {
        if (Online.main.mode != FacebookMode.Online) return;
        Refresh(targetLeague);
        OnRefresh += Refresh;
    }

    void OnDisable()
    {
        OnRefresh -= Refresh;
    }

    void Refresh(LevelAssistant.MyLevelMode leagueName){
        if(targetLeague != leagueName ){ return ; }

        MyLeagueBase leagueInstance =  null;
        // Only LeagueDivision, TreasureHunter and Squad map to a manager here.
        switch(targetLeague){
            case LevelAssistant.MyLevelMode.LeagueDivision :{  leagueInstance = LeagueDivisionManager.main;  break; }
            case LevelAssistant.MyLevelMode.TreasureHunter :{  leagueInstance = TreasureHunterManager.main; break; }
            case LevelAssistant.MyLevelMode.Squad:{  leagueInstance = SquadManager.main; break; }
        }

        isInitalized = leagueInstance.IsInitialized;
        isExpired = leagueInstance.isExpired;
        isActiveState = leagueInstance.isActiveState;
 
        // 참 : 일정이 가능한 상태.   거짓 : 버튼을 눌러도 아무 동작 하지 않음.
        bool isPossible = isInitalized && !isExpired && isActiveState;

        // Button targets stay visible and only have their Button component enabled or disabled;
        // other targets are shown or hidden outright.
        if(isButton){ // Button belongs
            for(int i = 0; i < targetGos.Length; ++ i ){
                targetGos[i].GetComponent<Button>().enabled = isPossible;
            }
        }else{

            for(int i = 0; i < targetGos.Length; ++ i ){
                targetGos[i].SetActive(isPossible);
            }
        }

        // An assigned CanvasGroup is drawn at half opacity whenever the league can't be used.
        if(canvasGroup != null){
            if( isPossible){
                canvasGroup.alpha = 1f;
            }else{
                canvasGroup.alpha = 0.5f;
            }
        }

        Debug.Log(" LeagueInitalizedMask   " + targetLeague + "  " + leagueName + " isInitalized  " + isInitalized +  " isExpired " + isExpired + " isActiveState " + isActiveState);
    }

    /// <summary>
    /// Starting with an empty delegate lets SetRefresh invoke it even when nothing is subscribed.
    /// </summary>
    static System.Action<LevelAssistant.MyLevelMode> OnRefresh = delegate(LevelAssistant.MyLevelMode league) {} ;

    public static void SetRefresh (LevelAssistant.MyLevelMode leagueName){
        OnRefresh(leagueName);
    }
}
