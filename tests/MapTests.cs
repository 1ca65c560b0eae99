/*
 * Checks the level map by driving the game through lists of text commands and reading the
 * described screen text that comes back. Each test opens one Run in a using block. It reaches the
 * map through ToMap and unlocks levels by setting best scores for a mode between plays. Later Play
 * calls on the same Run check what the map kept from earlier ones, such as the cursor, the
 * background and the chosen mode. Disposing the Run at the end of the block ends that shared
 * state.
 */
using System.Linq;
using Xunit;

public class MapTests {
    /// <summary>
    /// The four steps from the launch menu to the map: confirm, wait, "just play", wait. Each wait
    /// lets the page change finish before the next tap.
    /// </summary>
    static readonly string[] toMap = { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1" };

    /// <summary>
    /// Returns a new array with the map steps first and the given commands after them, so the
    /// shared toMap array is never changed. Called with nothing, it only opens the map.
    /// </summary>
    static string[] ToMap(params string[] more) { return toMap.Concat(more).ToArray(); }

    /// <summary>
    /// Keeps the screen text before "episodeNodesRoot", so level numbers from the episode nodes
    /// can't satisfy the map's asserts. If that marker is missing, IndexOf gives -1 and Substring
    /// throws.
    /// </summary>
    static string MapPart(string screen) { return screen.Substring(0, screen.IndexOf("episodeNodesRoot")); }

    [Fact]
    public void FloorMapShowsReachedLevelsAndTapOpensThePopup() {
        using (Run run = new Run()) {
            run.Play("tap confirmBtn", "wait 1");
            run.SetBestScores("ClickMode", 600);
            // The screens come back in the order of the "screen" commands in the list: the map,
            // then the popup for level 2, then the map again after closing it.
            var screens = run.Play(ToMap("screen", "tap 2", "wait 1", "screen", "tap closeBtn", "wait 0.5", "tap 3", "wait 1", "screen"));
            string map = MapPart(screens[0]);
            Assert.Contains("levelNumber: \"1\"", map);
            Assert.Contains("star2: [star]", map);
            Assert.Contains("star3: [nostar]", map);
            Assert.Contains("levelNumber2: \"2\"", map);
            // One best score unlocks levels 1 and 2 only. So no "3" may appear on the map part,
            // and the later tap on 3 leaves the screen on LevelList.
            Assert.DoesNotContain("\"3\"", map);
            Assert.Contains("page LevelSelectedPopup", screens[1]);
            Assert.Contains("page LevelList", screens[2]);

            // Every level is shipped: with levels 1 to 11 won, level 12 opens its popup.
            run.SetBestScores("ClickMode", Enumerable.Repeat(600, 11).ToArray());
            // Eleven scores of 600 mark levels 1 to 11 as won, which makes level 12 the next one
            // that can be played.
            screens = run.Play(ToMap("tap 12", "wait 1", "screen"));
            Assert.Contains("page LevelSelectedPopup", screens[0]);
        }
    }

    [Fact]
    public void EpisodeNodeMovesTheCursorAndOpensThePopupAndTheBackgroundFollows() {
        using (Run run = new Run()) {
            // The map opens with the background of the level under the cursor.
            var screens = run.Play(ToMap("screen", "tap Node2", "wait 1", "screen", "tap Node1", "wait 1", "screen"));
            Assert.Contains("background: [meadow]", screens[0]);
            Assert.Contains("page LevelList", screens[1]);
            Assert.Contains("page LevelSelectedPopup", screens[2]);
            Assert.Contains("rule: \"Tap groups of two or more\"", screens[2]);

            // Two scores of 100 open level 3, whose node is tapped next to check that the
            // background changes from meadow to forest.
            run.SetBestScores("ClickMode", 100, 100);
            screens = run.Play(ToMap("tap Node3", "wait 1", "screen"));
            Assert.Contains("page LevelSelectedPopup", screens[0]);
            Assert.Contains("background: [forest]", screens[0]);

            // After a restart the cursor, the background and the episode list are at the last level tapped.
            Assert.Contains("background: [forest]", run.Play(ToMap("screen"))[0]);
            // Twenty-four scores open level 25. The following Play taps Node25, and a fresh Play
            // reads the episode label "25 ~ 26".
            run.SetBestScores("ClickMode", Enumerable.Repeat(100, 24).ToArray());
            run.Play(ToMap("tap Node25", "wait 1"));
            screens = run.Play(ToMap("screen"));
            Assert.Contains("mapNumber: \"25 ~ 26\"", screens[0]);
        }
    }

    [Fact]
    public void EpisodeListJumpsTheMapToAnOpenEpisode() {
        using (Run run = new Run()) {
            // One long list: the locked third episode, then episode "1 ~ 2", then a jump started
            // and cut short by backBtn before the map is opened again.
            var screens = run.Play(ToMap("drag minimap minimapTop", "wait 1", "tap 3 ~ 3", "wait 1", "screen", "tap 1 ~ 2", "wait 1", "screen",
                "drag minimap minimapTop", "wait 1", "tap 1 ~ 2", "tap backBtn", "wait 1", "tap justPlayBtn", "wait 1", "drag minimap minimapTop", "wait 1",
                "tap 1 ~ 2", "wait 1", "screen"));
            Assert.Contains("bgImage: [locked]", screens[0]);
            Assert.Contains("Coming soon", screens[0]);
            Assert.DoesNotContain("Coming soon", screens[1]);
            Assert.Contains("levelNumber2: \"1\"", screens[1]);
            // A jump cut short by leaving the map takes no card tap away.
            Assert.Contains("levelNumber2: \"1\"", screens[2]);
        }
    }

    [Fact]
    public void MinimapJumpsTheMapToTheLevelUnderIt() {
        using (Run run = new Run()) {
            var screens = run.Play(ToMap("drag minimap minimapTop", "wait 1", "screen", "drag minimap minimapBottom", "wait 1", "screen",
                "key escape", "wait 1", "tap justPlayBtn", "wait 1", "drag minimap minimapTop", "wait 1", "screen"));
            // The slider at 1 puts the focused floor at 30, past the shipped levels, which is why
            // "Coming soon" shows and level 1's node does not.
            Assert.Contains("minimap: slider 1\n        forcueseFloor: \"30\"", screens[0]);
            Assert.Contains("Coming soon", screens[0]);
            Assert.DoesNotContain("levelNumber2: \"1\"", screens[0]);
            Assert.Contains("levelNumber2: \"1\"", screens[1]);
            // Once the map has been left and opened again, the slider still works.
            Assert.Contains("Coming soon", screens[2]);
        }
    }

    [Fact]
    public void ModeButtonSwitchesMapsEachWithItsOwnLastLevel() {
        using (Run run = new Run()) {
            run.Play("tap confirmBtn", "wait 1");
            run.SetBestScores("SwapMode", 100, 100);
            // The first screen is the click map, the second the swap map after switching, and the
            // third the page reached by escape.
            var screens = run.Play(ToMap("screen", "tap SwapModeBtn", "wait 2", "screen", "key escape", "wait 1", "screen"));
            Assert.Contains("levelNumber2: \"1\"", MapPart(screens[0]));
            Assert.Contains("levelNumber2: \"3\"", MapPart(screens[1]));
            Assert.Contains("SwapModeBtn: [button]\n        selected", screens[1]);
            Assert.Contains("background: [meadow]", screens[1]);
            // Back on the map goes to the launch menu, not to the page that the switch passed.
            Assert.Contains("page LaunchMenu", screens[2]);

            // The last episode mode comes back after a restart.
            screens = run.Play(ToMap("screen"));
            Assert.Contains("levelNumber2: \"3\"", MapPart(screens[0]));

            // Played levels' stars that come back into view while the switch loads the mode's levels count none for now.
            run.SetBestScores("ClickMode", Enumerable.Repeat(600, 12).ToArray());
            // Switches modes while the map is dragged to the top, then checks only that nothing
            // was logged as an exception.
            run.Play(ToMap("tap ClickModeBtn", "wait 2", "drag minimap minimapTop", "wait 1", "tap ChainModeBtn", "wait 2"));
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void PopupShowsRuleAndBestStarsAndPlayNeedsALife() {
        using (Run run = new Run()) {
            run.Play("tap confirmBtn", "wait 1");
            run.SetBestScores("ClickMode", 600);
            // Waiting 3 lets the popup finish so its rule, picture and best stars can be read;
            // tapping play is then checked through the LevelPlay sound in the log.
            var screens = run.Play(ToMap("tap 1", "wait 3", "screen", "tap playBtn", "wait 0.5"));
            Assert.Contains("rulePicture: [click]", screens[0]);
            Assert.Contains("Tap groups of two or more", screens[0]);
            Assert.Contains("star2: [star]", screens[0].Substring(screens[0].IndexOf("bestStars")));
            Assert.DoesNotContain("star3", screens[0].Substring(screens[0].IndexOf("bestStars")));
            Assert.Contains("Sound: LevelPlay", run.log);

            // With no lives in the profile, the same tap on level 1 leads to NotEnoughLifes
            // instead of starting the level.
            run.EditProfile(user => user["items"]["life"] = 0);
            screens = run.Play(ToMap("tap 1", "wait 1", "screen"));
            Assert.Contains("page NotEnoughLifes", screens[0]);
        }
    }
}
