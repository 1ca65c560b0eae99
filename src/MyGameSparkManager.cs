// Game class missing from the scripts: the register of running GameSparks requests, which blocks
// back keys and menu buttons while any of them runs; and the listener of the server's messages, each
// shown by the message window of its short code.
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

    // The message's data is a MyGameSparkMessage; a short code with no window is dropped.
    static void OnScriptMessage(ScriptMessage message)
    {
        Debug.Log("MyGameSparkManager  message " + message.ExtCode + " " + message.JSONString);
        GameSparkMessageWindow window = Object.FindObjectsOfType<GameSparkMessageWindow>(true).FirstOrDefault(x => x.GetShortCode() == message.ExtCode);
        if (window)
            window.Show(JsonConvert.DeserializeObject<MyGameSparkMessage>(message.Data.JSON));
    }
}
