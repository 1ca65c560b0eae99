// The game scene's settings and the meta-game around the map, as the scene file would hold them: the
// "Settings" page (music and sound sliders, vibration, language, privacy, rate us, help, achievements)
// opened from the map, the "HelpWindow" page with its sections, the "SocialWindow" page with its
// invite, send, request and message modes, the friends' board on the level popup, the banner's hide
// button, and the managers behind them (Vibration, AchievementsAssistant, MyUIHelper); the bombs
// vibrate as they go off.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    /// <summary>
    /// Builds the settings, help and social pages, the friends' board and the banner button, and
    /// wires each page to the map's level list once its children are in place.
    /// </summary>
    public static class Settings {
        /// <summary>
        /// The content list must hold an item named after each bomb and one named
        /// "LeaderboardItem", and ui.panels must already hold "LevelSelectedPopup". Otherwise
        /// List.Find returns null and the chained call throws a NullReferenceException.
        /// </summary>
        public static void Build(UIAssistant ui, Transform managers, Content content, Transform pages, CPanel levelList) {
            Builder.Make<Vibration>(managers, "Vibration");
            // Each bomb's sound object gets a new ContentVibration whose only clip answers
            // "Destroying" with a duration of 100.
            foreach (string bomb in new[] { "HLineBomb", "VLineBomb", "CrossBomb", "SimpleBomb" })
                content.cItems.Find(x => x.name == bomb).GetComponent<ISlotContent>().sound.gameObject.AddComponent<ContentVibration>().clips =
                    new List<ContentVibration.VibroClip> { new ContentVibration.VibroClip("Destroying") { duration = 100 } };
            // After the object's name, the strings are field names, each followed by its value.
            // Each value is a one-entry list, so the player earns one achievement per mode and
            // kind.
            Builder.Make<AchievementsAssistant>(managers, "AchievementsAssistant",
                "lStarCuntInBlast", Achievements("stars_click", 3), "lStarCountInSwap", Achievements("stars_swap", 3),
                "lStarCountInLink", Achievements("stars_chain", 3), "lClearLevelInBlast", Achievements("levels_click", 2),
                "lClearLevelInSwap", Achievements("levels_swap", 2), "lClearLevelInLink", Achievements("levels_chain", 2));
            // One highlight entry: for the RuleHelper target, an instance of the "Highlight"
            // prefab goes under the level list.
            Builder.Make<MyUIHelper>(managers, "MyUIHelper").lHelperInfos.Add(new MyUIHelper.HelperInfo {
                targetUI = MyUIHelper.HighlightTargetUI.RuleHelper, parent = levelList.transform, helper = Builder.Prefab<Image>("Highlight").transform });
            // The game assistant must already sit somewhere under managers. The true argument also
            // finds it while it is inactive.
            MyGameAssistant game = managers.GetComponentInChildren<MyGameAssistant>(true);
            // The avatars prefab starts with an empty "avatars" array.
            Builder.Set(game, "levelAvata", Builder.Prefab<LevelMapAvatars>("LevelAvatars", "avatars", new Transform[0]).transform);
            // English and German share the same "LatinFont" resource. Resources.Load returns null
            // if no font sits at that path.
            Builder.Set(game, "lLanguageAsset", new List<LangaugAsset> {
                new LangaugAsset { lang = SystemLanguage.English, font = Resources.Load<Font>("LatinFont") },
                new LangaugAsset { lang = SystemLanguage.German, font = Resources.Load<Font>("LatinFont") } });

            // The panel is filled first and registered as the "Settings" page only at the end.
            CPanel settings = GameScene.Panel<CPanel>(ui, pages, "Settings", false);
            // The title is the only label here that also gets a LanguageAssetAssistant.
            Label(settings.transform, "title", "settings/title").gameObject.AddComponent<LanguageAssetAssistant>();
            // The last argument picks music (false) or sound effects (true), both for
            // ChangeAudioValue and for the label key.
            VolumeSlider(settings.transform, "musicVolume", AudioAssistant.musicVolumeKey, false);
            VolumeSlider(settings.transform, "soundVolume", AudioAssistant.sfxVolumeKey, true);
            Toggle vibration = Builder.Make<Toggle>(settings.transform, "vibrationToggle");
            // VibrationSetToggle is pointed back at the Toggle it sits on.
            Builder.Set(vibration.gameObject.AddComponent<VibrationSetToggle>(), "toggle", vibration);
            vibration.gameObject.AddComponent<ToggleSound>();
            Label(vibration.transform, "label", "settings/vibration");
            LanguageSelector language = Builder.Make<LanguageSelector>(settings.transform, "language");
            Label(language.transform, "languageName", "settings/language");
            // Both arrow buttons of the language selector make the button sound.
            language.next.gameObject.AddComponent<ButtonSound>();
            language.previous.gameObject.AddComponent<ButtonSound>();
            Button privacy = SettingsButton(settings.transform, "privacyBtn", "settings/privacy");
            // The privacy component is handed the button it sits on.
            Builder.Set(privacy.gameObject.AddComponent<MelvaviaPrivacyPage>(), "btn", privacy);
            SettingsButton(settings.transform, "rateBtn", "settings/rate").gameObject.AddComponent<MyOpenAppStoreBtn>();
            // "rules" and "boosters" must match the windowName of the HelpWindow sections added
            // below, or the button opens no section.
            Builder.Set(SettingsButton(settings.transform, "helpBtn", "settings/help").gameObject.AddComponent<HelpWindowOpenBtn>(), "aciveWindow", "rules");
            Builder.Set(SettingsButton(settings.transform, "boostersHelpBtn", "settings/boosters").gameObject.AddComponent<HelpWindowOpenBtn>(), "aciveWindow", "boosters");
            Button achievements = SettingsButton(settings.transform, "achievementsBtn", "settings/achievements");
            // As with privacy, the achievements opener is given its own button.
            Builder.Set(achievements.gameObject.AddComponent<AchievementOpenButton>(), "btn", achievements);
            GameScene.BackButton(settings.transform, "closeBtn", true, null).gameObject.AddComponent<ButtonSound>();
            // The page name here must match the "ShowPage" argument of the map's settings button
            // on the next line.
            GameScene.Page(ui, "Settings", levelList, settings);
            // Tapping the map's settings button calls ui.ShowPage with "Settings".
            SettingsButton(levelList.transform, "settingsBtn", "map/settings").onClick.AddPersistentListener(ui, "ShowPage", "Settings");

            HelpWindowManager help = GameScene.Panel<HelpWindowManager>(ui, pages, "HelpWindow", false);
            foreach (string section in new[] { "rules", "boosters" }) {
                // Each section is a localized label whose object serves as the section's root.
                GameObject root = Label(help.transform, section + "Section", "help/" + section).gameObject;
                // Sections start hidden. The list below pairs each section name with its root.
                root.SetActive(false);
                help.lWindowInfo.Add(new HelpWindowManager.WindowInfo { windowName = section, targetRoot = root });
            }
            GameScene.BackButton(help.transform, "closeBtn", true, null);
            // GetComponent<CPanel> assumes GameScene.Panel gave the help manager's object a
            // CPanel. If it did not, the page is registered with null.
            GameScene.Page(ui, "HelpWindow", levelList, help.GetComponent<CPanel>());

            BuildSocial(ui, content, pages, levelList);

            // The friends' board goes on the existing level popup, not on a new page.
            CPanel popup = ui.panels.Find(p => p.name == "LevelSelectedPopup");
            // Board rows use the LeaderboardItem content item, and the board is set to ClickMode
            // levels.
            Builder.Make<Leaderboard>(popup.transform, "friendsBoard", "lbItem", content.cItems.Find(x => x.name == "LeaderboardItem").GetComponent<LeaderboardItem>(),
                "levelMode", LevelAssistant.MyLevelMode.ClickMode);

            // The banner is made with hideBtn null, because the button has to be created as its
            // child first. It is set right after.
            MyBannerHideBtn banner = Builder.Make<MyBannerHideBtn>(pages, "banner", "hideBtn", null);
            Button hide = Builder.Make<Button>(banner.transform, "hideBannerBtn");
            Builder.Set(banner, "hideBtn", hide);
            // The hide button starts inactive.
            hide.gameObject.SetActive(false);
        }

        /// <summary>
        /// For example, ("levels_swap", 2) gives one entry with requireCount 2 and achievementId
        /// "levels_swap_2".
        /// </summary>
        static List<AchievementsAssistant.AchievementInfo> Achievements(string id, int count) {
            return new List<AchievementsAssistant.AchievementInfo> { new AchievementsAssistant.AchievementInfo { requireCount = count, achievementId = id + "_" + count } };
        }

        // A label that shows its text in the language chosen, in that language's font.
        public static Text Label(Transform parent, string name, string key) {
            // Returns the Text so that callers can add components or use its object as a root, as
            // the title and help sections do.
            Text label = Builder.Make<Text>(parent, name);
            label.gameObject.AddComponent<LocalizedText>().key = key;
            label.gameObject.AddComponent<MyFontAssetChanger>();
            return label;
        }

        // A button that sounds when tapped, with its label.
        static Button SettingsButton(Transform parent, string name, string key) {
            // Returns the button so that callers can attach their own click component or listener.
            Button button = Builder.Make<Button>(parent, name);
            button.gameObject.AddComponent<ButtonSound>();
            Label(button.transform, "label", key);
            return button;
        }

        // A volume slider that starts from the saved volume and changes it.
        static void VolumeSlider(Transform parent, string name, string key, bool sfx) {
            Slider slider = Builder.Make<Slider>(parent, name);
            ((RectTransform) slider.transform).sizeDelta = new Vector2(400f, 40f);
            slider.gameObject.AddComponent<SliderValueFromMemory>().key = key;
            // ChangeAudioValue is pointed at this same slider and told whether it drives the
            // sound-effects volume.
            ChangeAudioValue change = slider.gameObject.AddComponent<ChangeAudioValue>();
            Builder.Set(change, "targetSlider", slider);
            Builder.Set(change, "isSFXVolume", sfx);
            Label(slider.transform, "label", sfx ? "settings/sound" : "settings/music");
        }

        // The social window: a mode at a time, each with its list and check count; the invite mode
        // asks Facebook for the invitable friends (MyFBFuction).
        static void BuildSocial(UIAssistant ui, Content content, Transform pages, CPanel levelList) {
            // The window hears OnShowPage, so the manager is the panel's own component.
            // A request row goes at the end of its leaving clip, whose event calls DestroySelf.
            GameObject requestRow = Row<RequestSlot>("RequestSlot");
            // The event sits at 0.3, the clip's full length, so DestroySelf runs only when the
            // clip has played to its end.
            AnimationClip leave = new AnimationClip { name = "disappear", length = 0.3f };
            leave.AddEvent(new AnimationEvent { time = 0.3f, functionName = "DestroySelf" });
            Animation anim = requestRow.AddComponent<Animation>();
            anim.clip = leave;
            Builder.Set(requestRow.GetComponent<RequestSlot>(), "anim", anim);
            // Each row prefab comes from Row, so every row ticks itself when tapped.
            MySocialManager social = Builder.Make<MySocialManager>(pages, "SocialWindow", "messageSlotPref", Row<MessageSlot>("MessageSlot"),
                "requestSlotPref", requestRow, "sendSlotPref", Row<SendSlot>("SendSlot"), "inviteSlotPref", Row<InviteFriendSlot>("InviteFriendSlot"));
            CPanel window = social.gameObject.AddComponent<CPanel>();
            // This panel is not made through GameScene.Panel, so it is added to ui.panels by hand.
            ui.panels.Add(window);
            // The window starts hidden until a page or mode opens it.
            social.gameObject.SetActive(false);
            foreach (string paging in new[] { "previousPageBtn", "nextPageBtn" })
                ((Button) Builder.Get(social, paging)).gameObject.AddComponent<Image>();
            foreach (string root in new[] { "messageWindowRoot", "sendWindowRoot", "requestWindowRoot", "inviteWindowRoot" })
                ((GameObject) Builder.Get(social, root)).SetActive(false);
            Label(window.transform, "title", "social/title");
            // Each pair is a button name and the manager method its tap calls. "sendRequestBtn" is
            // wired here too, though it is not a mode tab.
            foreach (string[] tab in new[] { new[] { "inviteTab", "ActiveInviteMode" }, new[] { "requestTab", "ActiveRequestMode" },
                new[] { "sendTab", "ActiveSendMode" }, new[] { "messageTab", "ActiveMessageMode" }, new[] { "sendRequestBtn", "SendRequestBtn" } })
                Builder.Make<Button>(window.transform, tab[0]).onClick.AddPersistentListener(social, tab[1]);
            // Each mode's own buttons: its sends, taking the gifts, and ticking all its rows.
            foreach (string[] btn in new[] { new[] { "messageWindowRoot", "sendMessageRequestBtn", "SendMessageRequestBtn" },
                new[] { "messageWindowRoot", "getGiftBtn", "GetGiftBtn" }, new[] { "messageWindowRoot", "allCheckMessageBtn", "AllCheckMessageSlot" },
                new[] { "sendWindowRoot", "sendGiftBtn", "SendGiftBtn" }, new[] { "sendWindowRoot", "allCheckSendBtn", "AllCheckSendSlot" },
                new[] { "requestWindowRoot", "allCheckRequestBtn", "AllCheckRequestLife" }, new[] { "inviteWindowRoot", "allCheckInviteBtn", "AllCheckRequestInvite" } })
                Builder.Make<Button>(((GameObject) Builder.Get(social, btn[0])).transform, btn[1]).onClick.AddPersistentListener(social, btn[2]);

            Transform inviteRoot = ((GameObject) Builder.Get(social, "inviteWindowRoot")).transform;
            // The MyFBFuction object sits inside the invite root, next to that mode's send button.
            Builder.Make<MyFBFuction>(inviteRoot, "invite");
            SettingsButton(inviteRoot, "sendInviteBtn", "social/invite").onClick.AddPersistentListener(social, "SendInviteBtn");
            // Besides its back behaviour, closing calls OnDisableWindow on the manager.
            GameScene.BackButton(window.transform, "closeBtn", true, null).onClick.AddPersistentListener(social, "OnDisableWindow");
            GameScene.Page(ui, "SocialWindow", levelList, window);
            // The map's invite button opens the social window straight in invite mode.
            SettingsButton(levelList.transform, "inviteBtn", "map/invite").onClick.AddPersistentListener(social, "OpenInviteMode");
        }

        // A row of the social window: a tap ticks it (CheckClick).
        static GameObject Row<T>(string name) where T : Component {
            // The listener goes on the row component itself, so CheckClick runs on the row that
            // was tapped.
            T row = Builder.Prefab<T>(name);
            row.gameObject.AddComponent<Button>().onClick.AddPersistentListener(row, "CheckClick");
            return row.gameObject;
        }
    }
}
