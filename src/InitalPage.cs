/*
 * Drives the launch screen. Awake wires and hides the two buttons. Unless the test-level flag is
 * set, the Start coroutine checks the server's game version, may ask the player to update, and
 * then either logs in automatically or shows the play and login buttons once levels are
 * initialized and panel animation has stopped. Refresh runs from OnEnable and from
 * ItemCounter.refresh; it shows or hides the buttons and progress bar by the current online mode,
 * and when the mode is Online it opens the level list. The static main lets SetProcess drive the
 * bar from anywhere, and OnDestroy clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class InitalPage : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; while it is null, SetProcess does nothing.
	/// </summary>
	public static InitalPage main;

	[SerializeField] Button justPlayBtn;
	[SerializeField] Button facebookLoginBtn;
	[SerializeField] Slider processBar;
	[SerializeField] TextMeshProUGUI processLbl;

	/// <summary>
	/// When set, Start returns at once, so no version check runs and the buttons stay hidden as
	/// Awake left them.
	/// </summary>
	bool isTestLevel;

    /// <summary>
    /// Filled by CheckGameVersion. serverVersion is set to -1 before a reply is parsed, and
    /// isUpdateVersion is true only when the parsed server version is greater than the local one.
    /// </summary>
    public bool isUpdateVersion;
    public bool isInternetConnection;
    public int serverVersion;
    public bool mustUpdate;

    void Awake () {
		main = this;
		ItemCounter.refresh += Refresh;

        justPlayBtn.onClick.AddListener(OnClickedJustPlay);
		justPlayBtn.gameObject.SetActive (false);

		facebookLoginBtn.onClick.AddListener (FacebookLogin);
        facebookLoginBtn.gameObject.SetActive (false);

        // GetInt returns 0 for a missing key, so test mode stays off unless a nonzero value was
        // stored.
        isTestLevel = PlayerPrefs.GetInt("TestLevel") != 0;
		ObjectTag.Initialize ();
	}

	// Shown again (back from the map): the launch menu offers what Refresh gives for the mode then.
	void OnEnable () {
		// Awake has already subscribed and OnEnable runs on every activation, so removing first
		// keeps a single subscription.
		ItemCounter.refresh -= Refresh;
		ItemCounter.refresh += Refresh;
		Refresh ();
	}

	void OnDestroy () {
		main = null;
		ItemCounter.refresh -= Refresh;
    }
	
	IEnumerator Start(){
		if (isTestLevel) {
			yield break;
		}
        // Nothing else starts until the version check ends, including its 10-second timeout; the
        // next call then tweens the bar to 100 over 0.2 seconds.
        yield return StartCoroutine(CheckGameVersion());
        SetProcess("Check Update", 100, 0.2f);

        // The popup blocks here until the player answers; when mustUpdate is set, either answer
        // calls Application.Quit.
        if (isUpdateVersion){
            yield return StartCoroutine(IUpdateQestion()); 
              Debug.Log(  "  업데이트 버전이 있어서 유저의 선택을 대기중 .... ");
        }

        justPlayBtn.gameObject.SetActive(false);
        // This sets the bar directly rather than through SetProcess, so it drops to 0 with no
        // tween.
        processBar.value = 0f;
  

            // With auto login saved and a connection, login runs without the buttons once the levels
            // are loaded. Refresh then reacts to the new mode through ItemCounter.refresh.
            if(CurrentUser.main[Online.AutoLoginSaveKey] == "1" && Online.main.internetConnection == Online.InternetConnection.Connected){
                 while (!LevelAssistant.isInital) yield return null;
                 Online.main.Login(false);
               yield break;
            }
           

		// Without auto login, this waits until no panel animates and levels are initialized, then
		// swaps the bar for the two buttons.
		while (CPanel.uiAnimation > 0 || !LevelAssistant.isInital){ //페이스북 로그인이 체크되어 있지 않을 때,
			yield return null;
		}

        processBar.gameObject.SetActive(false);
        
        justPlayBtn.gameObject.SetActive(true);
        facebookLoginBtn.gameObject.SetActive(true);

   
    }

    /// <summary>
    /// Percent is on a 0 to 100 scale, because the label prints it followed by %. CheckGameVersion
    /// passes waitTime * 10, so after 5 seconds of waiting the bar reads 50%.
    /// </summary>
    public static void SetProcess(string message = null, float percent = 0f, float duration = 0.2f){
		if (!main) return;
		main._SetProcess (message, percent, duration);
	}

	public void _SetProcess(string message = null, float percent = 0f, float duration = 0.2f){
		// Tweens from the bar's current value, so repeated calls continue smoothly instead of
		// jumping back. For example, message "Check Update" and f 42.6 show "Check Update43%".
		DOVirtual.Float (processBar.value, percent, duration, delegate(float f) {
			processBar.value = f;
			processLbl.text = (string.IsNullOrEmpty (message) ? "" : message) + string.Format ("{0:f0}%", f);
		}); 
	}

	/// <summary>  "쉽에 바로 플레이"  버튼을 누를시. </summary>
	void OnClickedJustPlay(){
		// A tap made too early, or during a panel animation, is ignored.
		if (CPanel.uiAnimation > 0 || !LevelAssistant.isInital) {
			return;
        }

		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("LevelList");
		// Once the page has left for the level list, later item refreshes no longer toggle its
		// buttons.
		ItemCounter.refresh -= Refresh;
	}
	

	void Refresh(){
		if (!LevelAssistant.isInital) {
			return;
		}

		// The buttons show only in Offline, Off or Disabled mode, and the bar stays visible in
		// every mode except Online.
		bool isPossible = Online.main.mode != FacebookMode.Processing &&
			(Online.main.mode == FacebookMode.Offline ||
				Online.main.mode == FacebookMode.Off ||
				Online.main.mode == FacebookMode.Disabled);

		justPlayBtn.gameObject.SetActive (isPossible);
		facebookLoginBtn.gameObject.SetActive (isPossible);
		processBar.gameObject.SetActive (Online.main.mode != FacebookMode.Online);

		// Unsubscribing first means later ItemCounter refreshes no longer reach this page;
		// CheckTween then waits out animations before switching pages.
		if (Online.main.mode == FacebookMode.Online) {
			ItemCounter.refresh -= Refresh;
			StartCoroutine (CheckTween ());
		}
	}

  

	/// <summary>
	/// Polls once per frame until CPanel.uiAnimation reaches 0, then plays the Buy sound and shows
	/// LevelList.
	/// </summary>
	IEnumerator CheckTween () {
		while (CPanel.uiAnimation > 0) {
			yield return null;
		}

        AudioAssistant.Shot("Buy");
        MonoBehaviourAssistant<UIAssistant>.main.ShowPage ("LevelList");
	}

	void FacebookLogin () {
		// This is blocked while the previous page is protected or a panel animates. It hides all
		// three controls before calling Login(true), whereas the auto-login path in Start passes
		// false.
		if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0){
			return;
		}

        processBar.gameObject.SetActive(false);
        justPlayBtn.gameObject.SetActive(false);
        facebookLoginBtn.gameObject.SetActive(false);

        Online.main.Login (true);
    }


     /// <summary>  업데이터 정보  팝업처리.     </summary>
    IEnumerator IUpdateQestion () {

        // The second button reads "later", or "game quit" when the update is mandatory. Result 0
        // is the update button and result 1 is this second one.
        string secondAnswerKey = "update/later";
        if(mustUpdate){
            secondAnswerKey = "update/gamequit";
        }


		Question.main.Ask (
            MonoBehaviourAssistant<LocalizationAssistant>.main["update/title"],
            MonoBehaviourAssistant<LocalizationAssistant>.main["update/description"],
			new string[] { MonoBehaviourAssistant<LocalizationAssistant>.main["update/yes"],  //"Yes"
                            MonoBehaviourAssistant<LocalizationAssistant>.main[secondAnswerKey]   //"Later"
                            } 
		);
		// Polls each frame until Wait() returns false, then reads the chosen index.
		while (Question.main.Wait ()) {
			yield return null;
		}
          string result = "";
		switch (Question.main.GetResult ()) {
			case 0: //Update

                result = "Yes";
                //	업데이트 하러 가기.
                MonoBehaviourAssistant<ServiceAssistant>.main.OpenAppStore();
                // On a mandatory update the app quits right after opening the store; otherwise the
                // launch flow carries on.
                if(mustUpdate){
                      Application.Quit();
                }
                
      
              
                BerryAnalytics.Event ("Update Version", "Result:" + result);


                break;
			case 1: //나중에 / 게임 종료

                // Yes/Later 
                if(mustUpdate){
                    result = "game quit";
                }else{
                    result = "Later";
                }
              
                  //Analytics      
               
 
                    BerryAnalytics.Event ("Update Version", "Result:" + result);

                // Choosing the second button also quits when mustUpdate is set, so a mandatory
                // update cannot be postponed.
                if(mustUpdate){
                      Application.Quit();
                }
               break;
		}
    }
#region  게임 버전을 체크합니다. 


    IEnumerator CheckGameVersion()
    {

        int localVersion = MonoBehaviourAssistant<Project>.main.gameVersion;  
        isInternetConnection = false;


        // Waits for the connection check to settle; the download happens only when the result is
        // Connected.
        while(Online.main.internetConnection == Online.InternetConnection.Checing){   
            yield return null;
        }

          isInternetConnection = Online.main.internetConnection == Online.InternetConnection.Connected; 
        
        //인터넷 연결이 되어 있다면. 
        if(isInternetConnection){  

                WaitForSeconds wfs = new WaitForSeconds(0.1f);
                Debug.Log(" Game version Check Start ~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~ ");

                WWW versionRequest = new WWW(MonoBehaviourAssistant<Project>.main.gameVersionUrl);  

                bool isWait = true;
                float waitTime = 0;
                const float timeOut = 10f; 
                SetProcess("Check Update", 0, 0f);

                // Each 0.1-second tick adds 0.1 to waitTime and tweens the bar to waitTime * 10
                // percent, so 3 seconds shows 30%. At 10 seconds it reports no update, disposes
                // the request here and leaves, which skips the Dispose further down.
                while (isWait && !versionRequest.isDone){
                        yield return wfs;
                       SetProcess("Check Update", waitTime * 10, 0.2f);

                        waitTime += 0.1f;
                        if (waitTime >= timeOut){ 
                            
                            isWait = false;
                            isUpdateVersion = false;  
                            versionRequest.Dispose();
                            yield break; 
                        }
                }

                double ver = 0;
                serverVersion = -1;
                
                // isWait is still true here whenever the download finished, because the timeout
                // path has already left the coroutine.
                if (isWait && versionRequest.error == null) {  

                    Debug.Log(  "  CheckGameVersion    ~~~~~  " + versionRequest.text);
                    // The reply is split on whitespace into key~value tokens. "ver~12" sets
                    // serverVersion to 12, and because of double parsing and truncation "ver~12.9"
                    // also gives 12. "must~true" sets mustUpdate, and other keys are ignored.
                    string[] versionInfo = Regex.Split(versionRequest.text, @"\s");  
                    foreach(var vInfo in versionInfo){
                        Debug.Log(  "  CheckGameVersion    ~~~~~   ~~~~~~~~~~~    " + vInfo);
                        if (!Utils.IsNullOrEmpty(vInfo)){  

                            switch(vInfo.Split('~')[0]){
                                case "ver":    double.TryParse(vInfo.Split('~')[1], out ver); serverVersion = (int)ver; break;
                                case "must":    bool.TryParse(vInfo.Split('~')[1], out mustUpdate);   break;
                            } 
                            
                             // This is recomputed after every nonempty token, so it uses whatever
                             // serverVersion the last ver token set; with no ver token, -1 is
                             // compared against the local version.
                             isUpdateVersion = serverVersion > localVersion;
                        }
                    }
                }
                else{
                    Debug.Log(  " internet connection failed or version server failed ~~~~~~~~~~~~~~~~~~~~    ");
                }
                versionRequest.Dispose();
        }
        Debug.Log(  " Game version Check   isUpdateVersion "+ isUpdateVersion  + "  localVersion  " + localVersion + "  serverVersion" + serverVersion );
    }
#endregion

} 
