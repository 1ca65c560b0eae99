/*
 * Fills a terms-of-use panel's four labels with text for the device language. Start maps
 * Application.systemLanguage onto one of ten supported languages and falls back to English for the
 * rest. SetLang then looks up each label's text by that language in its own inspector list.
 * TestSet runs the same lookup for testLang from an inspector button. The two buttons are only
 * exposed here; other code attaches their listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class MyTermsOfUse : MonoBehaviour {
    public Button confirmBtn;
    public Button detailViewBtn;

    public Text contentLbl;
    public Text detailViewLbl;
    public Text titleLbl;
    public Text agreeLbl;

    /// <summary>
    /// One language-and-text pair; each of the four lists needs an entry for English and for every
    /// other language the Start switch can yield.
    /// </summary>
    [Serializable]
    public class LocalizationInfo {
        public SystemLanguage lang;
        public string content;
    }    

    /// <summary>
    /// Read only by TestSet, to preview a language in the editor.
    /// </summary>
    public SystemLanguage testLang;
    public List<LocalizationInfo> title = new List<LocalizationInfo>();
    public List<LocalizationInfo> detailView = new List<LocalizationInfo>();

    public List<LocalizationInfo> content = new List<LocalizationInfo>();
    public List<LocalizationInfo> agree = new List<LocalizationInfo>();
    
    void Start () {
        // English is the result for any language the switch does not list, such as Chinese,
        // because the default case leaves it unchanged.
        SystemLanguage language = SystemLanguage.English;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                {
                    language = SystemLanguage.English;
                    break;
                }
            case SystemLanguage.French:
                {
                    language = SystemLanguage.French;
                    break;
                }
            case SystemLanguage.German:
                {
                    language = SystemLanguage.German;
                    break;
                }
            case SystemLanguage.Italian:
                {
                    language = SystemLanguage.Italian;
                    break;
                }
            case SystemLanguage.Japanese:
                {
                    language = SystemLanguage.Japanese;
                    break;
                }
            case SystemLanguage.Korean:
                {
                    language = SystemLanguage.Korean;
                    break;
                }
            case SystemLanguage.Portuguese:
                {
                    language = SystemLanguage.Portuguese;
                    break;
                }
            case SystemLanguage.Russian:
                {
                    language = SystemLanguage.Russian;
                    break;
                }
            case SystemLanguage.Spanish:
                {
                    language = SystemLanguage.Spanish;
                    break;
                }
            case SystemLanguage.Turkish:
                {
                    language = SystemLanguage.Turkish;
                    break;
                }
            default:
                {
                    break;
                }
        }
        SetLang(language);
    }

    /// <summary>
    /// The locals shadow the fields of the same names, which is why the field reads and writes
    /// below go through this.
    /// </summary>
    void SetLang(SystemLanguage targetLang) {
        
        string content = "";
        string detailviewLbl = "";
        string titleLbl = "";
        string agree = "";

        // Enumerable.First throws InvalidOperationException when no entry matches, and with
        // duplicate entries the first one wins. Because all four lookups run before any label is
        // written, a miss leaves every label unchanged.
        titleLbl = title.First(x => x.lang == targetLang).content;
        detailviewLbl = detailView.First(x => x.lang == targetLang).content;
        content = this.content.First(x => x.lang == targetLang).content;
        agree = this.agree.First(x => x.lang == targetLang).content;

        this.contentLbl.text = content;
        this.detailViewLbl.text = detailviewLbl;
        this.titleLbl.text = titleLbl;
        this.agreeLbl.text = agree;
    }

    [Button]
    public void TestSet() {
        SetLang(testLang);
    }
}
