/*
 * Runs the squad league: which color team the player is in, the score earned for that team in the
 * current level, and the team leaderboard for the player's division. Start asks the base class for
 * league info; ExtractData reads the team, total score and division, and IAfterLeagueInfoLoad
 * starts the expiry countdown and loads the leaderboard. During a level, AddScore counts pieces of
 * the team's color, WinGame banks them, and SaveScore sends them and reloads the leaderboard on
 * success. SetTeam joins a team and marks a spark request busy until the join and the following
 * leaderboard load finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Newtonsoft.Json;
using MyUtils;

public class SquadManager : MyLeagueBase 
{
	/// <summary>
	/// Set in Awake, so the last SquadManager to wake is the one other code reaches.
	/// </summary>
	public static SquadManager main;

	public List<SpriteInfo> lspriteInfo = new List<SpriteInfo>();

	public List<TeamLeaderboardData> leaderboard = new List<TeamLeaderboardData>();


	readonly LevelAssistant.MyLevelMode LeagueName = LevelAssistant.MyLevelMode.Squad;

	/// <summary>
	/// Number of rows requested in each leaderboard request.
	/// </summary>
	[SerializeField] private int leaderboardEntryCount = 50;

	/// <summary>
	/// Uncolored means no team yet; isActiveSquad and the squad button both test for it.
	/// </summary>
	public ItemColor _myTeamColor = ItemColor.Uncolored;

	public List<RankingRewardItemList> teamReward;

	public string leagueExpireTime = "...";

	/// <summary>
	/// Pieces of the team color collected in the current level. WinGame moves it into myScore;
	/// MyStartSession and SaveScore reset it.
	/// </summary>
	public int tempScore;

	public int myScore;

	public int totalScore;

	/// <summary>
	/// Set by ExtractData when the server reports no team; OnPage acts on it once, then clears it.
	/// </summary>
	public bool isRequireJoinTeam;

	WaitForSeconds wfsOneSecond = new WaitForSeconds(1f);

	/// <summary>
	/// Starts as an empty lambda so it can be invoked without a null check.
	/// </summary>
	public System.Action<Sprite> OnChangeMyTeam = (Sprite a )=> {};

	public Sprite myTeamIcon;


	/// <summary>
	/// Always false and ignores writes, so the base class treats this league as using no level
	/// data.
	/// </summary>
	protected override bool isUseLevelData
	{
		get
		{
			return false;
		}
		set{}
	}

	protected override LevelAssistant.MyLevelMode _LeagueName{
		get{
			return LeagueName;
		}
	}

	public bool isActiveSquad {
		get {
			return IsInitialized && _myTeamColor != ItemColor.Uncolored;
		}

	}

	protected override void Awake()
	{
		base.Awake ();
		main = this;
	}


	protected override	void Start()
	{
		base.Start();
		StartCoroutine(IRequestLeagueInfo());
		MonoBehaviourAssistant<SessionAssistant>.main.MyStartSession += MyStartSession;	
		UIAssistant.onShowPage += OnPage;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UIAssistant.onShowPage -= OnPage;
	}
		
	/// <summary>
	/// Outside episode mode scoring is switched off for the session. Otherwise it is on only when
	/// LevelButton reports the selected level as the current one.
	/// </summary>
	void MyStartSession()
	{
		if (!LevelAssistant.IsEpisodeMode (LevelAssistant.curMode)) {
			IsItCurrentLevel = false;
			return;
		}
		IsItCurrentLevel = LevelButton.IsItCurrentLevel (LevelDesign.selected.number);

		tempScore = 0;
	}


	/// <summary>
	/// -1 until ExtractData or a team join sets it. A value of 0 skips leaderboard loading and
	/// makes the squad button reload league info.
	/// </summary>
	public int division = -1;


	public bool IsItCurrentLevel;

	/// <summary>
	/// e.g. on a counted level with team Red, three red pieces raise tempScore from 0 to 3. Other
	/// colors, or having no team, change nothing.
	/// </summary>
	public void AddScore( IColored color)
	{
		if ( !IsItCurrentLevel || !isActiveSquad || _myTeamColor != color.color)
			return;
		tempScore++;
	}


	/// <summary>
	/// e.g. tempScore 3 and totalScore 10 give myScore 3, totalScore 13 and tempScore 0.
	/// </summary>
	public void WinGame()
	{
		myScore = tempScore;
		totalScore += tempScore;
		tempScore = 0;
	}

	protected override string GetServerSaveData()
	{
		return "";
	}

	/// <summary>
	/// Packs myScore under the key "score" and clears both local counters before sending. The
	/// leaderboard is reloaded only if the save reports success.
	/// </summary>
	public void SaveScore()
	{
		Dictionary<string, int> dic = new  Dictionary<string, int> ();
		dic.Set ("score",myScore);		
		myScore = 0;
		tempScore = 0;

		SaveScoreRequest( dic.Serialize() , (bool b) =>{ 
            
     
            Debug.Log(_LeagueName + "    SaveScore complete   " + myScore + "   " + b.ToString());

			if (b)
				StartCoroutine (ILoadLevelLeaderboard ());

		});
	}

	/// <summary>
	/// Starts the expiry countdown to run alongside, then waits for the division leaderboard to
	/// load.
	/// </summary>
	protected override IEnumerator IAfterLeagueInfoLoad()
	{
		yield return null;

		StartCoroutine(ICheckExpireTime());

		Debug.Log(LeagueName + "  레벨별 리더보드를 검색한다 ");
		 yield return StartCoroutine(ILoadLevelLeaderboard());
	}


	IEnumerator ICheckExpireTime()
	{
		// Runs once a second. While true time is unknown the league counts as expired and shows
		// offline, until the time is known again; the loop keeps going until the countdown passes
		// zero.
		_isExpired = false;
		bool loop = true;
		while (loop) {
			yield return wfsOneSecond;
			if (TrueTime.IsKnown) {
				var timeSpan = (expireTime- TrueTime.Now) ;
				
				// e.g. 1 day 2 h 3 min 4 s left formats as 01:02:03:04.
				if ( timeSpan.TotalSeconds >=  0) {
					_isExpired = false;
					leagueExpireTime = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours,timeSpan.Minutes, timeSpan.Seconds );
				}
				else
				{
					isExpired = true;
					loop =false;
					leagueExpireTime = "...";
				}	
			}
			else
			{
				_isExpired = true;
				leagueExpireTime = "Off Line";
			}
		}
	}

	/// <summary>
	/// A missing score or division value, or a team color with no sprite entry, throws and is only
	/// logged. Fields already read before the failure keep their new values.
	/// </summary>
	protected override void ExtractData(GSData ScriptData)
	{		
		try
		{
           
            string myTeam = ScriptData.GetString("MyTeam");

			 totalScore = (int) ScriptData.GetLong("score").Value;

			division = (int)ScriptData.GetLong("division").Value;
		
			// An empty value, "[]" and "Non" all mean the player has not joined a team.
			if (string.IsNullOrEmpty(myTeam) || myTeam == "[]" || myTeam == "Non")
			{
				isRequireJoinTeam = true;
			}
			else
			{
				isRequireJoinTeam = false;

				_myTeamColor = GetTeamColor(myTeam);

				myTeamIcon = lspriteInfo.Find( x=> x.color == _myTeamColor  ).sprite;

				OnChangeMyTeam( myTeamIcon);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError(e);
		}
	}


	/// <summary>
	/// Only the first page shown after the flag is set can redirect; showing any page clears the
	/// flag.
	/// </summary>
	void OnPage(UIAssistant.Page p)
	{
		if (p.name == "LevelList" && isRequireJoinTeam)
			UIAssistant.main.ShowPage("SelectSquadTeam");

		isRequireJoinTeam = false;
	}


	
	/// <summary>
	/// Ignored until league info has loaded. With division 0, it clears _IsInitialized so further
	/// clicks are ignored, then reloads league info, and IReloadLeagueInfo opens the page
	/// afterwards. Otherwise it opens team selection when no team is set, and the squad popup when
	/// one is.
	/// </summary>
	public void SquadBtnClicked()
	{
		if (!_IsInitialized)
			return;
		
		if (division == 0) {
			_IsInitialized = false;

			// Stops every coroutine on this object, including the expiry countdown, before
			// reloading.
			StopAllCoroutines ();

			 StartCoroutine(IReloadLeagueInfo());

			Debug.Log(LeagueName + "  SquadBtnClicked     " );

			return;
		}


		if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation>0 )
			return;

		

		if (_myTeamColor == ItemColor.Uncolored) {				
			UIAssistant.main.ShowPage("SelectSquadTeam");
		}
		else {			
			UIAssistant.main.ShowPage("SquadSelectPopup");
		}
		isRequireJoinTeam = false;
	}

	private IEnumerator IReloadLeagueInfo()
	{
		yield return StartCoroutine(IRequestLeagueInfo ());

		// Waits for protected pages and UI animations to finish before switching pages.
		while (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation>0 ) {
			yield return null;
		}
			
		if (_myTeamColor == ItemColor.Uncolored) {				
			UIAssistant.main.ShowPage("SelectSquadTeam");
		}
		else {			
			UIAssistant.main.ShowPage("SquadSelectPopup");
		}
		isRequireJoinTeam = false;
	}

	/// <summary>
	/// Switches to the current episode mode and selects the design for the user's current level.
	/// </summary>
	public void StartBtn()
	{
		MonoBehaviourAssistant<LevelAssistant>.main.SetLevelMode (LevelAssistant.curEpisodeMode);
		LevelAssistant.SelectDesign(CurrentUser.main.level);
	}
		

	IEnumerator ILoadLevelLeaderboard()
	{
		if (division == 0)
			yield break;

		// e.g. division 3 gives "LB_Squad.LAST-division.3".
		string shortcode = "LB_Squad.LAST-division." + division;
		Debug.Log(LeagueName + "  ILoadLevelLeaderboard     "+shortcode);
			yield return StartCoroutine(GetTeamLeaderboard
				( shortcode, leaderboardEntryCount, leaderboard));

			
	}
		

	/// <summary>
	/// Sends one leaderboard request and yields each frame until its callback runs. On success the
	/// caller's list is replaced with one entry per row, built from the row's rank, teamName and
	/// SUM-score fields plus the color mapped from the team name.
	/// </summary>
	IEnumerator GetTeamLeaderboard(string leaderboardShortCode , int entryCount, List<TeamLeaderboardData> result)
	{
		bool isWait;


		isWait = true;
		new LeaderboardDataRequest()
			.SetLeaderboardShortCode(leaderboardShortCode)
			.SetEntryCount(entryCount)
			.Send((response) => {
				if(!response.HasErrors)
				{
					Debug.Log( _LeagueName +"    Found Leaderboard Data...     "+leaderboardShortCode);
					result.Clear();

					foreach (var entry in response.Data) {
						TeamLeaderboardData data = new TeamLeaderboardData();

						Dictionary<string, object> jsonObjects = JsonConvert.DeserializeObject<Dictionary<string, object>>(entry.JSONString);

						foreach (KeyValuePair<string, object> keyValuePair in jsonObjects) 
						{

							if ( keyValuePair.Key == "rank" ) {
								// The JSON parser returns whole numbers boxed as long, so they are
								// unboxed as long before being narrowed to int.
								data.rank = (int) (long)  keyValuePair.Value;
								Debug.Log(_LeagueName + "  rank "+data.rank);
							}else if (keyValuePair.Key == "teamName") {							
								data.teamName = (string)keyValuePair.Value;
								Debug.Log(_LeagueName + "  teamName "+data.teamName);
							}else if (keyValuePair.Key == "SUM-score") {
								data.score = (int)(long)keyValuePair.Value;
								Debug.Log(_LeagueName + "  SUM-score "+data.score);
							}
						}

						 data.teamColor = GetTeamColor (data.teamName);
						result.Add(data);
					}
					isWait = false;
					Debug.Log(_LeagueName + "  "+leaderboardShortCode+" GetLeaderboard  leaderboardShortCode  "+leaderboardShortCode+"  결과  "+result.Count);
				}
				else
				{	
					isWait = false;
					// The caller's list is emptied, so no earlier rows pass for this result.
					result.Clear();
					Debug.Log(_LeagueName + "  "+leaderboardShortCode + "   Error Retrieving Leaderboard Data..."+response.Errors.JSON);
				}
			});


		while (isWait) {
			yield return null;
		}
	}


	/// <summary>
	/// Names other than the six listed map to Unknown, which matches no team.
	/// </summary>
	ItemColor GetTeamColor(string teamName)
	{
		ItemColor ic = ItemColor.Unknown;
		switch (teamName) {
		case "RedTeam":	ic = ItemColor.Red;		break;
		case "BlueTeam": ic = ItemColor.Blue;		break;
		case "YellowTeam":ic = ItemColor.Yellow;	break;
		case "OrangeTeam":ic = ItemColor.Orange;	break;
		case "PurpleTeam":ic = ItemColor.Purple;	break;
		case "GreenTeam": ic = ItemColor.Green;	break;
		}
		return ic;
	}

	public void SetTeam(string teamColor , System.Action<bool> isSuccess)
	{
		StartCoroutine(ISetTeam(teamColor, isSuccess));
	}


	/// <summary>
	/// The busy flag is raised first and lowered only after the join and any leaderboard load have
	/// finished. The caller's callback runs inside the response, before that load starts.
	/// </summary>
	private IEnumerator ISetTeam(string myTeam, System.Action<bool> isSuccess)
	{
		bool wait = true;

		bool success = false;

		MyGameSparkManager.SparkProcess ("SquadManager",true);

		new LogEventRequest()
			.SetEventKey("JoinSquadTeam")
			.SetEventAttribute("MyTeam",myTeam)
			.Send((response) => {

				if(response.HasErrors)
				{
					Debug.LogError(response.Errors.JSON);
					isSuccess (false);
				}
				else
				{
					_myTeamColor = GetTeamColor(myTeam);

					myTeamIcon = lspriteInfo.Find( x=> x.color == _myTeamColor  ).sprite;

					OnChangeMyTeam( myTeamIcon);

					// The server's division for the joined team replaces the local one, so the
					// leaderboard load that follows uses it.
					division = (int) response.ScriptData.GetLong("division").Value;
					Debug.Log(_LeagueName + " ISetTeam  성공  "+response.JSONString);

					isSuccess (true);

					success = true;
				}
				wait = false;
		});

		while (wait) {
			yield return null;
		}

		if(success)
			yield return StartCoroutine(ILoadLevelLeaderboard ());

		MyGameSparkManager.SparkProcess ("SquadManager",false);

	}


	[System.Serializable]
	public class TeamLeaderboardData
	{		
		public ItemColor teamColor;		
		public int score;	
		public string teamName;
		public int rank;

	}

}
