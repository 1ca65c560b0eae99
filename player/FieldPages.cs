// The game scene's playing field, as the scene file would hold it: the field and its camera, the
// pieces, rules and goals that Content hands out, the HUD of the "Field" page, the pause page and
// the win ("YouWin") and fail ("YouLose") pages.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    /// <summary>
    /// Sets up the playing field in two calls from GameScene.Build: BuildManagers while the
    /// managers are made, and BuildPages while the canvas pages are made. BuildManagers adds the
    /// field's managers and a camera, then makes the rule, bomb, booster, effect, chip and goal
    /// prefabs, registers each in content.cItems through Register, and ends with Pieces.Build.
    /// BuildPages builds the Field HUD and the pages around play. Several strings tie the two calls
    /// together: the rules name "YouWin" and "YouLose", the hammer button selects "HammerBooster"
    /// and FieldAssistant's default chip is "SimpleChip", so each must stay equal to the page or
    /// prefab name made here.
    /// </summary>
    public static class FieldPages {
        public static void BuildManagers(Transform managers, Content content) {
            // defaultChip names the "SimpleChip" prefab registered further down.
            Builder.Make<FieldAssistant>(managers, "FieldAssistant", "defaultChip", "SimpleChip", "sceneFolder", null);
            Builder.Make<MyWinRewardManager>(managers, "MyWinRewardManager", "collectionEffect", null);
            Builder.Make<MySpawnPool>(managers, "MySpawnPool");

            // Tagged "MainCamera" so that Unity's Camera.main returns it. It sits at the scene
            // root, not under managers.
            GameObject camera = new GameObject("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>().orthographic = true;
            camera.AddComponent<GameCamera>();
            // Each tag object is named after the tag it carries.
            foreach (string tag in new[] { "RuleHelpers", "BottomDeep", "MovesCounter", "EffectPool" })
                Builder.Make<ObjectTag>(managers, tag, "tagName", tag);

            // Every rule sends a finished level to "YouWin" and a failed one to "YouLose", the
            // pages BuildPages makes. Only the click rule has a score bonus: "BigGroup" gives 100
            // points with the caption "Great!" and the clip "Great".
            Register(content, Builder.Prefab<MatchClickRule>("MatchClick", "completePage", "YouWin", "failPage", "YouLose",
                "scoreBonus", new List<ScoreBonus> { new ScoreBonus { name = "BigGroup", score = 100, text = "Great!", clip = "Great" } }));
            Register(content, Builder.Prefab<MatchThreeSwapRule>("MatchThreeSwap", "completePage", "YouWin", "failPage", "YouLose"));
            Register(content, Builder.Prefab<MatchChainRule>("MatchChain", "completePage", "YouWin", "failPage", "YouLose"));
            // Kept in hLine because the combo prefab below takes it as its reference.
            LineBomb hLine = Builder.Prefab<LineBomb>("HLineBomb", "horizontal", true, "vertical", false, "icon", Resources.Load<Sprite>("hLineBomb"));
            // Four bombs: a horizontal line, a vertical line, both lines at once, and a simple
            // bomb. Each gets an animator and a sound before it is registered.
            foreach (Component bomb in new Component[] { hLine,
                Builder.Prefab<LineBomb>("VLineBomb", "horizontal", false, "vertical", true, "icon", Resources.Load<Sprite>("vLineBomb")),
                Builder.Prefab<LineBomb>("CrossBomb", "horizontal", true, "vertical", true, "icon", Resources.Load<Sprite>("crossBomb")),
                Builder.Prefab<SimpleBomb>("SimpleBomb", "icon", Resources.Load<Sprite>("simpleBomb")) }) {
                bomb.gameObject.AddComponent<ContentAnimator>();
                bomb.gameObject.AddComponent<ContentSound>();
                Register(content, bomb);
            }
            // Tied to the glove item; the field's hammer button selects this booster by its prefab
            // name.
            Register(content, Builder.Prefab<HammerBooster>("HammerBooster", "itemID", ItemID.glove));
            // A failed level's creature: it jumps to a piece of each goal not reached and eats it.
            FaildedTargetEffect eater = Builder.Prefab<FaildedTargetEffect>("FaildedTargetEffect", "reachTime", new FloatRange(0.5f, 0.8f));
            // The eater jumps to its target in 0.5 to 0.8, and its Eat clip lasts 0.5.
            eater.animator.clips.Add(new ContentAnimator.Clip { name = "Eat", length = 0.5f });
            Register(content, eater);

            // Swap mode's combo meter and chain mode's next-bomb sign.
            NodeEffect node = Builder.Prefab<NodeEffect>("NodeEffect");
            // Speed 5 to 8, offset distance 0.5 to 1 and offset angle -30 to 30. The match reactor
            // spawn effect below uses the same ranges.
            node.speed = new FloatRange(5f, 8f);
            node.offsetDistace = new FloatRange(0.5f, 1f);
            node.offsetAngle = new FloatRange(-30f, 30f);
            Register(content, node);
            // mGo and starteMark are passed as null, then filled with the combo's own object and
            // with a marker made under it.
            MyComboPower combo = Builder.Prefab<MyComboPower>("MyComboPower", "nodeEffect", node, "reference", hLine, "mGo", null, "starteMark", null);
            combo.mGo = combo.gameObject;
            LinearAnimatior mark = Builder.Make<Image>(combo.transform, "starteMark").gameObject.AddComponent<LinearAnimatior>();
            Builder.Set(combo, "starteMark", mark);
            Register(content, combo);
            MatchChainCombinationIndicator indicator = Builder.Prefab<MatchChainCombinationIndicator>("MatchChainCombinationIndicator", "mGo", null);
            Builder.Set(indicator, "mGo", indicator.gameObject);
            Register(content, indicator);
            // This is the chip that FieldAssistant's defaultChip names.
            SimpleChip chip = Builder.Prefab<SimpleChip>("SimpleChip");
            chip.gameObject.AddComponent<ContentAnimator>();
            chip.gameObject.AddComponent<ContentSound>();
            Register(content, chip);
            // A goal of a colour tints its counter's icon.
            TargetCounterColor counter = Builder.Prefab<TargetCounterColor>("TargetCounter");
            // A single colour setter, placed on the counter's icon.
            Builder.Set(counter, "sColors", new[] { counter.icon.gameObject.AddComponent<TargetCounterSetColor>() });
            Register(content, counter);
            // Both goal prefabs share this one counter prefab.
            Register(content, Builder.Prefab<CollectionGoal>("CollectionGoal", "counter", counter, "collectionEffect", null));
            Register(content, Builder.Prefab<ColorCollectionGoal>("ColorCollectionGoal", "counter", counter, "collectionEffect", null));

            // Click mode's match reactor: a gauge that fills with matches, then a reactor rides a chip.
            Register(content, Builder.Prefab<MatchReactorSpawner>("MatchReactorSpawner"));
            MatchReactorSpawnEffect spawnEffect = Builder.Prefab<MatchReactorSpawnEffect>("MatchReactorSpawnEffect");
            spawnEffect.speed = new FloatRange(5f, 8f);
            spawnEffect.offsetDistace = new FloatRange(0.5f, 1f);
            spawnEffect.offsetAngle = new FloatRange(-30f, 30f);
            Register(content, spawnEffect);
            Register(content, Builder.Prefab<MyMatchReactor>("MyMatchReactor", "effectGos", new GameObject[0], "slotRenderer", null, "parentChip", null));
            // Looks up MyGameAssistant among the managers' children, inactive ones included, and
            // hands it to Pieces.Build with the same content.
            Pieces.Build(content, managers.GetComponentInChildren<MyGameAssistant>(true));
        }

        static void Register(Content content, Component prefab) { content.cItems.Add(prefab.gameObject); }

        // Flies the coins of a reward to the coin counter, ten or one a piece, under the reward's amount.
        public static Transform CoinRewardMakerPrefab() {
            // The amount text's "Effect" clip lasts one second.
            MyUITextEffect amount = Builder.Prefab<MyUITextEffect>("RewardText");
            amount.animator.clips.Add(new ContentAnimator.Clip { name = "Effect", length = 1f });
            return Builder.Prefab<MyCoinRewardMaker>("CoinRewardMaker", "coin_10EffectPrefab", CoinEffectPrefab("Coins10"),
                "coin_1EffectPrefab", CoinEffectPrefab("Coin1"), "tEffect", amount).transform;
        }

        static GameObject CoinEffectPrefab(string name) {
            // A pool item: its own gameObject and transform fields are set in its Awake.
            MyCollectionEffect effect = Builder.Prefab<MyCollectionEffect>(name, "gameObject", null, "transform", null);
            // Flight time 0.2 to 0.4 and an offset range of 1 on x and y, 0 on z.
            effect.speedTime = new FloatRange(0.2f, 0.4f);
            effect.offsetRange = new Vector3(1f, 1f, 0f);
            // The cast reaches Unity's Component.gameObject rather than the effect's own
            // gameObject field, which stays null until Awake.
            return ((Component) effect).gameObject;
        }

        public static void BuildPages(UIAssistant ui, Transform pages) {
            CPanel field = GameScene.Panel<CPanel>(ui, pages, "Field", false);
            Builder.Make<TargetPanel>(field.transform, "goals");
            Text score = Builder.Make<Text>(field.transform, "score");
            score.gameObject.AddComponent<ScoreCounter>();
            Builder.Make<Image>(field.transform, "scoreBar").gameObject.AddComponent<ScoreBar>();
            Button pause = Builder.Make<Button>(field.transform, "pauseBtn");
            pause.gameObject.AddComponent<AndroidBackButton>();
            // One top bar prefab per play mode: swap, click and chain.
            Builder.Make<TopPanelBGDisplayer>(field.transform, "topBar", "swapModeBG", TopBarPrefab("swapTopBar"),
                "clickModeBG", TopBarPrefab("clickTopBar"), "chainModeBG", TopBarPrefab("chainTopBar"));
            // The page lists only the field panel; children added to that panel after this line
            // still show with it.
            GameScene.Page(ui, "Field", field);

            Builder.Make<MoveLowWarning>(field.transform, "moves", "endColor", Color.red);
            BoosterPanel boosters = Builder.Make<BoosterPanel>(field.transform, "boosters");
            Button hammer = Builder.Make<Button>(boosters.transform, "hammerBtn");
            // Select gets "HammerBooster", the booster prefab name from BuildManagers; the counter
            // Text under the button carries the same name.
            hammer.onClick.AddPersistentListener(boosters, "Select", "HammerBooster");
            boosters.counters.Add(Builder.Make<Text>(hammer.transform, "HammerBooster"));
            Builder.Make<MyAdRewardBoostItem>(field.transform, "adBooster");
            // A score bonus's caption, shown while its clip plays.
            Feedback feedback = Builder.Make<Feedback>(field.transform, "feedback", "mGo", null, "text", null);
            // The clip is named "caption" and lasts 1.5. The caption text is made under the
            // animation's object, which starts hidden.
            feedback.ani.clip = new AnimationClip { name = "caption", length = 1.5f };
            Builder.Set(feedback, "text", Builder.Make<TextMeshProUGUI>(feedback.ani.transform, "caption"));
            feedback.ani.gameObject.SetActive(false);
            // The sign of an anti-gravity level.
            GameObject antiGravity = (GameObject) Builder.Get(Builder.Make<AntiGravitationChecker>(field.transform, "antiGravity"), "checker");
            antiGravity.AddComponent<Image>().sprite = Resources.Load<Sprite>("antiGravity");
            antiGravity.SetActive(false);
            SetDeepModeMask deepMask = Builder.Prefab<SetDeepModeMask>("DeepMask");
            Builder.Make<MyFieldBgManager>(field.transform, "fieldBackground", "sMask", deepMask, "_maskBg", Builder.Prefab<DeepModeMasBg>("DeepModeMasBg"));

            // Out of moves: the offer's window goes into this panel, over the field.
            CPanel noMoreMoves = GameScene.Panel<CPanel>(ui, pages, "NoMoreMoves", false);
            // NoMoreMove sits on the pages root. It gets the window prefab, and the NoMoreMoves
            // panel as the window's parent; that panel has no page.
            Builder.Make<NoMoreMove>(pages, "NoMoreMove", "windowPrefab", Builder.Prefab<NoMoreMoveWindow>("NoMoreMoveWindow").gameObject,
                "windowRoot", noMoreMoves.transform);
            // The Store page holds only a label and a back button.
            CPanel store = GameScene.Panel<CPanel>(ui, pages, "Store", false);
            Builder.Make<Text>(store.transform, "message").text = "Store";
            GameScene.BackButton(store.transform, "closeBtn", true, null);
            GameScene.Page(ui, "Store", store);

            CPanel pausePage = GameScene.Panel<CPanel>(ui, pages, "Pause", false);
            // The stars that the session has reached: an activator reads the score as its page opens.
            foreach (StarType star in new[] { StarType.First, StarType.Second, StarType.Third }) {
                // Named "star" plus the enum value as an int.
                Image image = Builder.Make<Image>(pausePage.transform, "star" + (int) star);
                image.sprite = Resources.Load<Sprite>("star");
                image.gameObject.AddComponent<StarImageActivator>().starType = star;
            }
            // The pause page opens only while the rule waits for the player (not during the leftover-moves bonus).
            pause.onClick.AddListener(() => { if (SessionInfo.current.rule.GetMode() == PlayingMode.Wait) ui.ShowPage("Pause"); });
            GameScene.BackButton(pausePage.transform, "continueBtn", true, null);
            // Quitting or restarting from pause burns a life. The close buttons of the win and
            // lose pages don't, and set escape instead.
            ActionButton(pausePage, "quitBtn", SessionAssistant.NextStep.JustQuit, true);
            ActionButton(pausePage, "restartBtn", SessionAssistant.NextStep.RestartFromPause, true);
            // The pause page lists the field panel under its own.
            GameScene.Page(ui, "Pause", field, pausePage);

            CPanel win = GameScene.Panel<CPanel>(ui, pages, "YouWin", false);
            // The reward window sits on the win panel itself; its coin label and three star images
            // are made as children.
            MyWinRewardWindow window = win.gameObject.AddComponent<MyWinRewardWindow>();
            Builder.Set(window, "coinLbl", Builder.Make<TextMeshProUGUI>(win.transform, "coinLbl"));
            window.star1 = StarImage(win, 1);
            window.star2 = StarImage(win, 2);
            window.star3 = StarImage(win, 3);
            Builder.Make<MySessionPlayNextLevelBtn>(win.transform, "nextBtn");
            ActionButton(win, "closeBtn", SessionAssistant.NextStep.JustQuit, false, true);
            GameScene.Page(ui, "YouWin", win);

            CPanel lose = GameScene.Panel<CPanel>(ui, pages, "YouLose", false);
            Builder.Make<MySessionRestartLevelBtn>(lose.transform, "retryBtn");
            ActionButton(lose, "closeBtn", SessionAssistant.NextStep.JustQuit, false, true);
            GameScene.Page(ui, "YouLose", lose);
        }

        /// <summary>
        /// myRT is passed as null, then set to the bar's own transform; the cast throws
        /// InvalidCastException if that transform is not a RectTransform.
        /// </summary>
        static MyFieldTopPaneBG TopBarPrefab(string name) {
            MyFieldTopPaneBG bar = Builder.Prefab<MyFieldTopPaneBG>(name, "myRT", null);
            bar.myRT = (RectTransform) bar.transform;
            return bar;
        }

        /// <summary>
        /// Named "star" plus the number, so 1 gives "star1", with the shared star sprite.
        /// </summary>
        static GameObject StarImage(CPanel page, int number) {
            Image image = Builder.Make<Image>(page.transform, "star" + number);
            image.sprite = Resources.Load<Sprite>("star");
            return image.gameObject;
        }

        /// <summary>
        /// burnLife goes to isBurnLife and escape to isIncludeEscape; escape defaults to false.
        /// </summary>
        static void ActionButton(CPanel page, string name, SessionAssistant.NextStep step, bool burnLife, bool escape = false) {
            Builder.Make<MySessionActionBtn>(page.transform, name, "isBurnLife", burnLife, "Mode", step, "isIncludeEscape", escape);
        }
    }
}
