// Game class missing from the scripts: the register of running GameSparks requests, which blocks
// back keys and menu buttons while any of them runs; and the listener of the server's messages, each
// put in the inbox or shown by the message window of its short code.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Messages;
using Newtonsoft.Json;
using UnityEngine;

public static class MyGameSparkManager
{
    static readonly HashSet<string> processes = new HashSet<string>();

    // Runs before the first request, which always marks itself here first.
    static MyGameSparkManager()
    {
        EngineLoop.onReset += () => processes.Clear();
        ScriptMessage.Listener += OnScriptMessage;
    }

    public static bool IsSparkProcessing => processes.Count > 0;

    // Marks the named request as running (start) or finished.
    public static void SparkProcess(string key, bool start = true)
    {
        if (start)
            processes.Add(key);
        else
            processes.Remove(key);
    }

    // The message's data is a MyGameSparkMessage; the inbox's short code goes to the inbox, another
    // to the message window of its short code, and one with neither is dropped.
    static void OnScriptMessage(ScriptMessage message)
    {
        Debug.Log("MyGameSparkManager  message " + message.ExtCode + " " + message.JSONString);
        if (message.ExtCode == MyNotificationManager.MessageShortCode)
            MyNotificationManager.main.AddMessageItem(JsonConvert.DeserializeObject<MyGameSparkMessage>(message.Data.JSON));
        GameSparkMessageWindow window = Object.FindObjectsOfType<GameSparkMessageWindow>(true).FirstOrDefault(x => x.GetShortCode() == message.ExtCode);
        if (window)
            window.Show(JsonConvert.DeserializeObject<MyGameSparkMessage>(message.Data.JSON));
    }
}
