/*
 * Handles a level-mode button. Episode modes switch the episode view directly. For other modes,
 * when the online mode is Online, the manager's menu opens at once; LeagueDivision also needs a
 * nonzero division. In every other case IProcess runs: it asks the offline question if not online,
 * then waits up to about 10 seconds for the manager's data before opening the menu, and holds the
 * static IsProcess flag while it works.
 */
using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;

public class LevelModeChangeBtn : MonoBehaviour {
	/// <summary>
	/// Set when IProcess starts, and cleared when it times out, sees an expired manager or
	/// finishes.
	/// </summary>
	public static bool IsProcess;

	public bool goToCurEpisodeMode;
	public LevelAssistant.MyLevelMode mode;
	[HideInInspector] public Button button;

	void Awake () {
		button = GetComponent<Button>();
		button.onClick.AddListener (OnBtnClicked);
	}

	void OnBtnClicked () {
		if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) {
			return;
		}

		// goToCurEpisodeMode overrides mode entirely and reopens whichever episode mode is
		// current.
		if (goToCurEpisodeMode) {
			MonoBehaviourAssistant<LevelAssistant>.main.ShowEpisodeMode (LevelAssistant.curEpisodeMode);
			return;
		}

        //에피소드 레벨 인가 확인
		if (LevelAssistant.IsEpisodeMode (mode)) {

			// Tapping the episode mode that is already shown does nothing.
			if (mode == LevelAssistant.curMode) {
				return;
			}

			MonoBehaviourAssistant<LevelAssistant>.main.ShowEpisodeMode (mode);
			return;
		}

		// Non-episode modes are ignored while Online is Processing or IsSparkProcessing is set.
		if (Online.main.mode == FacebookMode.Processing || MyGameSparkManager.IsSparkProcessing) {
			return;
		}

		if (Online.main.mode == FacebookMode.Online) {
			switch (mode) {
				case LevelAssistant.MyLevelMode.DailyMission:{
                    DailyMissionManager.main.OpenMenu();
                    return;
                }
				case LevelAssistant.MyLevelMode.LeagueDivision:{
					// A division of 0 falls through to IProcess, which requests league info first.
					if (LeagueDivisionManager.main.division != 0){
                        LeagueDivisionManager.main.OpenMenu();
                        return;
                    }
					break;
                }case LevelAssistant.MyLevelMode.TreasureHunter:{
					TreasureHunterManager.main.OpenMenu();
					return;
                }case LevelAssistant.MyLevelMode.Squad:{
					SquadManager.main.SquadBtnClicked();
					return;
            }
			}
		}
		StartCoroutine (IProcess ());
	}

	IEnumerator IProcess () {
		IsProcess = true;
		WaitForSeconds wfs = new WaitForSeconds (0.1f);

		// OfflineQuestion runs only when not Online; the IsOnline check below decides whether any
		// menu opens.
		if(Online.main.mode != FacebookMode.Online){
			yield return StartCoroutine (Online.main.OfflineQuestion());
		}

        Debug.Log(name + " OnlineProcess  1  " );

		yield return wfs;

		// timeOut loses 0.1 per 0.1-second wait, so each mode gives up after about 100 polls, or
		// at once if its manager reports expired.
		float timeOut = 10;

		if (Online.main.IsOnline()) {
			switch (mode) {
				case LevelAssistant.MyLevelMode.LeagueDivision:{

					if (LeagueDivisionManager.main.division == 0){
						// Stops the manager's running coroutines, then starts a fresh league
						// request and waits for it to finish.
						LeagueDivisionManager.main.StopAllCoroutines (); //데이터를 받아오는 것을 중지
						yield return StartCoroutine (LeagueDivisionManager.main.IRequestLeagueInfo()); //웨이팅
					}
					while (!LeagueDivisionManager.main.IsInitialized || MyGameSparkManager.IsSparkProcessing) {
						yield return wfs;
						timeOut -= 0.1f; if (LeagueDivisionManager.main.isExpired || timeOut <= 0) { //서버에서 통신후 실패함, 특정시간 경과후 활성화. 
							IsProcess = false;
							yield break;
						}
					}

					LeagueDivisionManager.main.OpenMenu();
                    Debug.Log(name + " OnlineProcess  2  LeagueDivision " );
					break;
                }case LevelAssistant.MyLevelMode.DailyMission:{
					while (!DailyMissionManager.main.IsInitialized || MyGameSparkManager.IsSparkProcessing) {
						yield return wfs;
						timeOut -= 0.1f; if (DailyMissionManager.main.isExpired || timeOut <= 0) { //서버에서 통신후 실패함, 특정시간 경과후 활성화. 
							IsProcess = false;
							yield break;
						}
					}

                    Debug.Log(name + " OnlineProcess  2  DailyMission "  );
					DailyMissionManager.main.OpenMenu();
					break;
                }case LevelAssistant.MyLevelMode.TreasureHunter:{
					while (!TreasureHunterManager.main.IsInitialized || MyGameSparkManager.IsSparkProcessing) {
						yield return wfs;
						timeOut -= 0.1f; if (TreasureHunterManager.main.isExpired || timeOut <= 0) { //서버에서 통신후 실패함, 특정시간 경과후 활성화. 
							IsProcess = false;
							yield break;
						}
					}

					TreasureHunterManager.main.OpenMenu();
                    Debug.Log(name + " OnlineProcess  2  TreasureHunterManager " );
					break;
                }case LevelAssistant.MyLevelMode.Squad:{
					while (!SquadManager.main.IsInitialized || MyGameSparkManager.IsSparkProcessing) {
						yield return wfs;
						timeOut -= 0.1f; if (SquadManager.main.isExpired || timeOut <= 0) { //서버에서 통신후 실패함, 특정시간 경과후 활성화. 
							IsProcess = false;
							yield break;
						}
					}

					SquadManager.main.SquadBtnClicked();
                    Debug.Log(name + " OnlineProcess  2  SquadManager " );
					break;
                }
			}
		}

        Debug.Log(name + " OnlineProcess  3  " );
		IsProcess = false;
	}
}
