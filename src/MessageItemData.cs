/*
 * One stored inbox message: a granted item, its amount, text and sender ID.
 */
using System;

[Serializable]
public class MessageItemData
{
    public ItemID item;
    public int itemCount;
    public string message;
    public string fromFriendID = "";
}
