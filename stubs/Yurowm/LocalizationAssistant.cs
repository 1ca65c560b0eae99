// Replacement for the match-3 framework's LocalizationAssistant: one text file per language,
// Resources/Localization/<SystemLanguage>.txt, with a "key = value" line per text (# starts a comment,
// \n in a value is a line break). The language is the one chosen before, else the system language,
// else English. A key with no text reads as the key itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LocalizationAssistant : MonoBehaviourAssistant<LocalizationAssistant> {
        const string folder = "Localization/";
        const string languageSaveKey = "Language";

        public static event Action<SystemLanguage> OnChangeLanaguge = delegate { };

        public SystemLanguage current_language { get; private set; } = SystemLanguage.English;
        public List<SystemLanguage> languages = new List<SystemLanguage>();

        Dictionary<string, string> texts;

        static LocalizationAssistant() {
            EngineLoop.onReset += () => OnChangeLanaguge = delegate { };
        }

        void Awake() {
            Initialize();
        }

        void Initialize() {
            if (texts != null) return;
            texts = new Dictionary<string, string>();
            languages.Clear();
            foreach (TextAsset file in Resources.LoadAll<TextAsset>(folder.TrimEnd('/')))
                if (Enum.TryParse(file.name, out SystemLanguage language) && !languages.Contains(language))
                    languages.Add(language);
            if (!languages.Contains(SystemLanguage.English)) languages.Insert(0, SystemLanguage.English);

            SystemLanguage chosen;
            if (!Enum.TryParse(PlayerPrefs.GetString(languageSaveKey, ""), out chosen) || !languages.Contains(chosen))
                chosen = languages.Contains(Application.systemLanguage) ? Application.systemLanguage : SystemLanguage.English;
            Read(chosen);
        }

        public string this[string key] {
            get {
                Initialize();
                return texts.TryGetValue(key, out string text) ? text : key;
            }
        }

        public void LearnLanguage(SystemLanguage language) {
            Initialize();
            Read(language);
            PlayerPrefs.SetString(languageSaveKey, language.ToString());
            OnChangeLanaguge(language);
        }

        void Read(SystemLanguage language) {
            TextAsset file = Resources.Load<TextAsset>(folder + language);
            if (file == null) {
                Debug.LogError("No localization for " + language);
                return;
            }
            current_language = language;
            texts.Clear();
            foreach (string raw in file.text.Split('\n')) {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                int separator = line.IndexOf('=');
                if (separator <= 0) continue;
                texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
            }
        }
    }
}
