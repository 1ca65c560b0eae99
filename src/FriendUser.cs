/*
 * Parses a JSON object into a FriendUser, copying its user ID, Facebook ID and name, then storing
 * each level's best score in the click, swap and chain mode sessions. Any exception is logged and
 * null is returned.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using UnityEngine;
using Solsalor.GameCore;

public class FriendUser : User
{
    public string userID;

    public bool fake = false;
    public static FriendUser DeserializeJSON(string jsonRaw)
    {
        try{
            FriendUser result = new FriendUser();
            Dictionary<string, object> data = (Dictionary<string, object>)JSONUtility.Deserialize(jsonRaw);
            result.userID = (string)data.Get("userID");
            result.facebookID = (string)data.Get("fbID");
            result.name = (string)data.Get("name");

            // If a score key is absent, "as" yields null and the foreach throws, which sends the
            // whole parse to the catch.
            foreach(var k in data.Get("click_score") as Dictionary<string, object>)
            {
                int level = int.Parse(k.Key);
                // Keys are level numbers as text, so "3" becomes level 3; the value must unbox as
                // long before narrowing to int.
                result.GetSession(LevelAssistant.MyLevelMode.ClickMode).Set(level, new LevelStatistic() { bestScore = (int)(long)k.Value });
            }

            foreach(var k in data.Get("swap_score") as Dictionary<string, object>)
            {
                int level = int.Parse(k.Key);
                result.GetSession(LevelAssistant.MyLevelMode.SwapMode).Set(level, new LevelStatistic() { bestScore = (int)(long)k.Value });
            }

            foreach(var k in data.Get("chain_score") as Dictionary<string, object>)
            {
                int level = int.Parse(k.Key);
                result.GetSession(LevelAssistant.MyLevelMode.ChainMode).Set(level, new LevelStatistic() { bestScore = (int)(long)k.Value });
            }

            return result;
        }
        catch (Exception ex) {
            Debug.LogException(ex);
            return null;
        }
    }
}
