/*
 * Keeps four reward groups stored with ES3 under one key and, on each AddToStack call, raises
 * RewardStack once per reward of the current group, then moves to the next round. After the fourth
 * group it wraps back to the first. CreateRewards fills and saves placeholder groups, then reloads
 * them so the field holds the stored copy.
 */
using MEC;
using Sirenix.OdinInspector;
using UnityEngine;

public class PigInAPokeRewarder : MonoBehaviour
{
	public static event System.Action<Reward> RewardStack;

	// The localisation key of an item's name, from its short code.
	public static readonly string LocalizationItemFormat = "item_{0}_name";

	[Button("Create Random Rewards", ButtonSizes.Medium)]
	[ContextMenu("Create Random Rewards")]
	private void CreateRewards()
	{
		this.rewardGroupItems = new RewardGroup[4];
		for (int i = 0; i < 4; i++)
		{
			this.rewardGroupItems[i] = new RewardGroup();
			this.rewardGroupItems[i].rewardItems = new Reward[]
			{
				new Reward
				{
					rewardType = Reward.RewardType.BANK_BOOSTER,
					quantityToGive = 1,
					shortCode = "gems"
				},
				new Reward
				{
					rewardType = Reward.RewardType.BANK_BOOSTER,
					quantityToGive = 1,
					shortCode = "gold"
				},
				new Reward
				{
					rewardType = Reward.RewardType.BANK_BOOSTER,
					quantityToGive = 1,
					shortCode = "rubys"
				}
			};
		}
		ES3.Save<RewardGroup[]>("rewardstuff", this.rewardGroupItems);
		this.GetStoredRewards();
	}

	private void GetStoredRewards()
	{
		this.rewardGroupItems = ES3.Load<RewardGroup[]>("rewardstuff");
	}

	public void AddToStack()
	{
		// Rounds run 0 to 3; at 4 the index resets and the call repeats, so a fifth call hands out
		// group 0 again.
		if (this.currentRoundIndex < 4)
		{
			foreach (PigInAPokeRewarder.Reward reward in this.rewardGroupItems[this.currentRoundIndex].rewardItems)
			{
				// Handlers must be subscribed before this runs, since the event is invoked
				// directly.
				PigInAPokeRewarder.RewardStack.Invoke(reward);
			}
			this.currentRoundIndex++;
		}
		else
		{
			this.currentRoundIndex = 0;
			this.AddToStack();
		}
	}

	public RewardGroup[] rewardGroupItems;

	public int currentRoundIndex;

	[System.Serializable]
	public class Reward
	{
		public RewardType rewardType;

		public int quantityToGive;

		public string shortCode;

		// What the display reads: the item is the short code, the count the quantity, the icon the
		// sprite of the short code's name.
		public string item { get { return shortCode; } }

		public int count { get { return quantityToGive; } }

		/// <summary>
		/// Fetched anew on each read rather than stored.
		/// </summary>
		public Sprite icon { get { return MyGameAssistant.main.GetSprite(shortCode); } }

		public enum RewardType
		{
			NONE,
			BANK_BOOSTER,
			ITEM,
			MAP_ITEM
		}
	}
}
