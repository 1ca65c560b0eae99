// Game class missing from the scripts: the reward settings for inviting friends.
using UnityEngine;

public class InviteFriendReward : MonoBehaviour
{
    // How many invited friends count towards the reward.
    public int MaxInviteFriend = 10;
}
