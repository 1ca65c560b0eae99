// The game scene's daily quests and daily mission, as the scene file would hold them: the quest list
// of DailyQuestManager with its rewards, the quest button with its badge on the map, the
// "DailyQuestWindow" and "DailyQuestRewardWindow" pages, the flying reward item; the
// DailyMissionManager with its rewards and its level folder, the mission's mode button on the map,
// the "DailyMissionMenu" page (rewards, boards, start) and the "ExpiredPopup" page.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    /// <summary>
    /// Wires the daily quest and daily mission features into an already built scene, so it has to
    /// run after the managers, the content list and the level list exist.
    /// </summary>
    public static class Quests {
        /// <summary>
        /// Each GetComponentInChildren(true) also finds inactive children; if a manager is missing,
        /// the result is null and the member access that follows throws NullReferenceException.
        /// </summary>
        public static void Build(UIAssistant ui, Transform managers, Content content, Transform pages, CPanel levelList) {
            // Nine quests, each a target count and one reward; for example, three Sandwich targets
            // pay 60 coins.
            managers.GetComponentInChildren<DailyQuestManager>(true).totalQuestList = new List<DailyQuestManager.Quest> {
                Quest(DailyQuestManager.QuestTarget.MyBigBlock, 1, ItemID.glove, 1),
                Quest(DailyQuestManager.QuestTarget.Sandwich, 3, ItemID.coin, 60),
                Quest(DailyQuestManager.QuestTarget.GrayJamBomb, 1, ItemID.coin, 40),
                Quest(DailyQuestManager.QuestTarget.MyRainbowBlock, 1, ItemID.firework, 1),
                Quest(DailyQuestManager.QuestTarget.MyContentWizard, 2, ItemID.tornado, 1),
                Quest(DailyQuestManager.QuestTarget.MyNearReactionBlock, 2, ItemID.coin, 50),
                Quest(DailyQuestManager.QuestTarget.MyRainbowBomb, 1, ItemID.firework, 1),
                Quest(DailyQuestManager.QuestTarget.MyUFOBlock, 1, ItemID.glove, 1),
                Quest(DailyQuestManager.QuestTarget.DirtCreator, 2, ItemID.coin, 60) };
            // Icons are keyed by the ItemID name and loaded from a sprite of the same name; these
            // four items cover every reward that the quests and the mission hand out.
            List<MySpriteInfo> icons = new List<MySpriteInfo>();
            foreach (ItemID item in new[] { ItemID.coin, ItemID.glove, ItemID.firework, ItemID.tornado })
                icons.Add(new MySpriteInfo { key = item.ToString(), sprite = Resources.Load<Sprite>(item.ToString()) });
            Builder.Set(managers.GetComponentInChildren<MyGameAssistant>(true), "lSpriteInfo", icons);
            // This reward effect flies at 1 to 2, much slower than the 8 to 10 of the board's
            // rockets.
            CollectionEffect flying = Builder.Prefab<CollectionEffect>("RewardItemEffect");
            flying.speed = new FloatRange(1f, 2f);
            flying.offsetDistace = new FloatRange(0.5f, 1f);
            flying.offsetAngle = new FloatRange(-30f, 30f);
            Builder.Set(managers.GetComponentInChildren<MyWinRewardManager>(true), "collectionEffect", flying);

            // The button sits in the level list, and its listener calls ShowPage on ui with the
            // quest window's page name.
            Button questBtn = Builder.Make<Button>(levelList.transform, "dailyQuestBtn");
            questBtn.onClick.AddPersistentListener(ui, "ShowPage", "DailyQuestWindow");
            Builder.Make<DailyQuestCompleteCounter>(questBtn.transform, "badge");

            // The prefab gets mTrans as null, so it is set to the row's own transform straight
            // after.
            DailyQuestItem row = Builder.Prefab<DailyQuestItem>("DailyQuestItem", "mTrans", null);
            row.mTrans = row.transform;
            // The Get button shows the reward.
            foreach (string label in new[] { "rewardItemIcon", "rewardItemCount" })
                ((Component) Builder.Get(row, label)).transform.SetParent(((Component) Builder.Get(row, "getBtn")).transform, false);
            MyItemCounter counter = Builder.Prefab<MyItemCounter>("MyItemCounter", "mTrans", null);
            counter.mTrans = counter.transform;
            // Both row prefabs go into the content list alongside the game pieces.
            content.cItems.Add(row.gameObject);
            content.cItems.Add(counter.gameObject);

            DailyQuestWindow window = GameScene.Panel<DailyQuestWindow>(ui, pages, "DailyQuestWindow", false);
            GameScene.BackButton(window.transform, "closeBtn", true, null);
            GameScene.Page(ui, "DailyQuestWindow", levelList, window.GetComponent<CPanel>());
            DailyQuestRewardWindow reward = GameScene.Panel<DailyQuestRewardWindow>(ui, pages, "DailyQuestRewardWindow", false);
            // The reward page is registered with the quest window's CPanel as well as its own,
            // next to the level list.
            GameScene.Page(ui, "DailyQuestRewardWindow", levelList, window.GetComponent<CPanel>(), reward.GetComponent<CPanel>());

            // Must come after the pieces, because it looks up TargetCounter in content.
            BuildMission(ui, managers, content, pages, levelList);
        }

        static DailyQuestManager.Quest Quest(DailyQuestManager.QuestTarget target, int count, ItemID item, int itemCount) {
            // The quest icon is loaded under the target's enum name, so QuestTarget.Sandwich loads
            // the sprite named Sandwich.
            return new DailyQuestManager.Quest { target = target, targetCount = count, iconSprite = Resources.Load<Sprite>(target.ToString()),
                lRewardItems = new List<RewardItem> { new RewardItem { item = item, itemCount = itemCount } } };
        }

        static void BuildMission(UIAssistant ui, Transform managers, Content content, Transform pages, CPanel levelList) {
            // Each Reward maps a condition to one item; daily pays 20 coins at 5 and a glove at
            // 100, weekly pays 50 coins at 50 and a firework at 300.
            Builder.Make<DailyMissionManager>(managers, "DailyMissionManager",
                "dailyRewardItem", new List<RewardItemInfo> { Reward(5, ItemID.coin, 20), Reward(100, ItemID.glove, 1) },
                "weeklyRewardItem", new List<RewardItemInfo> { Reward(50, ItemID.coin, 50), Reward(300, ItemID.firework, 1) });
            // Adds a level folder for the DailyMission mode to the LevelAssistant's list.
            managers.GetComponentInChildren<LevelAssistant>(true).lFolderNames.Add(new LevelDesignInfo { FolderName = LevelAssistant.MyLevelMode.DailyMission });
            // List.Find returns null when no item has this name, and the GetComponent call then
            // throws.
            TargetCounter goalCounter = content.cItems.Find(x => x.name == "TargetCounter").GetComponent<TargetCounter>();
            content.cItems.Add(Builder.Prefab<DailyMissionGoal>("DailyMissionGoal", "counter", goalCounter).gameObject);

            // The button field is passed as null, and a Button component is added to the object on
            // the next line.
            LevelModeChangeBtn modeBtn = Builder.Make<LevelModeChangeBtn>(levelList.transform, "DailyMissionBtn", "button", null,
                "mode", LevelAssistant.MyLevelMode.DailyMission);
            modeBtn.gameObject.AddComponent<Button>();

            CPanel menu = GameScene.Panel<CPanel>(ui, pages, "DailyMissionMenu", false);
            // Both row prefabs are shared by the daily and the weekly sections built below.
            MyRewardItem rewardRow = Builder.Prefab<MyRewardItem>("MyRewardItem", "diableItemColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            LeaderboardItem boardRow = Builder.Prefab<LeaderboardItem>("LeaderboardItem");
            content.cItems.Add(rewardRow.gameObject);
            content.cItems.Add(boardRow.gameObject);
            // Makes DailyRewards, DailyBoard, WeeklyRewards and WeeklyBoard from the enum names;
            // isWeeklyMission is true only for the weekly board.
            foreach (MyLeagueBase.LeagueType type in new[] { MyLeagueBase.LeagueType.Daily, MyLeagueBase.LeagueType.Weekly }) {
                Builder.Make<MyRewardSpawner>(menu.transform, type + "Rewards", "type", type, "item", rewardRow);
                Builder.Make<Leaderboard>(menu.transform, type + "Board", "lbItem", boardRow, "levelMode", LevelAssistant.MyLevelMode.DailyMission,
                    "isWeeklyMission", type == MyLeagueBase.LeagueType.Weekly);
            }
            Builder.Make<MyCompetitionStartBtn>(menu.transform, "startBtn", "mode", MyCompetitionStartBtn.Mode.Daily, "button", null);
            // Returns to the current episode mode, from its Button and from the Android back key.
            LevelModeChangeBtn back = Builder.Make<LevelModeChangeBtn>(menu.transform, "backBtn", "button", null, "goToCurEpisodeMode", true);
            back.gameObject.AddComponent<Button>();
            back.gameObject.AddComponent<AndroidBackButton>();
            GameScene.Page(ui, "DailyMissionMenu", menu);

            CPanel expired = GameScene.Panel<CPanel>(ui, pages, "ExpiredPopup", false);
            // A fixed message, shown together with a close button.
            Builder.Make<Text>(expired.transform, "message").text = "This event is not ready or has ended.";
            GameScene.BackButton(expired.transform, "closeBtn", true, null);
            GameScene.Page(ui, "ExpiredPopup", expired);
        }

        static RewardItemInfo Reward(int score, ItemID item, int count) {
            return new RewardItemInfo { rewardCondition = score, rewatdItem = new RewardItem { item = item, itemCount = count } };
        }
    }
}
