/*
 * Plain serializable data holders for leaderboard rows and for rewards, where each reward pairs an
 * item and its count with a condition value.
 */
using System;
using UnityEngine;
using UV;

/// <summary>
/// Serializable lets Unity's serializer store and load these public fields.
/// </summary>
[Serializable]
public class LeaderboardResult
{
    public string userName;
    public string facebookID;
    public string userId;
    public int rank;
    public string score;
    public bool isMe;
}

[Serializable]
public class RewardItem
{
    public ItemID item;
    public int itemCount;
}

[Serializable]
public class RewardItemInfo
{
    public int rewardCondition;
    public RewardItem rewatdItem;
}
