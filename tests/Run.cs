// Runs the program as a player does: `dotnet player.dll` with typed commands on standard input and
// settings in the environment, on a fresh data folder that later runs of the same test share.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

public class Run : IDisposable {
    public readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> settings = new Dictionary<string, string>();
    public string log = "";

    public Run(string language = "English") {
        settings["GAME_DATA"] = data;
        settings["GAME_LANGUAGE"] = language;
    }

    // One start of the program; returns each `screen` it printed, in order.
    public List<string> Play(params string[] commands) {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "player.dll")) {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        foreach (KeyValuePair<string, string> s in settings) start.Environment[s.Key] = s.Value;
        using (Process p = Process.Start(start)) {
            var error = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            log += error.Result;
            return output.Split("scene ").Skip(1).Select(s => "scene " + s).ToList();
        }
    }

    public void Dispose() {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }
}
