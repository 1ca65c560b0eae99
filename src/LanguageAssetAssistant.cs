/*
 * Per-object font override: returns the TMP or legacy font set up here for the current language.
 * It falls back to MyGameAssistant's global choice when the list is empty or the matching entry
 * has no font.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Yurowm.GameCore;

public class LanguageAssetAssistant : MonoBehaviour
{
    [SerializeField] private List<LangaugAsset> lLanguageAsset = new List<LangaugAsset>();

    public TMP_FontAsset GetTMPFontAsset()
    {
        if (lLanguageAsset != null && lLanguageAsset.Count > 0)
        {
            // First throws when the list is non-empty but has no entry for the current language.
            TMP_FontAsset fontAsset = lLanguageAsset.First(x => x.lang == LocalizationAssistant.main.current_language).fontAsset;

            if (fontAsset)
                return fontAsset;
        }

        return MyGameAssistant.main.GetTMPFontAsset();
    }

    public Font GetFontAsset()
    {
        if (lLanguageAsset != null && lLanguageAsset.Count > 0)
        {
            Font font = lLanguageAsset.First(x => x.lang == LocalizationAssistant.main.current_language).font;

            if (font)
                return font;
        }

        return MyGameAssistant.main.GetFontAsset();
    }
}
