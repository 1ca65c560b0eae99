// What a player would see: each active object that shows something (texts, buttons, sliders),
// under the active objects that hold it.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Yurowm.GameCore;

namespace Player {
    public static class Screen {
        public static string Describe() {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("scene " + EngineLoop.sceneName);
            UIAssistant ui = UnityEngine.Object.FindObjectOfType<UIAssistant>(true);
            if (ui && ui.GetCurrentPage() != null) sb.AppendLine("page " + ui.GetCurrentPage().name);
            foreach (GameObject root in EngineLoop.SceneRoots()) Append(sb, root, 1);
            return sb.ToString();
        }

        // Returns whether the object or anything under it was shown.
        static bool Append(StringBuilder sb, GameObject go, int depth) {
            if (!go.activeInHierarchy) return false;
            int start = sb.Length;
            string shows = Shows(go);
            sb.Append(' ', depth * 2).Append(go.name).Append(shows).AppendLine();
            bool any = shows.Length > 0;
            foreach (Transform child in go.transform) any |= Append(sb, child.gameObject, depth + 1);
            if (!any) sb.Length = start;
            return any;
        }

        static string Shows(GameObject go) {
            List<string> parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>()) {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Text text) parts.Add("\"" + text.text + "\"");
                else if (c is TMP_Text tmp) parts.Add("\"" + tmp.text + "\"");
                else if (c is Slider slider) parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                else if (c is Button button) parts.Add(button.interactable ? "[button]" : "[button, off]");
                else if (c is Image image) parts.Add(image.sprite ? "[" + image.sprite.name + "]" : "[image]");
                else if (c is SpriteRenderer sprite && sprite.sprite) parts.Add("[" + sprite.sprite.name + "]");
                else if (c is IPointerClickHandler) parts.Add("[tap]");
            }
            return parts.Count == 0 ? "" : ": " + string.Join(" ", parts);
        }
    }
}
