/*
 * Confirmation page for the row stored in DailyQuestItem.current. When enabled, it lists one item
 * counter per reward under root. On confirm, a complete quest is claimed through the manager,
 * fly-out items are spawned and the row is destroyed. The page returns to the previous page in
 * every case.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Yurowm.GameCore;

public class DailyQuestRewardWindow : MonoBehaviour
{
	[SerializeField] private Button confirmBtn;
	[SerializeField] private Transform root;
	DailyQuestItem curDetailItem;
    private void Start()
    {
		confirmBtn.onClick.AddListener(OnConfirmClicked);
    }
	public void OnEnable()
	{
		this.root.DestroyChilds();
		curDetailItem = DailyQuestItem.current;
		foreach (var item in curDetailItem.aQuest.quest.lRewardItems)
		{
			MyItemCounter counter = Content.GetItem<MyItemCounter>();
			counter.mTrans.SetParent(root);
			counter.mTrans.Reset();
			counter.Set(item.item, item.itemCount);
		}
	}
	public void OnDisable()
	{
		// Children are kept while page protection or a UI animation is active.
		if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0)
		{
			return;
		}
		root.DestroyChilds();
	}

	void OnConfirmClicked()
	{
		if (curDetailItem.aQuest.curCount >= curDetailItem.aQuest.quest.targetCount)
		{
			if (DailyQuestManager.main.GetReward(curDetailItem.aQuest))
			{
				List<RewardItem> itemInfoList = curDetailItem.aQuest.quest.lRewardItems;
				for (int i = 0; i < itemInfoList.Count; i++)
				{
					MyWinRewardManager.SpawnRewardItem(itemInfoList[i].item, confirmBtn.transform.position);
				}
			}

			Destroy(curDetailItem.gameObject);
			curDetailItem = null;
		}
		MonoBehaviourAssistant<UIAssistant>.main.ShowPreviousPage();
	}
}
