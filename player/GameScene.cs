// The game scene (MyTitleScene.loadSceneName), as its scene file would hold it: the managers, the
// UI pages and panels with their wired buttons, and the prefabs that the managers hand out.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    /// <summary>
    /// Assembles the whole game scene in one Build call. It makes a Managers object holding every
    /// manager component, then a Canvas whose children are the UI panels, each registered with the
    /// UIAssistant and grouped into named pages. Panel and Page are the helpers that every other
    /// builder uses, and BackButton ties a button to the Android back key. The order of calls
    /// matters: LevelAssistant and Content are made before FieldPages and Events look them up, and
    /// Events.Build comes last.
    /// </summary>
    public static class GameScene {
        public const string name = "Game";

        // The version file's URL (Project.gameVersionUrl), from the player's settings.
        public static string gameVersionUrl = "";

        public static void Build() {
            GameObject managers = new GameObject("Managers");
            Transform m = managers.transform;
            // gameVersionUrl is read once here, so it must be set before Build runs. The game
            // version is 1.
            Builder.Make<Project>(m, "Project", "gameVersion", 1, "gameVersionUrl", gameVersionUrl);
            // ui and content are kept so they can be passed into every later builder.
            UIAssistant ui = Builder.Make<UIAssistant>(m, "UIAssistant");
            Content content = Builder.Make<Content>(m, "Content");
            Builder.Make<ProfileAssistant>(m, "ProfileAssistant");
            Builder.Make<Online>(m, "Online");
            Builder.Make<LocalizationAssistant>(m, "LocalizationAssistant");
            Builder.Make<AudioAssistant>(m, "AudioAssistant");
            Builder.Make<ServiceAssistant>(m, "ServiceAssistant");
            Builder.Make<Advertising>(m, "Advertising");
            MapPages.BuildManagers(m);
            // Made before FieldPages and Events; Events.Build finds it under the managers.
            // lmDisplayer starts null.
            Builder.Make<LevelAssistant>(m, "LevelAssistant", "lmDisplayer", null);
            FieldPages.BuildManagers(m, content);
            Builder.Make<SessionAssistant>(m, "SessionAssistant");
            Builder.Make<DailyQuestManager>(m, "DailyQuestManager");

            // The canvas gets a RectTransform, and every panel is made under it.
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            Transform pages = canvas.transform;

            // The start page: version check, loading bar, guest play and Facebook log-in.
            CPanel launch = Panel<InitalPage>(ui, pages, "InitalPage", true).GetComponent<CPanel>();

            CPanel levelList = MapPages.BuildLevelList(ui, pages);
            // The map's back button shows the "LaunchMenu" page registered below.
            BackButton(levelList.transform, "backBtn", false, "LaunchMenu");
            // The logout confirmation is a panel without a page: the map's logout button shows it
            // and its cancel button hides it, both through SetActive.
            CPanel logoutConfirm = Panel<CPanel>(ui, pages, "LogoutConfirm", false);
            Button logoutOpen = Builder.Make<Button>(levelList.transform, "logoutBtn");
            logoutOpen.onClick.AddPersistentListener(logoutConfirm.gameObject, "SetActive", true);
            Builder.Make<LogoutBtn>(logoutConfirm.transform, "confirmLogoutBtn");
            Button cancel = BackButton(logoutConfirm.transform, "cancelBtn", false, null);
            cancel.onClick.AddPersistentListener(logoutConfirm.gameObject, "SetActive", false);

            SelectSavedDataWindow select = Panel<SelectSavedDataWindow>(ui, pages, "SelectSavedDataWindow", false);
            // The A and B buttons call SelectBtn with true and false. The confirm button and both
            // selection marks start hidden.
            Builder.Make<Button>(select.transform, "aBtn").onClick.AddPersistentListener(select, "SelectBtn", true);
            Builder.Make<Button>(select.transform, "bBtn").onClick.AddPersistentListener(select, "SelectBtn", false);
            GameObject confirm = (GameObject) Builder.Get(select, "confirmBtn");
            confirm.AddComponent<Button>().onClick.AddPersistentListener(select, "ConfirmBtnClicked");
            confirm.SetActive(false);
            foreach (string mark in new[] { "aSelectedImage", "bSelectedImage" }) {
                GameObject image = (GameObject) Builder.Get(select, mark);
                image.AddComponent<Image>();
                image.SetActive(false);
            }

            // The loading panel is registered but belongs to no page.
            Panel<CPanel>(ui, pages, "Loading", false);

            Page(ui, "LaunchMenu", launch);
            Page(ui, "LevelList", levelList);
            // AllHide lists no panels.
            Page(ui, "AllHide");
            Page(ui, "SelectSavedDataWindow", select.GetComponent<CPanel>());
            MapPages.BuildPopups(ui, pages, levelList);
            FieldPages.BuildPages(ui, pages);
            Quests.Build(ui, m, content, pages, levelList);
            Meta.Build(ui, m, pages, launch, levelList);
            Settings.Build(ui, m, content, pages, levelList);

            // Question sits on the canvas root, with a two-answer window prefab.
            Builder.Make<Question>(canvas.transform, "Question", "windowPrefab", QuestionWindowPrefab());
            // Runs last, after every earlier builder has added its items to content.
            Events.Build(ui, m, content, pages, levelList);
        }

        // A panel with its component T; only the start page is active when the scene opens.
        public static T Panel<T>(UIAssistant ui, Transform parent, string name, bool active) where T : Component {
            // If T is CPanel or already carries one, GetComponent finds it; otherwise a CPanel is
            // added. Either way the panel is registered in ui.panels before its active state is
            // set.
            T component = Builder.Make<T>(parent, name);
            CPanel panel = component.GetComponent<CPanel>() ?? component.gameObject.AddComponent<CPanel>();
            ui.panels.Add(panel);
            component.gameObject.SetActive(active);
            return component;
        }

        /// <summary>
        /// The panels are copied into a new list; passing no panels gives an empty page, as
        /// "AllHide" does.
        /// </summary>
        public static void Page(UIAssistant ui, string name, params CPanel[] panels) {
            ui.pages.Add(new UIAssistant.Page { name = name, panels = new List<CPanel>(panels) });
        }

        // A button that the Android back key presses: back a page, to a page, or its own onClick.
        public static Button BackButton(Transform parent, string name, bool previousPage, string pageName) {
            Button button = Builder.Make<Button>(parent, name);
            AndroidBackButton back = button.gameObject.AddComponent<AndroidBackButton>();
            back.isShowPreviousPage = previousPage;
            back.pageName = pageName;
            return button;
        }

        static QuestionWindow QuestionWindowPrefab() {
            QuestionWindow window = Builder.Prefab<QuestionWindow>("QuestionWindow");
            // Two answers. Each button's listener passes its own index, so answer0 calls
            // SetResult(0) and answer1 calls SetResult(1).
            window.answerButtons = new Button[2];
            for (int i = 0; i < window.answerButtons.Length; i++) {
                Button answer = Builder.Make<Button>(window.transform, "answer" + i);
                Builder.Make<TextMeshProUGUI>(answer.transform, "label");
                answer.onClick.AddPersistentListener(window, "SetResult", i);
                window.answerButtons[i] = answer;
            }
            return window;
        }
    }
}
