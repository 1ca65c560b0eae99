/*
 * Holds one round's rewards, serialisable so ES3 can save the array.
 */
using System;
using UnityEngine;

[Serializable]
public class RewardGroup
{
	public PigInAPokeRewarder.Reward[] rewardItems;
}
