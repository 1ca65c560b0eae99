// The game scene's meta-game parts, as the scene file would hold them: the counters of lives, coins
// and boosters on the map and field HUD (with the store buttons and the coin counter that rewards
// fly to), the "Store" page's tabs and MyStoreOpen, the inbox (MyNotificationManager with its
// notices and first gift, the "notificationWindow" page, the map's inbox button), the login reward
// hint, the map's gift boxes, and pig in a poke (the rewarder with its rounds, the "PigInAPoke" page).
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    public static class Meta {
        public static void Build(UIAssistant ui, Transform managers, Transform pages, CPanel launch, CPanel levelList) {
            CPanel field = ui.panels.Find(p => p.name == "Field"), win = ui.panels.Find(p => p.name == "YouWin");
            Hud(levelList.transform, "MapCoinCounter");
            Hud(field.transform, null);
            // The win's coins fly from its middle star to its coin label.
            TextMeshProUGUI coinLbl = (TextMeshProUGUI) Builder.Get(win.GetComponent<MyWinRewardWindow>(), "coinLbl");
            CoinCounter(coinLbl.gameObject, "TestCoinTarget2");
            win.GetComponent<MyWinRewardWindow>().star2.AddComponent<ObjectTag>().tagName = "TestCoinStart";
            BuildStore(ui, managers);

            MyGameAssistant assistant = managers.GetComponentInChildren<MyGameAssistant>(true);
            List<MySpriteInfo> icons = (List<MySpriteInfo>) Builder.Get(assistant, "lSpriteInfo");
            foreach (string item in new[] { "gems", "gold", "rubys" })
                icons.Add(new MySpriteInfo { key = item, sprite = Resources.Load<Sprite>(item) });
            BuildInbox(ui, managers, pages, levelList);
            foreach (CPanel page in new[] { launch, levelList })
                Settings.Label(Builder.Make<LoginRewardInfoBox>(page.transform, "loginRewardHint").transform, "label", "map/loginreward");
            MyLevelMapDisplayer map = levelList.GetComponentInChildren<MyLevelMapDisplayer>(true);
            Builder.Set(map, "giftBoxPrefab", GiftBoxPrefab());
            Builder.Set(map, "giftBoxLevels", new[] { 2, 5 });
            BuildPigInAPoke(ui, pages, levelList);
        }

        // Five hearts, the counters of lives, coins and boosters, and a store button for each tab.
        static void Hud(Transform parent, string coinTag) {
            Transform hud = new GameObject("hud", typeof(RectTransform)).transform;
            hud.SetParent(parent, false);
            for (int i = 0; i < 5; i++) {
                Image heart = Builder.Make<Image>(hud, "heart" + i);
                heart.sprite = Resources.Load<Sprite>("heart");
                heart.gameObject.AddComponent<Heart>().number = i;
            }
            Counter(hud, "lifeCount", ItemID.life);
            CoinCounter(Counter(hud, "coinCount", ItemID.coin).gameObject, coinTag);
            foreach (ItemID booster in new[] { ItemID.glove, ItemID.firework, ItemID.tornado })
                Counter(hud, booster + "Count", booster);
            foreach (MyStoreOpen.StoreType type in new[] { MyStoreOpen.StoreType.Currency, MyStoreOpen.StoreType.Life,
                MyStoreOpen.StoreType.SingleUseItem, MyStoreOpen.StoreType.MultiUseItem }) {
                Button button = Builder.Make<Button>(hud, type + "StoreBtn");
                Builder.Make<Text>(button.transform, "label").text = "+";
                Builder.Set(button.gameObject.AddComponent<MyStoreOpenBtn>(), "type", type);
            }
        }

        static Text Counter(Transform parent, string name, ItemID item) {
            Text label = Builder.Make<Text>(parent, name);
            label.gameObject.AddComponent<ItemCounter>().itemID = item;
            return label;
        }

        // A coin label that counts up as the coins of a reward land on it.
        static void CoinCounter(GameObject label, string tag) {
            MyCoinRewardCountLbl count = label.AddComponent<MyCoinRewardCountLbl>();
            Builder.Set(count, "lbl", label.GetComponent<Text>());
            Builder.Set(count, "tmProLbl", label.GetComponent<TextMeshProUGUI>());
            Builder.Set(count, "tweenTrans", label.transform);
            if (tag != null) label.AddComponent<ObjectTag>().tagName = tag;
        }

        // The store's tabs, in one toggle group: each toggle shows its goods. Billing is not rebuilt: the
        // goods only show.
        static void BuildStore(UIAssistant ui, Transform managers) {
            CPanel store = ui.panels.Find(p => p.name == "Store");
            ToggleGroup group = store.gameObject.AddComponent<ToggleGroup>();
            List<MyStoreOpen.StoreItem> tabs = new List<MyStoreOpen.StoreItem>();
            foreach ((MyStoreOpen.StoreType type, string title, string goods) tab in new[] {
                (MyStoreOpen.StoreType.Currency, "Coins", "500 coins, 1,200 coins, 2,500 coins"),
                (MyStoreOpen.StoreType.Life, "Lives", "Refill lives, unlimited lives for an hour"),
                (MyStoreOpen.StoreType.SingleUseItem, "Boosters", "3 gloves, 3 fireworks"),
                (MyStoreOpen.StoreType.MultiUseItem, "Packs", "3 tornadoes") }) {
                Toggle toggle = Builder.Make<Toggle>(store.transform, tab.type + "Tab");
                toggle.group = group;
                Builder.Make<Text>(toggle.transform, "label").text = tab.title;
                Text goods = Builder.Make<Text>(store.transform, tab.type + "Goods");
                goods.text = tab.goods;
                goods.gameObject.SetActive(false);
                toggle.onValueChanged.AddPersistentListener(goods.gameObject, "SetActive");
                tabs.Add(new MyStoreOpen.StoreItem { storeType = tab.type, toogle = toggle });
            }
            Builder.Make<MyStoreOpen>(managers, "MyStoreOpen", "lStoreItem", tabs);
        }

        static void BuildInbox(UIAssistant ui, Transform managers, Transform pages, CPanel levelList) {
            MyNotificationWindow window = GameScene.Panel<MyNotificationWindow>(ui, pages, "notificationWindow", false);
            Button inbox = Builder.Make<Button>(levelList.transform, "inboxBtn");
            window.newItemMark = Mark(inbox.transform);
            foreach (string root in new[] { "notification", "message" }) {
                Button tab = Builder.Make<Button>(window.transform, root + "Tab");
                tab.onClick.AddPersistentListener(window, root == "message" ? "OpenMessage" : "OpenNotification");
                Builder.Make<Text>(tab.transform, "label").text = root == "message" ? "Messages" : "Notices";
                Builder.Set(window, "new" + (root == "message" ? "Message" : "Notification") + "Mark", Mark(tab.transform));
                GameObject rows = (GameObject) Builder.Get(window, root + "Root");
                ((Transform) Builder.Get(window, root + "ScrollRoot")).SetParent(rows.transform, false);
            }
            ((GameObject) Builder.Get(window, "messageRoot")).SetActive(false);
            GameScene.BackButton(window.transform, "closeBtn", true, null);
            GameScene.Page(ui, "notificationWindow", levelList, window.GetComponent<CPanel>());

            MyMessageItem row = Builder.Prefab<MyMessageItem>("MessageItem");
            row.mGo = row.gameObject;
            Builder.Make<Text>(row.getBtn.transform, "label").text = "Get";
            // The inbox's manager is with the map, whose button opens it: it starts (and gives the first
            // gift, whose message is drawn at random) when the map first shows, not before a level that
            // the game starts at once.
            MyNotificationManager manager = Builder.Make<MyNotificationManager>(levelList.transform, "MyNotificationManager", "mWindow", window,
                "messageItemPrefab", row.transform, "fakeUserGiftMessage", new[] { "inbox/firstgift" },
                "collectionEffect", managers.GetComponentInChildren<MyWinRewardManager>(true).collectionEffect,
                "lFirstGiftFromFakeUser", new List<MessageItemData> { new MessageItemData { item = ItemID.coin, itemCount = 100 } },
                "lNotificationList", new List<MyNotificationItemBase> {
                    Notice<MyNotificationItemGiftItem>("giftNotice", "A gift to start with: 3 gloves", "giftItem", ItemID.glove, "itemCount", 3),
                    Notice<MyNotificationItemGiftUnlimitedLife>("lifeNotice", "Unlimited lives for an hour", "hour", 1),
                    Notice<MyNotificationItem>("welcomeNotice", "Welcome!") });
            inbox.onClick.AddPersistentListener(manager, "OpenWindow");
        }

        static GameObject Mark(Transform parent) {
            Image mark = Builder.Make<Image>(parent, "newMark");
            mark.sprite = Resources.Load<Sprite>("new");
            mark.gameObject.SetActive(false);
            return mark.gameObject;
        }

        static MyNotificationItemBase Notice<T>(string key, string text, params object[] fields) where T : MyNotificationItemBase {
            T notice = Builder.Prefab<T>(key, fields);
            notice.saveKey = key;
            Builder.Make<Text>(notice.transform, "message").text = text;
            Builder.Make<Text>(notice.OkBtn.transform, "label").text = "OK";
            return notice;
        }

        // A box that opens with a clip and pays its coins to the map's coin counter.
        static LongTimeNoSeeGiftIBoxOnMap GiftBoxPrefab() {
            LongTimeNoSeeGiftIBoxOnMap box = Builder.Prefab<LongTimeNoSeeGiftIBoxOnMap>("GiftBox", "coinMin", 20, "coinMax", 50,
                "openAniClip", "open", "targetPosTag", "MapCoinCounter", "ani", null);
            Animation ani = box.gameObject.AddComponent<Animation>();
            ani.clip = new AnimationClip { name = "open", length = 0.5f };
            Builder.Set(box, "ani", ani);
            box.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("giftBox");
            return box;
        }

        // The rewarder with its rounds as its CreateRewards makes and saves them, and the page that
        // shows the round that the button opens next.
        static void BuildPigInAPoke(UIAssistant ui, Transform pages, CPanel levelList) {
            CPanel page = GameScene.Panel<CPanel>(ui, pages, "PigInAPoke", false);
            PigInAPokeRewarder rewarder = page.gameObject.AddComponent<PigInAPokeRewarder>();
            typeof(PigInAPokeRewarder).GetMethod("CreateRewards", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rewarder, null);
            PiginAPokeRewardDisplay display = Builder.Make<PiginAPokeRewardDisplay>(page.transform, "display");
            display.infoBoxs = new PigRewardInfoBox[3];
            for (int i = 0; i < display.infoBoxs.Length; i++) {
                display.infoBoxs[i] = Builder.Make<PigRewardInfoBox>(display.transform, "box" + i, "mGo", null);
                display.infoBoxs[i].mGo = display.infoBoxs[i].gameObject;
            }
            // SetInfo takes a reward group, which the editor cannot wire: the scene's listener calls it.
            UnityEngine.Events.UnityAction show = () => display.SetInfo(rewarder.rewardGroupItems[rewarder.currentRoundIndex % rewarder.rewardGroupItems.Length]);
            Button open = Builder.Make<Button>(page.transform, "openBtn");
            Builder.Make<Text>(open.transform, "label").text = "Open";
            open.onClick.AddPersistentListener(rewarder, "AddToStack");
            open.onClick.AddListener(show);
            GameScene.BackButton(page.transform, "closeBtn", true, null);
            GameScene.Page(ui, "PigInAPoke", page);
            Button button = Builder.Make<Button>(levelList.transform, "pigInAPokeBtn");
            Settings.Label(button.transform, "label", "map/piginapoke");
            button.onClick.AddPersistentListener(ui, "ShowPage", "PigInAPoke");
            button.onClick.AddListener(show);
            // Nothing in the game takes the rewards that a round announces: the log tells of them.
            PigInAPokeRewarder.RewardStack -= Announce;
            PigInAPokeRewarder.RewardStack += Announce;
        }

        static void Announce(PigInAPokeRewarder.Reward reward) { Debug.Log("RewardStack " + reward.shortCode + " x" + reward.quantityToGive); }
    }
}
