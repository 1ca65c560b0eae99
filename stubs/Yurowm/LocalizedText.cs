// Replacement for the match-3 framework's localized label: the Text or TextMeshPro label on its object
// shows LocalizationAssistant's text for the key, again each time the language changes.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Yurowm.GameCore {
    public class LocalizedText : MonoBehaviour {
        public string key;

        void OnEnable() {
            LocalizationAssistant.OnChangeLanaguge += Refresh;
            Refresh(LocalizationAssistant.main.current_language);
        }

        void OnDisable() {
            LocalizationAssistant.OnChangeLanaguge -= Refresh;
        }

        void Refresh(SystemLanguage language) {
            string text = LocalizationAssistant.main[key];
            Text label = GetComponent<Text>();
            if (label) label.text = text;
            TMP_Text tmp = GetComponent<TMP_Text>();
            if (tmp) tmp.text = text;
        }
    }
}
