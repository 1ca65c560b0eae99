/*
 * One row of the daily quest list. Set fills in the progress text, the first reward's amount and
 * icon, and the quest icon, then tweens the slider from zero up to the current count over one
 * second. When no page animation is running, pressing the button stores this row in the static
 * current and opens the reward window, which reads that row.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;
using DG.Tweening;

public class DailyQuestItem : MonoBehaviour
{
	public static DailyQuestItem current;

	public Transform mTrans;
	[SerializeField] private Slider slider;
	[SerializeField] private Image questIcon;
	[SerializeField] private Image rewardItemIcon;
	[SerializeField] private Text curCountLbl;
	[SerializeField] private Text rewardItemCount;
	[SerializeField] private Button getBtn;
	public DailyQuestManager.ActiveQuest aQuest;
	DG.Tweening.Tweener twwener;

	private void Start()
	{
		getBtn.onClick.AddListener(GetBtnClicked);
	}
	public void Set(DailyQuestManager.ActiveQuest aq)
	{
		aQuest = aq;
		slider.minValue = 0;
		slider.maxValue = aq.quest.targetCount;
		slider.value = 0;
		curCountLbl.text = string.Format("{0}/{1}", aq.curCount, aq.quest.targetCount);
		rewardItemCount.text = aq.quest.lRewardItems[0].itemCount.ToString();
		rewardItemIcon.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(aq.quest.lRewardItems[0].item.ToString());
		twwener = DOVirtual.Float(0, aq.curCount, 1.0f, (a) =>
		{
			slider.value = a;
		});

		questIcon.sprite = aq.quest.iconSprite;
	}
	private void GetBtnClicked()
	{
		if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0)
		{
			return;
		}
		// This must be set before ShowPage, because the reward window reads current when it is
		// enabled.
		current = this;
		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("DailyQuestRewardWindow");
	}

	private void OnDisable()
	{
		twwener.Kill();
	}
}
