/*
 * One slot in a daily, weekly, league-division or treasure-hunter reward list, showing the item's
 * icon, count and unlock condition. Set fills the slot, then Refresh decides whether it can be
 * claimed. Refresh also reruns whenever ItemCounter.refresh fires; Awake subscribes and OnDestroy
 * unsubscribes. Tapping the get button sends a daily or weekly claim, guarded by a static flag
 * shared by all slots so only one claim runs at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyRewardItem : MonoBehaviour {
	public Text countLbl;
	public Text conditionLbl;
	public Image itemIcon;


	[SerializeField] private Color diableItemColor;

	private MyLeagueBase.LeagueType type;
	public int itemIndex;
	public int itemCondition;
	[SerializeField] private Button getBtn;

	public bool canReward;

	/// <summary>
	/// Shared by every slot, and OnDisable on any slot clears it, so hiding one slot unblocks taps
	/// on all of them.
	/// </summary>
	static public bool isProcessing; 
	void Awake()
	{
		ItemCounter.refresh += Refresh;
		getBtn.onClick.AddListener(OnclickedGetBtn);
	}
	void OnDisable()
	{
		isProcessing = false;
	}
	void OnDestroy()
	{
		ItemCounter.refresh -= Refresh;
	}

	/// <summary>
	/// Only Daily and Weekly recompute canReward. A slot is claimable when its condition is met and
	/// its index equals the manager's reward index, e.g. condition 30, daily score 45, index 2 with
	/// dailyRewardIndex 2. Other types keep the last canReward value.
	/// </summary>
	void Refresh()
	{
		switch (type) {
		case MyLeagueBase.LeagueType.Daily:
			canReward = itemCondition <= DailyMissionManager.main.dailyScore && itemIndex == DailyMissionManager.main.dailyRewardIndex ;
			break;
		case MyLeagueBase.LeagueType.Weekly:
			canReward = itemCondition <= DailyMissionManager.main.weeklyScore && itemIndex == DailyMissionManager.main.weeklyRewardIndex;
			break;
		}
		getBtn.interactable = canReward;		
		itemIcon.color = canReward ? Color.white : diableItemColor;

	}

	/// <summary>
	/// The button and condition label are shown for Daily, Weekly and LeagueDivision and hidden for
	/// TreasureHunter. The icon sprite is looked up by the reward item's text name.
	/// </summary>
	public void Set(int itemIndex,MyLeagueBase.LeagueType type,RewardItemInfo riInfo)
	{
		getBtn.gameObject.SetActive (false);
		this.type = type;
		this.itemIndex 	= itemIndex;

		switch (type) {
		case MyLeagueBase.LeagueType.Daily:
		case MyLeagueBase.LeagueType.Weekly:
		case MyLeagueBase.LeagueType.LeagueDivision:
			getBtn.gameObject.SetActive (true);
			conditionLbl.gameObject.SetActive (true);
			break;
		case MyLeagueBase.LeagueType.TreasureHunter:
			getBtn.gameObject.SetActive (false);
			conditionLbl.gameObject.SetActive (false);
			break;
		}

		itemIcon.sprite 	= MonoBehaviourAssistant<MyGameAssistant>.main	.GetSprite( riInfo.rewatdItem.item.ToString());
		countLbl.text 		= riInfo.rewatdItem.itemCount.ToString();
		itemCondition  		= riInfo.rewardCondition;
		conditionLbl.text 	= itemCondition.ToString();

		Refresh();
	}
		

	/// <summary>
	/// Always treated as a treasure-hunter slot, so the button and condition label stay hidden and
	/// itemCondition keeps its previous value.
	/// </summary>
	public void Set(int itemIndex,RewardItem rItem)
	{
		getBtn.gameObject.SetActive (false);
		this.type = MyLeagueBase.LeagueType.TreasureHunter;
		this.itemIndex 	= itemIndex;


		getBtn.gameObject.SetActive (false);
		conditionLbl.gameObject.SetActive (false);

		itemIcon.sprite 	= MonoBehaviourAssistant<MyGameAssistant>.main	.GetSprite( rItem.item.ToString());
		countLbl.text 		= rItem.itemCount.ToString();

		Refresh();
	}


	/// <summary>
	/// Taps are dropped while another claim runs, while the slot is not claimable, or while a
	/// previous page is protected or a UI animation is playing.
	/// </summary>
	void OnclickedGetBtn()
	{
		if (isProcessing)
			return;
		
		if (!canReward || UIAssistant.ProtectPreviousPage || CPanel.uiAnimation>0 )
			return;

		// On success the slot is refreshed and a reward icon is spawned at the slot icon's
		// position; the flag is cleared whatever the result.
		System.Action<bool> onReward = (bool b ) =>{

			if (b) {
				Refresh ();
				MyWinRewardManager.SpawnRewardItem (itemIcon.sprite,itemIcon.transform.position);
			}
			isProcessing = false;

		};

		// Only Daily and Weekly send a claim request; other taps wait until it has answered.
		isProcessing = true;
		switch (type) {
		case MyLeagueBase.LeagueType.Daily:
			DailyMissionManager.main.GetRewardItem (true, itemIndex ,onReward );
			break;
		case MyLeagueBase.LeagueType.Weekly:
			DailyMissionManager.main.GetRewardItem (false, itemIndex , onReward);
			break;
		}
	}
}
