// Replacement for the match-3 framework's BoosterPanel: the field's list of boosters. Its buttons call
// Select(name) to arm a booster that the player owns for the next tap on the board (SessionInfo.mBooster,
// boosterSelected), or to disarm it when it is armed already.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Yurowm.GameCore {
    public class BoosterPanel : MonoBehaviour {
        // The single-use boosters among the Content prefabs.
        public static IEnumerable<IBooster> lSingleBooster {
            get { return Content.GetPrefabList<IBooster>(b => b is ISingleUseBooster); }
        }

        // Optional: a label per booster prefab name that shows how many the player has, kept up with ItemCounter.refresh.
        public List<Text> counters = new List<Text>();

        void OnEnable() {
            ItemCounter.refresh += Refresh;
            Refresh();
        }

        void OnDisable() {
            ItemCounter.refresh -= Refresh;
        }

        public void Select(string boosterName) {
            SessionInfo session = SessionInfo.current;
            if (session == null || !session.rule || session.rule.GetMode() != PlayingMode.Wait) return;
            IBooster booster = Content.GetPrefab<IBooster>(boosterName);
            if (!booster) return;
            if (session.boosterSelected && session.mBooster == booster) {
                session.boosterSelected = false;
                session.mBooster = null;
                return;
            }
            if (CurrentUser.main[booster.itemID] <= 0) {
                UIAssistant.main.ShowPage("Store");
                return;
            }
            session.mBooster = booster;
            session.boosterSelected = true;
        }

        public void Refresh() {
            foreach (Text counter in counters) {
                if (!counter) continue;
                IBooster booster = Content.GetPrefab<IBooster>(counter.name);
                if (booster) counter.text = CurrentUser.main[booster.itemID].ToString();
            }
        }
    }
}
