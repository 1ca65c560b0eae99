/*
 * Drives the game through scripted command lists of taps, waits and "screen" dumps via Run, then
 * checks the dumped text, the log and the saved profile. ToMap puts the two start-up taps before a
 * test's own commands, and Watch takes timed samples. Shown turns those samples into the sequence
 * of values a counter passed through. The tests cover inbox gifts, the win and map coin counters,
 * the pig-in-a-poke rounds, the login reward hint, map gift boxes, life refills and the store
 * tabs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MetaTests {
    /// <summary>
    /// Every map-based run taps confirmBtn and then justPlayBtn, waiting a second after each,
    /// before the caller's commands run.
    /// </summary>
    static string[] ToMap(params string[] more) { return new[] { "tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1" }.Concat(more).ToArray(); }

    // A screen after each of that many waits.
    static string[] Watch(int times, string wait) { return Enumerable.Repeat(new[] { "wait " + wait, "screen" }, times).SelectMany(c => c).ToArray(); }

    // The numbers that the label showed, each once, in order.
    static List<int> Shown(IEnumerable<string> screens, string label) {
        // The regex captures the digits in `label: "123"`. Distinct keeps each value at its first
        // appearance, so frames that hold a number count once: samples 100, 100, 150, 300 give
        // [100, 150, 300].
        return screens.Select(s => Regex.Match(s, label + ": \"(\\d+)\"")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).Distinct().ToList();
    }

    [Fact]
    public void InboxGiftsPayOnceAndStayGoneAfterARestart() {
        using (Run run = new Run()) {
            // The three screens are taken after opening the inbox, after switching to the message
            // tab, and after collecting the gift.
            var screens = run.Play(ToMap("tap inboxBtn", "wait 1", "screen", "tap OkBtn", "wait 1", "tap messageTab", "wait 1", "screen",
                "tap getBtn", "wait 2", "screen"));
            Assert.Contains("message: \"A gift to start with: 3 gloves\"", screens[0]);
            Assert.Contains("messageLbl: \"Welcome! Here is a gift to start with.\"", screens[1]);
            Assert.Contains("gloveCount: \"3\"", screens[1]);
            Assert.Contains("coinCount: \"100\"", screens[2]);
            Assert.DoesNotContain("MessageItem", screens[2]);

            // The server's inbox message comes before the inbox loads, and joins the saved ones.
            File.WriteAllText(run.settings["GAME_SPARKS_REPLIES"] = Path.Combine(run.data, "replies.json"), @"{ ""ScriptMessage"": [ { ""extCode"": ""Mg_MessageBox"",
                ""data"": { ""identifiy"": ""f1"", ""mssage"": ""From the team"", ""lcontent"": [ { ""itemName"": ""coin"", ""itemCount"": 5 } ] } } ] }");
            // This is a second play on the same Run, so the profile from the first play carries
            // over and the collected gift must not come back.
            screens = run.Play(ToMap("tap inboxBtn", "wait 1", "screen", "tap messageTab", "wait 1", "screen"));
            Assert.DoesNotContain("3 gloves", screens[0]);
            Assert.Contains("message: \"Welcome!\"", screens[0]);
            Assert.DoesNotContain("Here is a gift", screens[1]);
            Assert.Contains("messageLbl: \"From the team\"\n            nameLbl: \"friend\"\n            itemCountLbl: \"5\"\n            getBtn: [button]", screens[1]);
            // Showing the server's message does not pay it: the coin total is still the 100 from
            // the first gift.
            Assert.Equal(100, (int) run.Profile()["items"]["coin"]);
            // The reply file is still set, so another play brings the server message in again, and
            // the message tab then shows "From the team" twice.
            Assert.Equal(2, Regex.Matches(run.Play(ToMap("tap inboxBtn", "wait 1", "tap messageTab", "wait 1", "screen"))[0], "From the team").Count);
        }
    }

    [Fact]
    public void WinCoinsFlyToTheCounterWhichCountsUpToThePaidTotal() {
        using (Run run = Run.Level("SwapMode 1 ai")) {
            // 60 samples, 0.2 seconds apart, watch about 12 seconds of the win screen's coin
            // animation.
            var screens = run.Play(new[] { "tap confirmBtn", "wait 2", "tap answer0", "wait 3" }.Concat(Watch(60, "0.2")).ToArray());
            // The reward's amount floats where the coins start, and goes.
            Assert.Contains(screens, s => s.Contains("RewardText\n        label: \"300\""));
            Assert.DoesNotContain("RewardText", screens.Last());
            var shown = Shown(screens, "coinLbl");
            // More than two distinct values means the counter stepped through middle values rather
            // than jumping straight to the total. The message lists the values if this fails.
            Assert.True(shown.Count > 2, string.Join(",", shown));
            // The values must never go down.
            Assert.Equal(shown.OrderBy(c => c), shown);
            Assert.Equal(300, shown.Last());
            Assert.Equal(300, (int) run.Profile()["items"]["coin"]);
        }
    }

    [Fact]
    public void PigInAPokeAnnouncesEachRoundAndStartsAgainAfterTheFourth() {
        using (Run run = new Run()) {
            // The five openBtn taps come with no waits between them, so every round is asked for
            // in quick succession.
            string shown = run.Play(ToMap("tap pigInAPokeBtn", "wait 1", "tap openBtn", "tap openBtn", "tap openBtn", "tap openBtn", "tap openBtn", "screen"))[0];
            Assert.Contains("itemIcon: [gold]\n          countLbl: \"Gold (x1)\"", shown);
            // RewardStack log entries are grouped in threes, one group per round. Exactly 15
            // entries, each group gems, gold, rubys, are needed for five equal rounds.
            Assert.Equal(Enumerable.Repeat("gems x1,gold x1,rubys x1", 5), Regex.Matches(run.log, "RewardStack (.*)").Select(m => m.Groups[1].Value)
                .Chunk(3).Select(c => string.Join(",", c)));
            Assert.DoesNotContain("Exception", run.log);
        }
    }

    [Fact]
    public void LoginRewardHintShowsUntilTheRewardFlagIsSet() {
        using (Run run = new Run()) {
            // The hint must show both after confirmBtn and after justPlayBtn.
            Assert.All(run.Play("tap confirmBtn", "wait 1", "screen", "tap justPlayBtn", "wait 1", "screen"),
                s => Assert.Contains("loginRewardHint\n        label: \"Log in with Facebook for a reward\"", s));
            run.EditProfile(user => user["items"]["rewardFBlogin"] = 1);
            Assert.All(run.Play("tap confirmBtn", "wait 1", "screen", "tap justPlayBtn", "wait 1", "screen"), s => Assert.DoesNotContain("loginRewardHint", s));

            // A Facebook log-in sets the flag and pays its coins.
            run.Forget();
            // After Forget, the signed-in setting is the only thing that should hide the hint and
            // bring the map's coin count to 100.
            run.settings["GAME_FACEBOOK"] = "signed-in";
            string map = run.Play(ToMap("screen"))[0];
            Assert.DoesNotContain("loginRewardHint", map);
            Assert.Contains("coinCount: \"100\"", map);
        }
    }

    [Fact]
    public void GiftBoxOnTheMapPaysItsCoinsOnceAndStaysGone() {
        using (Run run = new Run()) {
            // A second tap while the box opens takes nothing more.
            var screens = run.Play(ToMap(new[] { "screen", "tap GiftBox0", "tap GiftBox0" }.Concat(Watch(30, "0.1")).ToArray()));
            // screens[0] is taken before either tap, while the box is still on the map.
            Assert.Contains("GiftBox0: [giftBox]", screens[0]);
            Assert.DoesNotContain("GiftBox0", screens.Last());
            int coins = (int) run.Profile()["items"]["coin"];
            // The payout is not a fixed amount, so the test only checks that it lies between 20
            // and 49.
            Assert.InRange(coins, 20, 49);
            // Box index 0 is recorded as used in the saved objects.
            Assert.Equal("[0]", (string) run.Profile()["objects"]["consumedGiftBoxes"]);
            // The map's counter counts up from the old total to the new one.
            var shown = Shown(screens, "coinCount");
            Assert.Equal(shown.OrderBy(c => c), shown);
            Assert.Equal(coins, shown.Last());

            // A new play on the same profile shows box 0 still gone while box 1 remains.
            string again = run.Play(ToMap("screen"))[0];
            Assert.DoesNotContain("GiftBox0", again);
            Assert.Contains("GiftBox1: [giftBox]", again);
        }
    }

    [Fact]
    public void QuittingALevelTakesALifeThatComesBackAfterTheRefillTime() {
        using (Run run = Run.Level("ClickMode 4")) {
            string map = run.Play("tap confirmBtn", "wait 3", "tap pauseBtn", "wait 1", "tap quitBtn", "wait 4", "screen")[0];
            // One of the five hearts is tinted and the count drops to 4.
            Assert.Contains("heart3: [heart]\n        heart4: [heart tinted]\n        lifeCount: \"4\"", map);

            // Before the half hour the life is still out; unlimited lives show every heart.
            run.settings.Remove("GAME_TEST_LEVEL");
            run.settings["GAME_TIME_SHIFT"] = "0.25";
            // screens[0] is the plain map; screens[1] comes after the inbox dialogs are dismissed.
            var screens = run.Play(ToMap("screen", "tap inboxBtn", "wait 1", "tap OkBtn", "wait 1", "tap OkBtn", "wait 1", "tap closeBtn", "wait 1", "screen"));
            Assert.Contains("lifeCount: \"4\"", screens[0]);
            Assert.Contains("heart4: [heart]\n        lifeCount: \"4\"", screens[1]);

            run.settings["GAME_TIME_SHIFT"] = "1";
            // With the larger time shift the life is back, and the count reads 5.
            Assert.Contains("heart4: [heart]\n        lifeCount: \"5\"", run.Play(ToMap("screen"))[0]);
        }
    }

    [Fact]
    public void EachStoreButtonOpensTheStoreOnItsOwnTab() {
        using (Run run = new Run()) {
            // Each name builds both the button tapped ("<name>StoreBtn") and the goods section
            // expected ("<name>Goods").
            string[] tabs = { "Currency", "Life", "SingleUseItem", "MultiUseItem" };
            // Each store button is opened, dumped and closed. Then the currency store is opened
            // again and LifeTab is tapped, giving five screens in all.
            var screens = run.Play(ToMap(tabs.SelectMany(t => new[] { "tap " + t + "StoreBtn", "wait 1", "screen", "tap closeBtn", "wait 1" })
                .Concat(new[] { "tap CurrencyStoreBtn", "wait 1", "tap LifeTab", "screen" }).ToArray()));
            // Last, a tapped tab replaces the shown one.
            string[] shown = tabs.Append("Life").ToArray();
            for (int i = 0; i < shown.Length; i++) {
                Assert.Contains("page Store", screens[i]);
                // Every "<word>Goods:" label on the screen is collected, so exactly one section,
                // the expected one, may be shown.
                Assert.Equal(new[] { shown[i] + "Goods" }, Regex.Matches(screens[i], "(\\w+Goods):").Select(m => m.Groups[1].Value));
            }
        }
    }
}
