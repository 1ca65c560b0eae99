/*
 * Shows the manager's count of finished quests in a label, hides the label at zero, and updates it
 * whenever the manager reports a new count.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class DailyQuestCompleteCounter : MonoBehaviour
{
	[SerializeField] private Text countLbl;

	private void OnEnable()
	{
		DailyQuestManager.main.onCompleteQuest += OnCompleteQuest;
		OnCompleteQuest(DailyQuestManager.main.completedQuestCount);
	}
	private void OnDisable()
	{
		DailyQuestManager.main.onCompleteQuest -= OnCompleteQuest;
	}

	private void OnCompleteQuest(int count)
	{
		countLbl.text = count.ToString();
		countLbl.gameObject.SetActive(count > 0);
	}
}
