// The title scene, as its scene file would hold it: MyTitleScene with its progress bar and label,
// the parent that the terms page goes under, and the MyTermsOfUse prefab with its texts.
using System.Collections.Generic;
using UnityEngine;

namespace Player {
    /// <summary>
    /// Builds the title scene: the terms prefab filled in every listed language, and the title
    /// object that loads the game scene.
    /// </summary>
    public static class TitleScene {
        /// <summary>
        /// The title scene's name.
        /// </summary>
        public const string name = "Title";

        public static void Build() {
            // The four localized lists of the terms prefab are filled in the order of termsTexts.
            MyTermsOfUse terms = Builder.Prefab<MyTermsOfUse>("MyTermsOfUse");
            foreach (string[] texts in termsTexts) {
                // Enum.Parse throws ArgumentException if a row's first entry is not a
                // SystemLanguage name.
                SystemLanguage lang = (SystemLanguage) System.Enum.Parse(typeof(SystemLanguage), texts[0]);
                // Each row adds one entry to each list. For example, the German row adds the title
                // "Nutzungsbedingungen" and the agree text "Zustimmen".
                terms.title.Add(new MyTermsOfUse.LocalizationInfo { lang = lang, content = texts[1] });
                terms.detailView.Add(new MyTermsOfUse.LocalizationInfo { lang = lang, content = texts[2] });
                terms.content.Add(new MyTermsOfUse.LocalizationInfo { lang = lang, content = texts[3] });
                terms.agree.Add(new MyTermsOfUse.LocalizationInfo { lang = lang, content = texts[4] });
            }

            // The title object goes under a new root named "Canvas" that has a RectTransform.
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            // The title scene is told to load GameScene.name and is given the filled terms prefab.
            Builder.Make<MyTitleScene>(canvas.transform, "MyTitleScene",
                "loadSceneName", GameScene.name,
                "termPrefab", terms);
        }

        // Language, title, detail button, content, agree button.
        static readonly List<string[]> termsTexts = new List<string[]> {
            new[] { "English", "Terms of Service", "View details", "Please agree to the Terms of Service and the Privacy Policy to play.", "Agree" },
            new[] { "French", "Conditions d'utilisation", "Voir les détails", "Veuillez accepter les conditions d'utilisation et la politique de confidentialité pour jouer.", "J'accepte" },
            new[] { "German", "Nutzungsbedingungen", "Details ansehen", "Bitte stimme den Nutzungsbedingungen und der Datenschutzerklärung zu, um zu spielen.", "Zustimmen" },
            new[] { "Italian", "Termini di servizio", "Vedi dettagli", "Accetta i termini di servizio e l'informativa sulla privacy per giocare.", "Accetto" },
            new[] { "Japanese", "利用規約", "詳細を見る", "プレイするには利用規約とプライバシーポリシーに同意してください。", "同意する" },
            new[] { "Korean", "이용약관", "자세히 보기", "게임을 하려면 이용약관과 개인정보 처리방침에 동의해 주세요.", "동의" },
            new[] { "Portuguese", "Termos de serviço", "Ver detalhes", "Aceite os termos de serviço e a política de privacidade para jogar.", "Aceito" },
            new[] { "Russian", "Условия использования", "Подробнее", "Чтобы играть, примите условия использования и политику конфиденциальности.", "Принимаю" },
            new[] { "Spanish", "Términos de servicio", "Ver detalles", "Acepta los términos de servicio y la política de privacidad para jugar.", "Acepto" },
            new[] { "Turkish", "Hizmet şartları", "Ayrıntıları gör", "Oynamak için hizmet şartlarını ve gizlilik politikasını kabul edin.", "Kabul ediyorum" },
        };
    }
}
