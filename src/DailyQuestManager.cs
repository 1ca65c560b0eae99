/*
 * Keeps the day's active quests and their progress in the saved user data. Start first reads each
 * target's stored count. It then either rebuilds the active list from saved indices into
 * totalQuestList or picks a new list. AddQuestCount advances progress, GetReward pays out and
 * drops a finished quest, and ResetQuest zeroes every target's count and picks anew. Each of these
 * paths recounts finished quests and raises onCompleteQuest for listeners such as the counter
 * label.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;
using Newtonsoft.Json;
using MyUtils;

public class DailyQuestManager : MonoBehaviour
{
	private const string ActiveQuestListSaveKey = "AQL";
	private const string DailyQuestCountSaveKey = "DQC";
	public static DailyQuestManager main;
	const int QuestNum = 5;
	public List<Quest> totalQuestList = new List<Quest>();
	public List<ActiveQuest> activeQuest = new List<ActiveQuest>();
	/// <summary>
	/// Positions in totalQuestList of the active quests, saved as JSON under the AQL key so the
	/// list survives restarts.
	/// </summary>
	List<int> activeQuestListIndex = new List<int>();
	/// <summary>
	/// Holds one active quest per target, so the picked quests need distinct targets; Add rejects a
	/// repeated key.
	/// </summary>
	Dictionary<QuestTarget, ActiveQuest> dActiveQuest = new Dictionary<QuestTarget, ActiveQuest>();
	public Dictionary<QuestTarget, int> dQuestCount = new Dictionary<QuestTarget, int>();
	public int completedQuestCount;
	/// <summary>
	/// Starts as a no-op so it can be invoked when nothing is subscribed.
	/// </summary>
	public System.Action<int> onCompleteQuest = (a) => { };

	[System.Serializable]
	public class Quest
	{
		public int targetCount;
		public QuestTarget target;
		public Sprite iconSprite;
		[SerializeField] public List<RewardItem> lRewardItems = new List<RewardItem>();
	}

	[System.Serializable]
	public class ActiveQuest
	{
		public int curCount;
		public Quest quest;
	}

	private void Awake()
	{
		main = this;
	}
	private void Start()
	{
		foreach (var loopQuestTarget in System.Enum.GetValues(typeof(QuestTarget)).OfType<QuestTarget>().ToList())
		{
			int questCount = 0;
			// Progress is saved per target under DQC plus the enum name, for example DQCJam_Red. A
			// missing or unparsable value counts as 0.
			if (!int.TryParse(CurrentUser.main[DailyQuestCountSaveKey + loopQuestTarget.ToString()], out questCount))
				dQuestCount.Add(loopQuestTarget, 0);
			else
				dQuestCount.Add(loopQuestTarget, questCount);
		}

		string activeQuestListStr = CurrentUser.main[ActiveQuestListSaveKey];
		if (!string.IsNullOrEmpty(activeQuestListStr))
		{
			// Each saved index must still point into totalQuestList. The rebuilt quest takes its
			// target's saved count as its progress.
			activeQuestListIndex = JsonConvert.DeserializeObject<List<int>>(activeQuestListStr);
			activeQuestListIndex.ForEach(x =>
			{
				activeQuest.Add(new ActiveQuest
				{
					curCount = dQuestCount[totalQuestList[x].target],
					quest = totalQuestList[x]
				});
			});
			activeQuest.ForEach(x => dActiveQuest.Add(x.quest.target, x));
		}
		else
		{
			NewMakeQuestList();
		}
		CheckCompleteQuestCount();
	}

	private void CheckCompleteQuestCount()
	{
		completedQuestCount = 0;
		activeQuest.ForEach(x =>
		{
			if (x.curCount >= x.quest.targetCount)
				completedQuestCount++;
		});
		onCompleteQuest(completedQuestCount);
	}
	private void NewMakeQuestList()
	{
		activeQuestListIndex.Clear();
		activeQuest.Clear();
		dActiveQuest.Clear();
		// Picks QuestNum quests and records each one's index through IndexOf. The index list and
		// the user are then saved at once.
		totalQuestList.PickRandom(QuestNum).ToList().ForEach(x =>
		{
			activeQuestListIndex.Add(totalQuestList.IndexOf(x));
			activeQuest.Add(new ActiveQuest
			{
				curCount = 0,
				quest = x
			});
		});
		activeQuest.ForEach(x => dActiveQuest.Add(x.quest.target, x));
		CurrentUser.main[ActiveQuestListSaveKey] = JsonConvert.SerializeObject(activeQuestListIndex);
		CurrentUser.main.Save();
		CheckCompleteQuestCount();
	}
	public void ResetQuest()
	{
		List<QuestTarget> questTargetList = System.Enum.GetValues(typeof(QuestTarget)).OfType<QuestTarget>().ToList();
		string countZeroStr = 0.ToString();
		foreach (var loopQuestTarget in questTargetList)
		{
			CurrentUser.main[DailyQuestCountSaveKey + loopQuestTarget.ToString()] = countZeroStr;
		}

		NewMakeQuestList();
	}

	/// <summary>
	/// Does nothing when no active quest has this target. The stored count keeps growing past
	/// targetCount, and completion is recounted only once the target is reached.
	/// </summary>
	public void AddQuestCount(QuestTarget target, int count)
	{
		if (!dActiveQuest.ContainsKey(target))
			return;
		dActiveQuest[target].curCount += count;
		CurrentUser.main[DailyQuestCountSaveKey + target.ToString()] = dActiveQuest[target].curCount.ToString();
		if (dActiveQuest[target].curCount >= dActiveQuest[target].quest.targetCount)
		{
			CheckCompleteQuestCount();
		}
	}

	/// <summary>
	/// Returns false and changes nothing unless the quest is active and complete. Otherwise it adds
	/// each reward item's count to the user, removes the quest from the index list, the dictionary
	/// and the list, zeroes its saved count, saves, refreshes the counters and recounts.
	/// </summary>
	public bool GetReward(ActiveQuest aq)
	{
		if (!dActiveQuest.ContainsKey(aq.quest.target))
			return false;
		if (aq.curCount < aq.quest.targetCount)
			return false;

		foreach (var loopRewardItem in aq.quest.lRewardItems)
		{
			CurrentUser.main[loopRewardItem.item] += loopRewardItem.itemCount;
		}

		activeQuestListIndex.Remove(totalQuestList.IndexOf(aq.quest));
		CurrentUser.main[ActiveQuestListSaveKey] = JsonConvert.SerializeObject(activeQuestListIndex);
		dActiveQuest.Remove(aq.quest.target);
		activeQuest.Remove(aq);

		CurrentUser.main[DailyQuestCountSaveKey + aq.quest.target.ToString()] = 0.ToString();

		Online.main.Save();
		ItemCounter.RefreshAll();

		CheckCompleteQuestCount();
		return true;
	}

	/// <summary>
	/// The names are part of the save keys through ToString, so renaming or removing a value leaves
	/// its stored progress unread.
	/// </summary>
	public enum QuestTarget
	{
		SimpleChip_Red,
		SimpleChip_Blue,
		SimpleChip_Yellow,
		SimpleChip_Green,
		SimpleChip_Purple,
		SimpleChip_Orange,
		Jam_Red,
		Jam_Blue,
		Jam_Yellow,
		Jam_Green,
		Jam_Purple,
		Jam_Orange,
		SimpleBomb_Red,
		SimpleBomb_Blue,
		SimpleBomb_Yellow,
		SimpleBomb_Green,
		SimpleBomb_Purple,
		SimpleBomb_Orange,
		HorizontalBomb_Red,
		HorizontalBomb_Blue,
		HorizontalBomb_Yellow,
		HorizontalBomb_Green,
		HorizontalBomb_Purple,
		HorizontalBomb_Orange,
		VerticalBomb_Red,
		VerticalBomb_Blue,
		VerticalBomb_Yellow,
		VerticalBomb_Green,
		VerticalBomb_Purple,
		VerticalBomb_Orange,
		CrossBomb_Red,
		CrossBomb_Blue,
		CrossBomb_Yellow,
		CrossBomb_Green,
		CrossBomb_Purple,
		CrossBomb_Orange,
		LightningBomb_Red,
		LightningBomb_Blue,
		LightningBomb_Yellow,
		LightningBomb_Green,
		LightningBomb_Purple,
		LightningBomb_Orange,
		LifeBuoy_Red,
		LifeBuoy_Blue,
		LifeBuoy_Yellow,
		LifeBuoy_Green,
		LifeBuoy_Purple,
		LifeBuoy_Orange,

		//ETC
		GrayJamBomb,
		GraySimpleBomb,
		GrayHorizontalBomb,
		GrayVerticalBomb,
		GrayCrossBomb,
		GrayLightningBomb,
		Cake,
		Ingredient,
		Stone,
		Sandwich,
		MyBigBlock,
		MyRainbowBomb,
		MyRainbowBlock,
		MyContentWizard,
		MyNearReactionBlock,
		GummyBear,
		MyUFOBlock,

		TotalBomb,
		DirtCreator,
	}
}
