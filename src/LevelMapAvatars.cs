/*
 * Assigns user IDs to avatar slots in order and shows each slot that has a UserAvatar. It destroys
 * slots past the ID count and ignores IDs past the slot count.
 */
using LFramework;
using UnityEngine;
using Yurowm.GameCore;

public class LevelMapAvatars : MonoBehaviour
{
    public Transform[] avatars;
    
    public void Set (params string[] userIDs)
    {
        for (var i = 0; i < userIDs.Length; i++)
        {
            if (i >= avatars.Length) break;
            var avatar = avatars[i].GetComponentInChildren<UserAvatar>(true);
            if (avatar)
            {
                avatar.facebookUserID = userIDs[i];
                avatars[i].gameObject.SetActive(true);
            }
        }
        for (var i = userIDs.Length; i < avatars.Length; i++)
            Destroy(avatars[i].gameObject);
    }
}
