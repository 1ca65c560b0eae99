// Runs the program as a player does: `dotnet player.dll` with typed commands on standard input and
// settings in the environment, on a fresh data folder that later runs of the same test share.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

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

    // The saved player profile (CurrentUser's JSON in PlayerPrefs).
    JObject Prefs() {
        string file = Path.Combine(data, "PlayerPrefs.json");
        return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : JObject.Parse("{ ints: {}, floats: {}, strings: {} }");
    }

    public JObject Profile() {
        JObject prefs = JObject.Parse(File.ReadAllText(Path.Combine(data, "PlayerPrefs.json")));
        return JObject.Parse((string) prefs["strings"]["CurrentUser"]);
    }

    // Changes the saved player profile between two runs.
    public void EditProfile(Action<JObject> edit) {
        JObject prefs = Prefs();
        JObject user = JObject.Parse((string) prefs["strings"]["CurrentUser"] ?? "{ items: { life: 5 }, values: {}, sessions: {} }");
        edit(user);
        prefs["strings"]["CurrentUser"] = user.ToString();
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), prefs.ToString());
    }

    // Best scores of a mode's levels, as the profile keeps them.
    public void SetBestScores(string mode, params int[] scores) {
        EditProfile(user => {
            JObject levels = new JObject();
            for (int i = 0; i < scores.Length; i++) levels[(i + 1).ToString()] = new JObject { ["bestScore"] = scores[i] };
            user["sessions"][mode] = new JObject { ["levels"] = levels };
        });
    }

    // A run of the level, started straight after consent, on boards that repeat.
    public static Run Level(string level) {
        Run run = new Run();
        run.settings["GAME_SEED"] = "7";
        run.settings["GAME_TEST_LEVEL"] = level;
        return run;
    }

    // The board after the taps, played from the level's start on a fresh data folder.
    public string Replay(IEnumerable<string> taps) {
        Forget();
        return Play(new[] { "tap confirmBtn", "wait 3" }.Concat(taps).Append("screen").ToArray()).Last();
    }

    // Forgets all that the runs saved: the next run starts as a first launch.
    public void Forget() {
        if (Directory.Exists(data)) Directory.Delete(data, true);
    }

    public void Dispose() { Forget(); }
}
