using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;
using Yurowm.GameCore;

public class SavedDataWindowTests {
    [Fact]
    public void PicksRecordAOrBThenConfirms() {
        string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = data;
        StringWriter log = new StringWriter();
        Debug.output = log;
        StringWriter output = new StringWriter();
        Game.Start();
        foreach (string c in new[] { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 0.5" }) Game.Run(c, output);
        // Nothing in the game opens this page (its OpenWindow is never started): the test does.
        UIAssistant.main.ShowPage("SelectSavedDataWindow");
        Game.Run("wait 0.5", output);
        string before = Player.Screen.Describe();
        Game.Run("tap bBtn", output);
        Game.Run("tap aBtn", output);
        string picked = Player.Screen.Describe();
        Game.Run("tap confirmBtn", output);
        Game.Run("wait 0.5", output);
        string after = Player.Screen.Describe();
        Directory.Delete(data, true);

        Assert.DoesNotContain("confirmBtn", before);
        Assert.Contains("aSelectedImage: [image]", picked);
        Assert.DoesNotContain("bSelectedImage", picked);
        Assert.Contains("confirmBtn: [button]", picked);
        Assert.Contains("SelectSavedDataWindow  SelectBtn   True", log.ToString());
        Assert.Contains("page LevelList", after);
    }
}
