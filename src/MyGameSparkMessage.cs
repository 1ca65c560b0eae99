// Game class missing from the scripts: a message that the GameSparks server sends to the player
// (league results, gifts), with the items it carries.
using System;
using System.Collections.Generic;

[Serializable]
public class MyGameSparkMessage
{
    // The sender or the league that the message is about.
    public string identifiy;
    public string mssage;
    public List<ContentItem> lcontent = new List<ContentItem>();

    [Serializable]
    public class ContentItem
    {
        public string itemName;
        // An item's count, or the rank for league and squad results.
        public int itemCount;
    }
}
