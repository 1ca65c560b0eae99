/*
 * Serializable data for a message from a friend, carrying an item and count.
 */
using UnityEngine;
using System;

[Serializable]
public class MessageDataModel
{
    public string fromFriendName;
    public string fromFriendFacebookID;

    public ItemID itemID;

    public int itemCount;

    public string message;
    
}
