// Game class missing from the scripts: the register of running GameSparks requests, which blocks
// back keys and menu buttons while any of them runs.
using System.Collections.Generic;
using UnityEngine;

public static class MyGameSparkManager
{
    static readonly HashSet<string> processes = new HashSet<string>();

    static MyGameSparkManager()
    {
        EngineLoop.onReset += () => processes.Clear();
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
}
