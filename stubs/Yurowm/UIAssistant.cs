// Replacement for the match-3 framework's UIAssistant: pages are named sets of panels. Showing a
// page shows its panels and hides the others (frozen ones stay as they are), then tells the page's
// panels with an OnShowPage(name) message, and onShowPage's listeners; the shown pages are
// remembered for ShowPreviousPage.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class UIAssistant : MonoBehaviourAssistant<UIAssistant> {
        [Serializable]
        public class Page {
            public string name;
            public List<CPanel> panels = new List<CPanel>();
        }

        public static bool ProtectPreviousPage { get; set; }
        public static Action onScreenResize = delegate { };
        public static Action<Page> onShowPage = delegate { };

        public List<Page> pages = new List<Page>();
        public List<CPanel> panels = new List<CPanel>();

        Page current;
        readonly List<Page> history = new List<Page>();

        void Awake() {
            CPanel.uiAnimation = 0;
            ProtectPreviousPage = false;
        }

        public Page GetCurrentPage() { return current; }

        public void ShowPage(string name) {
            Page page = pages.Find(p => p.name == name);
            if (page == null) {
                Debug.LogError("No page named " + name);
                return;
            }
            if (current != null && current != page) history.Add(current);
            Show(page);
        }

        public void ShowPreviousPage() {
            if (history.Count == 0) return;
            Page page = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            Show(page);
        }

        void Show(Page page) {
            current = page;
            foreach (CPanel panel in panels)
                if (!page.panels.Contains(panel)) panel.SetVisible(false, false);
            foreach (CPanel panel in page.panels) panel.SetVisible(true, false);
            foreach (CPanel panel in page.panels) panel.SendMessage("OnShowPage", page.name);
            onShowPage(page);
        }

        public void SetPanelVisible(string name, bool visible = true, bool immediate = false) {
            CPanel panel = panels.Find(p => p.name == name);
            if (panel) panel.SetVisible(visible, immediate);
        }

        public void FreezPanel(string name, bool freeze = true) {
            CPanel panel = panels.Find(p => p.name == name);
            if (panel) panel.freezed = freeze;
        }
    }
}
