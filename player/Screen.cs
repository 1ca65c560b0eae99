// What a player would see: each active object that shows something (texts, buttons, sliders),
// under the active objects that hold it.
using System.Collections.Generic;
using System.Linq;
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
            if (SessionInfo.current != null && Slot.allActive.Count > 0) Board(sb);
            return sb.ToString();
        }

        // The board's active slots, top row first: each slot's chip by its colour's initial ("*" after it when a
        // modifier rides on it), another piece by the start of its name ("My" left out), "." for an
        // empty slot and a blank where there is no slot; then each piece other than a plain chip by
        // its place and name, with its layers where it has them, its colour where it has one (and a
        // near-reaction block's piece that it throws); then the slots' walls, gates, belts and fall
        // directions.
        static void Board(StringBuilder sb) {
            sb.AppendLine("board (moves " + SessionInfo.current.GetMovesCount() + ", score " + SessionInfo.current.GetScore() + ")");
            int maxX = 0, maxY = 0;
            foreach (int2 p in Slot.allActive.Keys) {
                maxX = Mathf.Max(maxX, p.x);
                maxY = Mathf.Max(maxY, p.y);
            }
            int minY = Slot.allActive.Keys.Min(p => p.y);
            for (int y = maxY; y >= minY; y--) {
                sb.Append(y.ToString().PadLeft(4)).Append(':');
                for (int x = 0; x <= maxX; x++) {
                    Slot slot;
                    Slot.allActive.TryGetValue(new int2(x, y), out slot);
                    sb.Append(' ').Append(slot ? Cell(slot) : "  ");
                }
                sb.AppendLine();
            }
            sb.Append("    ");
            for (int x = 0; x <= maxX; x++) sb.Append(' ').Append(x.ToString().PadLeft(2));
            sb.AppendLine();
            foreach (Slot slot in Slot.allActive.Values.OrderByDescending(s => s.position.y).ThenBy(s => s.position.x))
                foreach (ISlotContent c in slot.Content().Where(c => !(c is SimpleChip)))
                    sb.AppendLine("  " + slot.position.x + "," + slot.position.y + " " + c.GetType().Name + (c is ILayered layered ? " layer " + layered.layer : "") + (c is IColored colored ? " " + colored.color : "")
                        + (c is MyNearReactionBlock near && near.targetContent != null ? " shows " + near.targetContent.name + " " + near.nextColor : ""));
            // Then each slot's walls (on its sides), closed gate, belt direction and fall direction other than down.
            foreach (Slot slot in Slot.all.Values.OrderByDescending(s => s.position.y).ThenBy(s => s.position.x)) {
                string facts = (slot.lDWallSide.Count > 0 ? " wall " + string.Join(" ", slot.lDWallSide) : "")
                    + (slot.Content().Any(c => c is MySlotActiveModifier gate && gate.curState) ? " gate closed" : "")
                    + (slot.isMovingSlot ? " belt " + slot.movingDirection : "")
                    + (slot.antigravitationFallingDirection != Side.Down ? " falls " + slot.antigravitationFallingDirection : "");
                if (facts != "") sb.AppendLine("  " + slot.position.x + "," + slot.position.y + facts);
            }
        }

        static string Cell(Slot slot) {
            ISlotContent content = slot.GetCurrentContent();
            if (!content) return " .";
            if (content is SimpleChip chip) return chip.color.ToString().Substring(0, 1) + (slot.GetAllModifier.Any() ? "*" : " ");
            string name = content.GetType().Name;
            if (name.StartsWith("My")) name = name.Substring(2);
            return name.Substring(0, 2);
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

        // An image tinted in a piece colour names the colour.
        static string Shows(GameObject go) {
            List<string> parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>()) {
                if (c is Behaviour b && !b.enabled) continue;
                if (c is Text text) parts.Add("\"" + text.text + "\"");
                else if (c is TMP_Text tmp) parts.Add("\"" + tmp.text + "\"");
                else if (c is Slider slider) parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                else if (c is Button button) parts.Add(button.interactable ? "[button]" : "[button, off]");
                else if (c is Toggle toggle) parts.Add(toggle.isOn ? "[toggle, on]" : "[toggle, off]");
                else if (c is Image image) parts.Add("[" + (image.sprite ? image.sprite.name : "image")
                    + (image.fillAmount < 1f ? " " + Mathf.RoundToInt(image.fillAmount * 100f) + "%" : "")
                    + (image.color != Color.white ? " tinted" : "")
                    + string.Concat(ItemColorUtils.physicalColors.Where(color => RealColors.Get(color) == image.color).Select(color => " " + color)) + "]");
                else if (c is SpriteRenderer sprite && sprite.sprite) parts.Add("[" + sprite.sprite.name + "]");
                else if (c is IPointerClickHandler) parts.Add("[tap]");
            }
            return parts.Count == 0 ? "" : ": " + string.Join(" ", parts);
        }
    }
}
