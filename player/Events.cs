// The game scene's event modes on the game server, as the scene file would hold them: the league
// division, treasure hunter and squad managers with their rewards and level folders, their mode
// buttons on the map (greyed until their league is known), the server's message windows, and their
// pages: the league's menu of levels with its cursor, level popup, win and lose pages and global
// board; the treasure hunt's menu, level popup, reward window and board; the squad's team choice,
// standings and team icon.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    /// <summary>
    /// Adds the three event modes to the scene in one call, which GameScene.Build makes last. Build
    /// first adds the level folders and the league, treasure and squad managers under the managers
    /// object, then the shared message windows, and then hands the same levelList, pages and item
    /// counter to one builder per mode. Each mode builder makes its map button through ModeButton,
    /// its panels through GameScene.Panel and its pages through GameScene.Page, so page names used
    /// in button listeners must match those strings exactly. Build needs a LevelAssistant already
    /// under managers, and the "MyItemCounter" and "LeaderboardItem" prefabs already in
    /// content.cItems.
    /// </summary>
    public static class Events {
        public static void Build(UIAssistant ui, Transform managers, Content content, Transform pages, CPanel levelList) {
            // GetComponentInChildren with true also finds an inactive LevelAssistant; if there is
            // none, the next line throws a NullReferenceException.
            LevelAssistant levels = managers.GetComponentInChildren<LevelAssistant>(true);
            levels.lFolderNames.Add(new LevelDesignInfo { FolderName = LevelAssistant.MyLevelMode.LeagueDivision });
            levels.lFolderNames.Add(new LevelDesignInfo { FolderName = LevelAssistant.MyLevelMode.TreasureHunter });
            levels.lFolderNames.Add(new LevelDesignInfo { FolderName = LevelAssistant.MyLevelMode.Squad });
            // One reward list per ranking place, first place first: place 1 gets 300 coins and 2
            // gloves, place 2 gets 200 coins and place 3 gets 100 coins. The same list object goes
            // to every league tier below and to the squad's team reward.
            List<RankingRewardItemList> ranks = new List<RankingRewardItemList> { Rewards(ItemID.coin, 300, ItemID.glove, 2),
                Rewards(ItemID.coin, 200), Rewards(ItemID.coin, 100) };
            Builder.Make<LeagueDivisionManager>(managers, "LeagueDivisionManager", "bronzeReward", ranks, "silverReward", ranks, "goldReward", ranks,
                "platinumReward", ranks, "diamondReward", ranks, "ultimateReward", ranks);
            // Two level-clear rewards, a glove and then a firework. LastLevelNumber 2 matches the
            // two treasure buttons that TreasureHunter makes.
            Builder.Make<TreasureHunterManager>(managers, "TreasureHunterManager", "levelClearReward",
                new List<RankingRewardItemList> { Rewards(ItemID.glove, 1), Rewards(ItemID.firework, 1) }, "LastLevelNumber", 2);
            List<SpriteInfo> teams = new List<SpriteInfo>();
            // Six teams in a fixed order. Each sprite is loaded from Resources by colour plus
            // "Team", so Red gives "RedTeam", and Resources.Load returns null when there is no
            // such sprite. The squad's toggles and standings rows both follow this order.
            foreach (ItemColor color in new[] { ItemColor.Red, ItemColor.Blue, ItemColor.Yellow, ItemColor.Orange, ItemColor.Purple, ItemColor.Green })
                teams.Add(new SpriteInfo { color = color, sprite = Resources.Load<Sprite>(color + "Team") });
            Builder.Make<SquadManager>(managers, "SquadManager", "lspriteInfo", teams, "teamReward", ranks);

            // Find returns null when no content item is named "MyItemCounter", and the
            // GetComponent call then throws. The counter found here is shared by the message
            // windows, the treasure hunt's reward window and the squad's reward window.
            MyItemCounter counter = content.cItems.Find(x => x.name == "MyItemCounter").GetComponent<MyItemCounter>();
            MessageWindow<LeagueDivisionStartMessageWindow>(levelList, "LeagueDivisionStart", counter);
            MessageWindow<LeagueDivisionRewardMessageWindow>(levelList, "LeagueDivisionReward", counter);

            // Each mode adds its button to levelList in call order, league first.
            LeagueDivision(ui, content, pages, levelList);
            TreasureHunter(ui, managers, content, pages, levelList, counter);
            Squad(ui, pages, levelList, counter, teams);
        }

        /// <summary>
        /// Builds a reward list from alternating item and count arguments. Rewards(ItemID.coin,
        /// 300, ItemID.glove, 2) adds coin×300 at i = 0 and glove×2 at i = 2, then stops at i = 4.
        /// The i + 1 bound drops a trailing item that has no count, and no arguments give an empty
        /// list. Each item must be a boxed ItemID and each count a boxed int, or the unboxing cast
        /// throws InvalidCastException.
        /// </summary>
        static RankingRewardItemList Rewards(params object[] itemsAndCounts) {
            RankingRewardItemList list = new RankingRewardItemList();
            for (int i = 0; i + 1 < itemsAndCounts.Length; i += 2)
                list.lRewardItems.Add(new RewardItem { item = (ItemID) itemsAndCounts[i], itemCount = (int) itemsAndCounts[i + 1] });
            return list;
        }

        // The mode's button on the map; its mask turns its click off until the league is known.
        static LevelModeChangeBtn ModeButton(CPanel levelList, LevelAssistant.MyLevelMode mode) {
            // The object is named after the mode, so Squad gives "SquadBtn". Its button field
            // starts null; the Button is added next, and the mask gets that Button's object as its
            // target, along with a CanvasGroup added to the mode button itself.
            LevelModeChangeBtn modeBtn = Builder.Make<LevelModeChangeBtn>(levelList.transform, mode + "Btn", "button", null, "mode", mode);
            Button button = modeBtn.gameObject.AddComponent<Button>();
            Builder.Make<LeagueInitalizedMask>(modeBtn.transform, "mask", "targetLeague", mode, "targetGos", new[] { button.gameObject },
                "canvasGroup", modeBtn.gameObject.AddComponent<CanvasGroup>(), "isButton", true);
            // Returned so that Squad can put its team icon on the button.
            return modeBtn;
        }

        // A window of the server's messages with that short code, hidden until one comes.
        static T MessageWindow<T>(CPanel parent, string shortCode, MyItemCounter counter) where T : GameSparkMessageWindow {
            // The object is named after the code, so "SquadReward" gives "SquadRewardMessage"; the
            // shared counter goes in as its item.
            T window = Builder.Make<T>(parent.transform, shortCode + "Message", "shortCode", shortCode, "item", counter);
            window.gameObject.SetActive(false);
            return window;
        }

        // A menu's way back to the map.
        static void BackToMap(CPanel menu) {
            // The back button's field starts null and its Button is added afterwards;
            // AndroidBackButton lets the device's back key press it as well.
            LevelModeChangeBtn back = Builder.Make<LevelModeChangeBtn>(menu.transform, "backBtn", "button", null, "goToCurEpisodeMode", true);
            back.gameObject.AddComponent<Button>();
            back.gameObject.AddComponent<AndroidBackButton>();
        }

        static void LeagueDivision(UIAssistant ui, Content content, Transform pages, CPanel levelList) {
            ModeButton(levelList, LevelAssistant.MyLevelMode.LeagueDivision);

            CPanel menu = GameScene.Panel<CPanel>(ui, pages, "LeagueDivisionMenu", false);
            List<LeagueDivisionLevelButton> nodes = new List<LeagueDivisionLevelButton>();
            // Three level nodes, level1 to level3, stacked upward 200 apart: n = 1 sits at y 200
            // and n = 3 at y 600.
            for (int n = 1; n <= 3; n++) {
                LeagueDivisionLevelButton node = Builder.Make<LeagueDivisionLevelButton>(menu.transform, "level" + n, "levelNumber", n,
                    "mTrans", null, "ani", null, "sound", null);
                node.gameObject.AddComponent<Button>();
                // mTrans is passed as null and set here to the node's own transform, once the
                // object exists.
                node.mTrans = node.transform;
                ((RectTransform) node.transform).anchoredPosition = new Vector2(0f, n * 200f);
                // Each mark is a GameObject the node already holds. It gets an Image whose sprite
                // shares the mark's name, such as "lockIcon".
                foreach (string mark in new[] { "lockIcon", "curLevelImage", "hardMark" })
                    ((GameObject) Builder.Get(node, mark)).AddComponent<Image>().sprite = Resources.Load<Sprite>(mark);
                LeagueDivisionScoreStar stars = node.stars;
                // The star transforms go in star1, star2, star3 order.
                Builder.Set(stars, "starTrans", new[] { "star1", "star2", "star3" }.Select(s => ((Image) Builder.Get(stars, s)).transform).ToArray());
                Builder.Set(stars, "onStarSprite", Resources.Load<Sprite>("star"));
                Builder.Set(stars, "offStarSprite", Resources.Load<Sprite>("nostar"));
                nodes.Add(node);
            }
            // The cursor gets the nodes in level order, with a tween time of 0.5.
            LeagueDivisionLevelCursor cursor = Builder.Make<LeagueDivisionLevelCursor>(menu.transform, "cursor", "lBtns", nodes, "tweenTime", 0.5f);
            ((GameObject) Builder.Get(cursor, "marker")).AddComponent<Image>().sprite = Resources.Load<Sprite>("cursor");
            // Reaching level 2 gives 50 coins. btn is passed as null and set on the next line,
            // once the Button exists.
            LeagueDivisionLevelReachRewardBtn reach = Builder.Make<LeagueDivisionLevelReachRewardBtn>(menu.transform, "reachRewardBtn",
                "canRewardLevelNumber", 2, "lItems", Rewards(ItemID.coin, 50).lRewardItems, "btn", null);
            Builder.Set(reach, "btn", reach.gameObject.AddComponent<Button>());
            Button boardBtn = Builder.Make<Button>(menu.transform, "leaderboardBtn");
            // The page name must match exactly the board page registered at the end of this
            // method, space included.
            boardBtn.onClick.AddPersistentListener(ui, "ShowPage", "LD GlobalLeaderboard");
            BackToMap(menu);
            // This page holds only the menu. The popup and board pages below list the menu
            // together with their own panel.
            GameScene.Page(ui, "LeagueDivisionMenu", menu);

            CPanel popup = GameScene.Panel<CPanel>(ui, pages, "LeagueLevelSelectedPopup", false);
            Builder.Make<MyCompetitionStartBtn>(popup.transform, "playBtn", "mode", MyCompetitionStartBtn.Mode.Division, "button", null);
            LevelBoard(popup, content, LevelAssistant.MyLevelMode.LeagueDivision);
            GameScene.BackButton(popup.transform, "closeBtn", true, null);
            GameScene.Page(ui, "LeagueLevelSelectedPopup", menu, popup);

            CPanel win = GameScene.Panel<CPanel>(ui, pages, "LeagueDivisionWin", false);
            Builder.Make<Text>(win.transform, "score").gameObject.AddComponent<ScoreCounter>();
            Builder.Make<MySessionPlayNextLevelBtn>(win.transform, "nextBtn");
            Builder.Make<MySessionActionBtn>(win.transform, "closeBtn", "Mode", SessionAssistant.NextStep.JustQuit);
            GameScene.Page(ui, "LeagueDivisionWin", win);
            CPanel lose = GameScene.Panel<CPanel>(ui, pages, "LeagueDivisionLose", false);
            Builder.Make<MySessionRestartLevelBtn>(lose.transform, "retryBtn");
            Builder.Make<MySessionActionBtn>(lose.transform, "closeBtn", "Mode", SessionAssistant.NextStep.JustQuit);
            GameScene.Page(ui, "LeagueDivisionLose", lose);

            // Same string as the leaderboard button's listener above.
            CPanel board = GameScene.Panel<CPanel>(ui, pages, "LD GlobalLeaderboard", false);
            GameScene.BackButton(board.transform, "closeBtn", true, null);
            // The row prefab is built, and also added to content, by LeagueRowPrefab.
            Builder.Make<LeagueDivisionGlobalLeaderboard>(board.transform, "board", "leaderboardItem", LeagueRowPrefab(content));
            GameScene.Page(ui, "LD GlobalLeaderboard", menu, board);

            // The rewards of a board's place or of a level reached; "ItemViewWindow" shows over any page.
            MyItemViewWindow items = GameScene.Panel<MyItemViewWindow>(ui, pages, "ItemViewWindow", false);
            // This window has no page of its own; its close button only deactivates its object.
            Builder.Make<Button>(items.transform, "closeBtn").onClick.AddPersistentListener(items.gameObject, "SetActive", false);
        }

        // The scores of the selected level of a league or treasure hunt.
        static void LevelBoard(CPanel popup, Content content, LevelAssistant.MyLevelMode mode) {
            // This throws if no content item is named "LeaderboardItem". The board's levelMode is
            // set to the mode passed in.
            Builder.Make<Leaderboard>(popup.transform, "levelBoard", "lbItem", content.cItems.Find(x => x.name == "LeaderboardItem").GetComponent<LeaderboardItem>(), "levelMode", mode);
        }

        // A row of the league's board: the first three places wear a crown.
        static LeagueDivisionGloableLeaderboardItem LeagueRowPrefab(Content content) {
            LeagueDivisionGloableLeaderboardItem row = Builder.Prefab<LeagueDivisionGloableLeaderboardItem>("LeagueBoardRow");
            row.crowns = new List<GameObject>();
            // crown1 to crown3 go into crowns at indexes 0 to 2, matching places 1 to 3.
            for (int i = 1; i <= 3; i++) {
                Image crown = Builder.Make<Image>(row.transform, "crown" + i);
                crown.sprite = Resources.Load<Sprite>("crown");
                row.crowns.Add(crown.gameObject);
            }
            // itemViewBtn is a GameObject on the row; the Button added to it calls the row's
            // ShowBtn.
            row.itemViewBtn.AddComponent<Button>().onClick.AddPersistentListener(row, "ShowBtn");
            // The row is added to content as well as returned for the board.
            content.cItems.Add(row.gameObject);
            return row;
        }

        static void TreasureHunter(UIAssistant ui, Transform managers, Content content, Transform pages, CPanel levelList, MyItemCounter counter) {
            ModeButton(levelList, LevelAssistant.MyLevelMode.TreasureHunter);

            CPanel menu = GameScene.Panel<CPanel>(ui, pages, "TreasureHunterMenu", false);
            // A text counter of the player's coins.
            Builder.Make<Text>(menu.transform, "coins").gameObject.AddComponent<ItemCounter>().itemID = ItemID.coin;
            // Named treasure1 and treasure2, each given its level number.
            for (int n = 1; n <= 2; n++)
                Builder.Make<TreasureHunterLevelBtn>(menu.transform, "treasure" + n, "levelNmber", n);
            // Clearing every treasure level gives 500 coins.
            Builder.Make<THAllCompleteRewardBtn>(menu.transform, "allClearBtn", "completRewardItem", Rewards(ItemID.coin, 500)).gameObject.AddComponent<Button>();
            Builder.Make<TreasureHunterGlobalLeaderboard>(menu.transform, "board", "lbItem",
                content.cItems.Find(x => x.name == "LeaderboardItem").GetComponent<LeaderboardItem>());
            BackToMap(menu);
            GameScene.Page(ui, "TreasureHunterMenu", menu);

            CPanel popup = GameScene.Panel<CPanel>(ui, pages, "TreasureHunterSelectedPopup", false);
            Builder.Make<MyCompetitionStartBtn>(popup.transform, "playBtn", "mode", MyCompetitionStartBtn.Mode.TreasureHunter, "button", null);
            LevelBoard(popup, content, LevelAssistant.MyLevelMode.TreasureHunter);
            GameScene.BackButton(popup.transform, "closeBtn", true, null);
            GameScene.Page(ui, "TreasureHunterSelectedPopup", menu, popup);

            CPanel reward = GameScene.Panel<CPanel>(ui, pages, "TreasureHunterRewardWindow", false);
            // The reward window gets the shared counter as its item.
            TreasureHunterRewardWindow window = Builder.Make<TreasureHunterRewardWindow>(reward.transform, "window", "item", counter);
            // The back key takes the reward.
            ((Component) Builder.Get(window, "getBtn")).gameObject.AddComponent<AndroidBackButton>();
            GameScene.Page(ui, "TreasureHunterRewardWindow", menu, reward);

            // A text-only help popup, listed with the menu on its page.
            CPanel info = GameScene.Panel<CPanel>(ui, pages, "TreasureHunterInfoPopup", false);
            Builder.Make<Text>(info.transform, "message").text = "Clear every treasure level for the big reward.";
            GameScene.BackButton(info.transform, "closeBtn", true, null);
            GameScene.Page(ui, "TreasureHunterInfoPopup", menu, info);
        }

        static void Squad(UIAssistant ui, Transform pages, CPanel levelList, MyItemCounter counter, List<SpriteInfo> teams) {
            // One team icon sits on the squad's map button; a second one goes into the popup
            // below.
            Builder.Make<SquadMyTeamIcon>(ModeButton(levelList, LevelAssistant.MyLevelMode.Squad).transform, "teamIcon");
            MessageWindow<SquadRewardMessageWindow>(levelList, "SquadReward", counter);

            SelectSquadTeamWindow select = GameScene.Panel<SelectSquadTeamWindow>(ui, pages, "SelectSquadTeam", false);
            List<ToggleInfo> toggles = new List<ToggleInfo>();
            // The ToggleGroup lets only one team toggle be on at a time.
            ToggleGroup group = select.gameObject.AddComponent<ToggleGroup>();
            foreach (SpriteInfo team in teams) {
                Toggle toggle = Builder.Make<Toggle>(select.transform, team.color + "Team");
                toggle.group = group;
                toggle.gameObject.AddComponent<Image>().sprite = team.sprite;
                // teamColor holds the same string as the toggle's name and the sprite's resource
                // name, such as "RedTeam".
                toggles.Add(new ToggleInfo { toggle = toggle, teamColor = team.color + "Team" });
            }
            // The first team, Red, starts selected. Six teams are always passed, so toggles[0]
            // exists.
            toggles[0].toggle.isOn = true;
            Builder.Set(select, "ltoogleInfo", toggles);
            // The page lists levelList together with the CPanel that GameScene.Panel put on the
            // window.
            GameScene.Page(ui, "SelectSquadTeam", levelList, select.GetComponent<CPanel>());

            // The team's standings and the way to its current level.
            CPanel popup = GameScene.Panel<CPanel>(ui, pages, "SquadSelectPopup", false);
            Builder.Make<SquadMyTeamIcon>(popup.transform, "teamIcon");
            // glayout is passed as null and set on the next line to a newly added GridLayoutGroup.
            SquadLeaderboard standings = Builder.Make<SquadLeaderboard>(popup.transform, "standings", "glayout", null);
            Builder.Set(standings, "glayout", standings.gameObject.AddComponent<GridLayoutGroup>());
            // ToList runs the Select at once, making one standings row per team in team order,
            // each named like "RedTeam" and given its colour.
            Builder.Set(standings, "lLBItems", teams.Select(team => Builder.Make<SquadLeaderboardItem>(standings.transform, team.color + "Team",
                "teamColor", team.color)).ToList());
            Builder.Make<MyCompetitionStartBtn>(popup.transform, "startBtn", "mode", MyCompetitionStartBtn.Mode.Squard, "button", null);
            GameScene.BackButton(popup.transform, "closeBtn", true, null);
            GameScene.Page(ui, "SquadSelectPopup", levelList, popup);
        }
    }
}
