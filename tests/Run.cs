// Runs the program as the player does, on a fresh data folder, with its log kept for the test.
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Run : IDisposable {
    public readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly StringWriter log = new StringWriter();

    public Run(SystemLanguage language = SystemLanguage.English) {
        Application.persistentDataPath = data;
        Application.systemLanguage = language;
        Debug.output = log;
        Game.Start();
    }

    // Starts the program again on the same data folder.
    public void Restart() {
        PlayerPrefs.Save();
        Game.Start();
    }

    public string Do(params string[] commands) {
        StringWriter output = new StringWriter();
        foreach (string c in commands) Game.Run(c, output);
        return output.ToString();
    }

    public string Screen() { return Do("screen"); }

    public void Dispose() {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
