/*
 * Runs the lifecycle of a play session. Awake fills the prefab lists, and Start adds debug-panel
 * shortcuts. StartSession sets SessionInfo.current and runs its rule. PlayNextLevel,
 * RestartPauseMenu, RestartLevel and JustQuit each store a NextStep in nStep and start the IQuit
 * coroutine, which tears the field down, saves, and then returns to the menu for
 * LevelAssistant.curMode. While nStep is not None, further quit requests are ignored until IQuit
 * resets it at its end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.EasyCasual;
using Yurowm.GameCore;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class SessionAssistant : MonoBehaviourAssistant<SessionAssistant> {

    public static int winSessionCounter;
    public bool save_sessions = true;
    public List<IChip> chipPrefabs = new List<IChip>();
    public List<IBlock> blockPrefabs = new List<IBlock>();
    public List<ISlotModifier> modifierPrefabs = new List<ISlotModifier>();
    public List<LevelRule> rules = new List<LevelRule>();
    public Action MyStartSession = () => { };

    public enum NextStep {
        None, JustQuit, Restart, RestartFromPause, PlayNextLevel
    }

    /// <summary>
    /// Acts both as a re-entry guard for the quit entry points and as the selector IQuit reads to
    /// decide where the cursor or level goes next.
    /// </summary>
    NextStep nStep = NextStep.None;

    /// <summary>
    /// Replaces whatever lists were assigned in the inspector with the lists returned by Content.
    /// </summary>
    public void Initialize() {
        chipPrefabs = Content.GetPrefabList<IChip>(null);
        blockPrefabs = Content.GetPrefabList<IBlock>(null);
        modifierPrefabs = Content.GetPrefabList<ISlotModifier>(null);
        rules = Content.GetPrefabList<LevelRule>(null);
    }

    void OnDestroy() {
        ILiveContent.KillEverything();
    }

    void Awake() {
        Initialize();
    }

    void Start() {

        // The complete and fail shortcuts only act while a session is playing and its rule reports
        // PlayingMode.Wait.
        DebugPanel.AddDelegate("Complete the level", delegate {
            if (SessionInfo.current.isPlaying && SessionInfo.current.rule.GetMode() == PlayingMode.Wait) {
                SessionInfo.current.ReachTheThiedStar();
                SessionInfo.current.rule.Complete();
            }
        });

        DebugPanel.AddDelegate("Fail the level", delegate {
            if (SessionInfo.current.isPlaying && SessionInfo.current.rule.GetMode() == PlayingMode.Wait) {
                SessionInfo.current.rule.Fail();
            }
        });

        // Adds a chip picked at random from the prefabs that implement IBomb.
        DebugPanel.AddDelegate("Add a bomb", delegate {
            if (SessionInfo.current.isPlaying)
                FieldAssistant.main.Add(chipPrefabs.Where(x => x is IBomb).GetRandom(), null);
        });
    }

    void Update() {
    }

    public void Continue() {
        UIAssistant.main.ShowPage("Field");
    }

    public void PlayNextLevel() {
        // The UI-animation and page-protection checks keep a quit from starting mid-transition or
        // while IQuit is still running.
        if (CPanel.uiAnimation > 0) return;
        if (UIAssistant.ProtectPreviousPage) return;
        if (nStep != NextStep.None) return;
        StopAllCoroutines();
        nStep = NextStep.PlayNextLevel;
        StartCoroutine(IQuit(false));
    }

    public void RestartPauseMenu() {
        if (CPanel.uiAnimation > 0) return;
        if (UIAssistant.ProtectPreviousPage) return;
        if (nStep != NextStep.None) return;
        // Unlike the other entry points, this one fires onLevelEnd before IQuit starts. It passes
        // true so that IQuit burns a life.
        Project.onLevelEnd.Invoke();
        StopAllCoroutines();
        nStep = NextStep.RestartFromPause;
        StartCoroutine(IQuit(true));
    }

    public void RestartLevel() {
        if (CPanel.uiAnimation > 0) return;
        if (UIAssistant.ProtectPreviousPage) return;
        if (nStep != NextStep.None) return;
        StopAllCoroutines();
        nStep = NextStep.Restart;
        StartCoroutine(IQuit(false));
    }
    
    /// <summary>
    /// Stores the design as LevelDesign.selected and loads it if needed. On a null design it logs
    /// an error and returns, leaving selected set to null.
    /// </summary>
    public void StartSession(LevelDesign design) {
        
        LevelDesign.selected = design;
        if (LevelDesign.selected == null) {
            Debug.LogError("SessionAssistant  StartSession    LevelDesign.selected == null ");
            return;
        }
        if (!LevelDesign.selected.IsLoaded()) {
            LevelDesign.selected.Load();
        }
        StartSession(new SessionInfo(design));
    }

    public void StartSession(SessionInfo session = null) {
        
        // Stopping coroutines here also cancels an IQuit that is in progress.
        StopAllCoroutines();
        // Without a session argument, a new session is built from LevelDesign.selected, so
        // selected must already be set.
        if (session == null) { 
            if (!LevelDesign.selected.IsLoaded()) {
                LevelDesign.selected.Load();
            }
            SessionInfo.current = new SessionInfo(LevelDesign.selected);
        } else {
            SessionInfo.current = session; 
        }
        AudioAssistant.Shot("LevelPlay");
        // SessionInfo.current is assigned before the rule runs, then MyStartSession is invoked.
        SessionInfo.current.rule.Run();
        MyStartSession();
    }
    
    /// <summary>
    /// Skips the animation and page-protection checks that the other quit entry points make.
    /// </summary>
    public void JustQuit(bool burnLife) {
        if (nStep != NextStep.None) return;
        StopAllCoroutines();
        nStep = NextStep.JustQuit;
        StartCoroutine(IQuit(burnLife));
    }

    IEnumerator IQuit(bool burnLife) {
        
        Advertising.main.HideAll();

        UIAssistant.main.SetPanelVisible("Loading");
        UIAssistant.main.FreezPanel("Loading");
        // Stays true until the mode branch below clears it, blocking PlayNextLevel and both
        // restarts in the meantime.
        UIAssistant.ProtectPreviousPage = true;
        
        while (CPanel.uiAnimation > 0) yield return null;
        
        Project.onMySessionQuit.Invoke();
        
        Project.onLevelClose.Invoke();
        Project.onLevelEnd.Invoke();

        FieldAssistant.main.RemoveField();
        Project.ClearDelegates();
        SessionInfo.RemoveSavedSession();

        // Every quit counts as a session. Only a plain quit also adds to the level's total and
        // escaped counts and logs an escape event.
        CurrentUser.main.sessionCount++;
        if (nStep == NextStep.JustQuit) {
            CurrentUser.main.UpdateLevelStatistic(LevelAssistant.curMode, SessionInfo.current.level, statistic => {
                statistic.totalCount++;
                statistic.escapedCount++;
            });
            BerryAnalytics.Event("Level Session Escaped", SessionInfo.current.SessionEventKeys());
        }

        Online.main.Save();
        SessionInfo.current.isPlaying = false;
        


        GC.Collect();
        GC.Collect();

        UIAssistant.main.FreezPanel("Loading", false);

        // Cleared by the CheckCollectStar callback, so the loop below waits until the star popup
        // and animation have finished.
        bool isWait = true;


        // Each mode returns to its own menu. A mode not listed here shows no page but still resets
        // nStep.
        switch (LevelAssistant.curMode) {
            case LevelAssistant.MyLevelMode.ClickMode:
            case LevelAssistant.MyLevelMode.SwapMode:
            case LevelAssistant.MyLevelMode.ChainMode:
            {
                // Places the cursor on the level just played without a popup before the level list
                // is shown.
                EpisodeCurLevelCursor.main.SetCursor(SessionInfo.current.level, false);
            
                UIAssistant.main.ShowPage("LevelList");
                while (CPanel.uiAnimation > 0) yield return null;

                CollectStarRewardManager.main.CheckCollectStar(() => {
                    isWait = false;
                });

                while(isWait) yield return null;
                // 여기까지 팝업창과 별 애니메이션 끝 
                UIAssistant.ProtectPreviousPage = false;
                
                // Burning the life only after the star sequence keeps it out of the animation that
                // is already playing.
                if (burnLife)
                    CurrentUser.main.lifeSystem.BurnLife();
                
                // 한프레임 기다려 주어야 캐릭터 상태가 업데이트
                yield return null;

                // 모든 동기부여 코드는 이안에서 실행된다  백그라운드 이미지, 팝업 모두 
                // 보상이 있다면.... 
                bool didReward = CollectStarRewardManager.main.CanReward();
                // With a reward to show, the cursor moves without its own popup (second argument
                // false); the reward opens it once it has been shown, but for a plain quit.
                if (didReward)
                    CollectStarRewardManager.main.GetReward(nStep != NextStep.JustQuit);


                switch (nStep) {
                    case NextStep.PlayNextLevel:
                        // For example, after level 7 the cursor moves to 8. The cursor's own popup
                        // appears only when no reward was shown.
                        EpisodeCurLevelCursor.main.MovingCursorNPopup(LevelDesign.selected.number + 1, !didReward);
                        break;
                    case NextStep.Restart:
                        EpisodeCurLevelCursor.main.MovingCursorNPopup(SessionInfo.current.level, !didReward);
                        break;
                    case NextStep.RestartFromPause:
                        EpisodeCurLevelCursor.main.MovingCursorNPopup(SessionInfo.current.level, !didReward);
                        break;
                }
                break;
            }
            // Daily missions record the score and never burn a life, whatever burnLife is.
            case LevelAssistant.MyLevelMode.DailyMission:
                while (CPanel.uiAnimation > 0) yield return null;
                DailyMissionManager.main.SetScore();
                UIAssistant.main.ShowPage("DailyMissionMenu");
                while (CPanel.uiAnimation > 0) yield return null;
                UIAssistant.ProtectPreviousPage = false;
                break;
            
            // The life is burned first, then the level to play is chosen: the same number on
            // either restart, the next number for PlayNextLevel, and left unchanged on a plain
            // quit.
            case LevelAssistant.MyLevelMode.LeagueDivision:
            {
                if (burnLife)
                    CurrentUser.main.lifeSystem.BurnLife();
                
                switch (nStep) {
                    case NextStep.Restart:
                        LeagueDivisionLevelCursor.SetPlayLevel(LevelDesign.selected.number);
                        break;
                    case NextStep.RestartFromPause:
                        LeagueDivisionLevelCursor.SetPlayLevel(LevelDesign.selected.number);
                        break;
                    case NextStep.PlayNextLevel: 
                        LeagueDivisionLevelCursor.SetPlayLevel(LevelDesign.selected.number + 1);
                        break;
                }

                UIAssistant.main.ShowPage("LeagueDivisionMenu");
                
                while (CPanel.uiAnimation > 0) yield return null;
                UIAssistant.ProtectPreviousPage = false;
                
                break;
            }
            // Page protection is cleared before the reward call, so the menu it opens is not
            // blocked.
            case LevelAssistant.MyLevelMode.TreasureHunter:
                UIAssistant.ProtectPreviousPage = false;  
                TreasureHunterManager.main.RewardNOpenMenu();
                break;
        }
        // Runs only after the chosen mode branch has finished, which is what re-enables the quit
        // entry points.
        nStep = NextStep.None;
    }

}
