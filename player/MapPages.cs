// The game scene's level map and level selection, as the scene file would hold them: the floor map
// with its level buttons, the episode list, the mode buttons, and the pages that selecting a level
// opens (the level popup, "NotEnoughLifes", "MoreLevels").
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    public static class MapPages {
        /// <summary>
        /// Ten floors of three gates give thirty levels. These two numbers drive the FloorInfo
        /// start numbers, the button count in FloorPrefab and the minimap's maxLevel, so changing
        /// one changes all three.
        /// </summary>
        const int floors = 10, gatesPerFloor = 3;

        /// <summary>
        /// Builds the map-side managers under the given transform: the floor layout, the episode
        /// assistant with its field backgrounds, and MyGameAssistant with its three level button
        /// prefabs.
        /// </summary>
        public static void BuildManagers(Transform managers) {
            List<FloorInfo> floorInfo = new List<FloorInfo>();
            // Each floor starts at level 1 + f * 3, with all three gates active. For example,
            // floor 0 starts at 1, floor 1 at 4 and floor 9 at 28, so the last floor covers 28 to
            // 30.
            for (int f = 0; f < floors; f++)
                floorInfo.Add(new FloorInfo { activeGateIndex = new[] { 0, 1, 2 }, startlevelNumber = 1 + f * gatesPerFloor });
            Builder.Make<MyLevelMapManager>(managers, "MyLevelMapManager", "lFloorInfo", floorInfo);
            List<MyFieldBGItem> fieldBGs = new List<MyFieldBGItem>();
            // The order of each background is the list's count before its Add, so the meadow is 0
            // and the forest is 1. Its sprite is loaded under the same name as the prefab.
            foreach (string name in new[] { "fieldMeadow", "fieldForest" }) {
                MyFieldBGItem item = Builder.Prefab<MyFieldBGItem>(name, "order", fieldBGs.Count, "bgSprite", Resources.Load<Sprite>(name));
                // Reads back bgSprite, so the added renderer draws the sprite handed to the prefab
                // just above.
                item.gameObject.AddComponent<SpriteRenderer>().sprite = item.bgSprite;
                fieldBGs.Add(item);
            }
            // Two levels per episode. There is one episode icon prefab and the two backgrounds
            // built above.
            Builder.Make<LevelMapAssistant>(managers, "LevelMapAssistant", "levelsPerEpisode", 2,
                "episodeIcons", new List<GameObject> { Builder.Prefab<Image>("EpisodeIcon").gameObject }, "fieldBGs", fieldBGs);

            // The invite character's mGo and mTrans point at its own object and transform, and the
            // character is registered under the key "inviteCharacter".
            MyInviteCharacter invite = Builder.Prefab<MyInviteCharacter>("inviteCharacter");
            invite.mGo = invite.gameObject;
            invite.mTrans = invite.transform;
            Text help = Builder.Prefab<Text>("Help");
            // A single localized help text is handed to all three node prefabs below as their help
            // indicator.
            help.gameObject.AddComponent<LocalizedText>().key = "map/taphere";
            // Three node prefabs: the locked one is the only one built with its locked flag true.
            // The WIP button, the avatar and both effects stay null.
            Builder.Make<MyGameAssistant>(managers, "MyGameAssistant",
                "levelBtn_Locked", NodePrefab("LevelButtonLocked", true, help.transform), "levelBtn_Current", NodePrefab("LevelButtonCurrent", false, help.transform),
                "levelBtn", NodePrefab("LevelButton", false, help.transform), "levelBtn_WIP", null, "levelAvata", null,
                "lPrefabInfos", new List<PrefabInfo> { new PrefabInfo { key = "inviteCharacter", prefab = invite.transform } },
                "startLevelButtonHelpIndicatorPreb", Builder.Prefab<Text>("StartLevelHelp").transform,
                "painterBlockRocketEffect", null, "effect", null, "myCoinRewardMakerPrefab", FieldPages.CoinRewardMakerPrefab());
        }

        /// <summary>
        /// Builds the LevelList panel and returns it. BuildPopups and Meta.Build both take this
        /// panel, and Meta.Build looks up its MyLevelMapDisplayer, so this must run before them.
        /// </summary>
        public static CPanel BuildLevelList(UIAssistant ui, Transform pages) {
            CPanel levelList = GameScene.Panel<CPanel>(ui, pages, "LevelList", false);

            // mTrans is passed as null and then set to the map's own transform on the next line.
            MyLevelMapDisplayer map = Builder.Make<MyLevelMapDisplayer>(levelList.transform, "Map", "LevelbtnGroupPrefab", FloorPrefab(), "mTrans", null);
            map.mTrans = map.transform;
            // The cursor and the background spawner go under the parent of episodeNodesRoot, as
            // siblings of the nodes.
            Transform nodes = (Transform) Builder.Get(map, "episodeNodesRoot");
            EpisodeCurLevelCursor cursor = Builder.Make<EpisodeCurLevelCursor>(nodes.parent, "cursor");
            cursor.gameObject.AddComponent<LevelBtnTrigger>();
            // The cursor's collider is a trigger, whereas NodePrefab gives each node a plain
            // BoxCollider2D.
            cursor.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            // Meadow then forest, in the same order as the field backgrounds built in
            // BuildManagers.
            Builder.Make<MapBackgroundSpawner>(nodes.parent, "background", "episodeBackgrounds",
                new List<Sprite> { Resources.Load<Sprite>("meadow"), Resources.Load<Sprite>("forest") });
            // Both scrollers use their own transform as the container.
            map.masterScroller.container = map.masterScroller.transform;

            EpisodeScrollViewItem episode = Builder.Prefab<EpisodeScrollViewItem>("Episode");
            // Moves both labels under the episode's "btn" child. Passing false to SetParent keeps
            // their local position, rotation and scale.
            foreach (string label in new[] { "collectStarLbl", "mapNumber" })
                ((Component) Builder.Get(episode, label)).transform.SetParent(((Component) Builder.Get(episode, "btn")).transform, false);
            EpisodeInfoScrollview episodes = Builder.Make<EpisodeInfoScrollview>(levelList.transform, "Episodes",
                "mmDisplayer", map, "eViewItemPrefab", episode);
            episodes.enhancedScroller.container = episodes.enhancedScroller.transform;
            episodes.lockedSprite = Resources.Load<Sprite>("locked");
            episodes.curSprite = Resources.Load<Sprite>("current");
            episodes.clearedSprite = Resources.Load<Sprite>("cleared");

            // maxLevel is 10 * 3 = 30. sbar starts null and is then set to a Slider added to the
            // minimap's own object.
            MinimapManager minimap = Builder.Make<MinimapManager>(levelList.transform, "minimap", "mmDisplayer", map, "sbar", null,
                "maxLevel", floors * gatesPerFloor, "avatPrefab", null);
            Builder.Set(minimap, "sbar", minimap.gameObject.AddComponent<Slider>());
            ((RectTransform) minimap.transform).sizeDelta = new Vector2(800f, 40f);
            ((RectTransform) minimap.transform).anchoredPosition = new Vector2(540f, 100f);
            // The two end marks sit at x = -400 and +400, half of the 800 width set above, so they
            // mark the bar's ends.
            foreach (string end in new[] { "minimapBottom", "minimapTop" }) {
                GameObject mark = new GameObject(end, typeof(RectTransform));
                mark.transform.SetParent(minimap.transform, false);
                ((RectTransform) mark.transform).anchoredPosition = new Vector2(end == "minimapTop" ? 400f : -400f, 0f);
            }

            // The star reward pays 100 coins.
            Builder.Make<CollectStarRewardManager>(levelList.transform, "starReward", "rewardItems",
                new List<RewardItem> { new RewardItem { item = ItemID.coin, itemCount = 100 } });

            // Builds one button per mode, named from the enum value, such as "ClickModeBtn". Each
            // gets a "selected" child image that its MyLevelModeMask targets for that mode.
            foreach (LevelAssistant.MyLevelMode mode in new[] { LevelAssistant.MyLevelMode.ClickMode, LevelAssistant.MyLevelMode.SwapMode, LevelAssistant.MyLevelMode.ChainMode }) {
                // "button" is passed as null, and a Button component is added on the next line.
                LevelModeChangeBtn modeBtn = Builder.Make<LevelModeChangeBtn>(levelList.transform, mode + "Btn", "button", null, "mode", mode);
                modeBtn.gameObject.AddComponent<Button>();
                GameObject selected = new GameObject("selected", typeof(RectTransform));
                selected.transform.SetParent(modeBtn.transform, false);
                selected.AddComponent<Image>();
                Builder.Make<MyLevelModeMask>(modeBtn.transform, "mask", "levelMode", mode, "targets", new[] { selected });
            }
            return levelList;
        }

        // One floor of the map: three level buttons.
        static MyLevelButtonGroup FloorPrefab() {
            // lBtns and bgs start as empty arrays and are replaced once the three buttons and the
            // bg object exist.
            MyLevelButtonGroup group = Builder.Prefab<MyLevelButtonGroup>("Floor", "lBtns", new MyLevelButton[0], "bgs", new GameObject[0]);
            // commingSoonObject is the extension at the end of the class, which reads the group's
            // "commingSoon" field.
            Settings.Label(group.commingSoonObject().transform, "label", "map/comingsoon");
            // A single avatars prefab is shared by all three gate buttons.
            MyLevelMapAvatars avatars = Builder.Prefab<MyLevelMapAvatars>("Avatars", "avatars", new GameObject[0]);
            MyLevelButton[] buttons = new MyLevelButton[gatesPerFloor];
            for (int i = 0; i < buttons.Length; i++) {
                // Gates are named gate0 to gate2 and placed at x = 0, 200 and 400.
                MyLevelButton button = Builder.Make<MyLevelButton>(group.transform, "gate" + i, "mAvataPrefab", avatars, "mTrans", null, "root", null);
                Builder.Set(button.stars, "mGo", button.stars.gameObject);
                button.mTrans = button.transform;
                button.GetComponent<RectTransform>().anchoredPosition = new Vector2(i * 200f, 0f);
                // The level's number shows on the button of a played level and on the current one.
                ((GameObject) Builder.Get(button, "btnRoot")).transform.SetParent(button.visualRoot.transform, false);
                ((GameObject) Builder.Get(button, "curBtnRoot")).transform.SetParent(button.visualRoot.transform, false);
                ((GameObject) Builder.Get(button, "lockedBtnRoot")).transform.SetParent(button.visualRoot.transform, false);
                // levelNumber goes under btnRoot and levelNumber2 under curBtnRoot. Stars go only
                // under btnRoot, so the current and locked roots show no stars, and the locked
                // root shows no number.
                button.levelNumber.transform.SetParent(((GameObject) Builder.Get(button, "btnRoot")).transform, false);
                button.levelNumber2.transform.SetParent(((GameObject) Builder.Get(button, "curBtnRoot")).transform, false);
                button.stars.transform.SetParent(((GameObject) Builder.Get(button, "btnRoot")).transform, false);
                Stars(button.stars);
                Button click = button.gameObject.AddComponent<Button>();
                // The click handler is bound by the method's name as a string, so renaming
                // OnButtonClicked would unbind it.
                click.onClick.AddPersistentListener(button, "OnButtonClicked");
                buttons[i] = button;
            }
            Builder.Set(group, "lBtns", buttons);
            GameObject bg = new GameObject("bg", typeof(RectTransform));
            bg.transform.SetParent(group.transform, false);
            Builder.Set(group, "bgs", new[] { bg });
            return group;
        }

        // A node of the episode map.
        static Transform NodePrefab(string name, bool locked, Transform help) {
            // The locked flag becomes isLockedBtn. mTrans is passed as null and set on the next
            // line.
            LevelButton node = Builder.Prefab<LevelButton>(name, "isLockedBtn", locked, "helpIndicatorPreb", help, "mTrans", null);
            node.mTrans = node.transform;
            node.gameObject.AddComponent<BoxCollider2D>();
            Stars(node.stars);
            Builder.Set(node.stars, "mGo", node.stars.gameObject);
            return node.transform;
        }

        /// <summary>
        /// Creates star1 to star3 (names count from 1, indexes from 0) under the stars object. The
        /// images and transforms go in as arrays in the same order, followed by the lit and unlit
        /// sprites.
        /// </summary>
        static void Stars(MyScoreStarFromMemory stars) {
            Image[] images = new Image[3];
            Transform[] trans = new Transform[3];
            for (int i = 0; i < 3; i++) {
                images[i] = Builder.Make<Image>(stars.transform, "star" + (i + 1));
                trans[i] = images[i].transform;
            }
            Builder.Set(stars, "starImages", images);
            Builder.Set(stars, "starTrans", trans);
            Builder.Set(stars, "onStarSprite", Resources.Load<Sprite>("star"));
            Builder.Set(stars, "offStarSprite", Resources.Load<Sprite>("nostar"));
        }

        // The pages that selecting a level opens, each over the map.
        public static void BuildPopups(UIAssistant ui, Transform pages, CPanel levelList) {
            // The popup's background holds one BGInfo whose targetImage is the rulePicture image,
            // with a sprite for each rule.
            CPanel popup = GameScene.Panel<CPanel>(ui, pages, "LevelSelectedPopup", false);
            Builder.Make<MyLevelSelectedPopupBG>(popup.transform, "background", "bgInfo", new[] { new MyLevelSelectedPopupBG.BGInfo {
                targetImage = Builder.Make<Image>(popup.transform, "rulePicture"), click = Resources.Load<Sprite>("click"),
                swap = Resources.Load<Sprite>("swap"), chain = Resources.Load<Sprite>("chain"), swapfire = Resources.Load<Sprite>("swapfire") } });
            // Each Label call adds its own Text named "rule" under the popup, so four siblings
            // share that name.
            Builder.Make<MyLevelTypeMask>(popup.transform, "ruleType", "clickRule", Label(popup, "Tap groups of two or more"),
                "swapRule", Label(popup, "Swap to make lines of three"), "chainRule", Label(popup, "Link chips of one colour"),
                "swpaFire", Label(popup, "Swap to make lines of three, mind the fire"));
            // fromCurrentScore is false. Each of the three stars gets an Image with the same star
            // sprite.
            MyScoreStar stars = Builder.Make<MyScoreStar>(popup.transform, "bestStars", "fromCurrentScore", false);
            foreach (GameObject star in new[] { stars.star1, stars.star2, stars.star3 }) star.AddComponent<Image>().sprite = Resources.Load<Sprite>("star");
            GameObject illustration = new GameObject("ruleIllustration", typeof(RectTransform));
            illustration.transform.SetParent(popup.transform, false);
            // All three rule animations are parented to ruleIllustration and built with
            // destroyOnDisable set to true.
            Builder.Make<MyInstanciateLevelType>(popup.transform, "ruleAnimation", "clickPrefab", RuleAnimationPrefab("click"),
                "swipPrefab", RuleAnimationPrefab("swap"), "chinPrefab", RuleAnimationPrefab("chain"), "parent", illustration.transform, "destroyOnDisable", true);
            StartLevelButton play = Builder.Make<StartLevelButton>(popup.transform, "playBtn");
            // OnClick is bound by name, the same way as the gate buttons.
            play.GetComponent<Button>().onClick.AddPersistentListener(play, "OnClick");
            GameScene.BackButton(popup.transform, "closeBtn", true, null);
            // Registers the popup under its page name, with levelList passed alongside, as the two
            // message pages below are.
            GameScene.Page(ui, "LevelSelectedPopup", levelList, popup);

            // Each pair is a page name and its message text. Both pages get a message Text and a
            // close button and are registered like the popup.
            foreach (string[] page in new[] { new[] { "NotEnoughLifes", "No lives left. Wait for a life to come back." },
                new[] { "MoreLevels", "More levels are coming soon." } }) {
                CPanel panel = GameScene.Panel<CPanel>(ui, pages, page[0], false);
                Builder.Make<Text>(panel.transform, "message").text = page[1];
                GameScene.BackButton(panel.transform, "closeBtn", true, null);
                GameScene.Page(ui, page[0], levelList, panel);
            }
        }

        /// <summary>
        /// Returns a one-element array, because the mask's rule fields each take a GameObject
        /// array.
        /// </summary>
        static GameObject[] Label(CPanel popup, string text) {
            Text label = Builder.Make<Text>(popup.transform, "rule");
            label.text = text;
            return new[] { label.gameObject };
        }

        // The rule's animated illustration: a block that plays its hit animation.
        static GameObject RuleAnimationPrefab(string name) {
            // Uses a single default IdleStateInfo, whereas Pieces.Idle gives blocks two idle
            // states.
            return Builder.Prefab<MyBlockRandomAni>(name + "Animation", "idleInfos", new[] { new IdleStateInfo() }).gameObject;
        }

        /// <summary>
        /// Reads the group's "commingSoon" field through Builder.Get and casts it to GameObject.
        /// </summary>
        static GameObject commingSoonObject(this MyLevelButtonGroup group) { return (GameObject) Builder.Get(group, "commingSoon"); }
    }
}
