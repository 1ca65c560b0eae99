/*
 * Rebuilds the quest list each time it is enabled: it clears the old rows, then creates and fills
 * one DailyQuestItem per active quest. The rows are cleared again on disable.
 */
using UnityEngine;
using Yurowm.GameCore;
public class DailyQuestWindow : MonoBehaviour
{
	[SerializeField] private Transform questItemRoot;
    private void OnEnable()
    {
		questItemRoot.DestroyChilds();
        foreach (var curActiveQuest in DailyQuestManager.main.activeQuest)
        {
			DailyQuestItem newQuestItem = Content.GetItem<DailyQuestItem>();
			newQuestItem.mTrans.SetParent(questItemRoot);
			newQuestItem.mTrans.Reset();
			newQuestItem.Set(curActiveQuest);
        }
    }

    private void OnDisable()
    {
		questItemRoot.DestroyChilds();
    }
}
