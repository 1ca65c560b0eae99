/*
 * Opens a privacy-policy web page in the device's browser, picking the page by the device's system
 * language. Start adds DetailViewBtn as the click listener of the inspector-assigned button. Each
 * click then resolves an address and hands it to Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MelvaviaPrivacyPage : MonoBehaviour {
    /// <summary>
    /// Must be assigned in the inspector, since Start dereferences it without a null check.
    /// </summary>
    [SerializeField]
    private Button btn;
    void Start () {
        btn.onClick.AddListener(DetailViewBtn);
    }
    void DetailViewBtn()
    {
        // Default page, kept for any language the switch does not list; English or Chinese, for
        // example, fall to the empty default case and open this one.
        string openURL = "http://publisher.example/policy/index.html";
        switch (Application.systemLanguage)
        {
            case SystemLanguage.French:
                {
                    openURL = "http://publisher.example/policy/privacy-france.html";
                    break;
                }
            case SystemLanguage.German:
                {
                    openURL = "http://publisher.example/policy/privacy-deutsch.html";
                    break;
                }
            case SystemLanguage.Italian:
                {
                    openURL = "http://publisher.example/policy/privacy-italiano.html";
                    break;
                }
            case SystemLanguage.Japanese:
                {
                    openURL = "http://publisher.example/policy/privacy-japan.html";
                    break;
                }
            case SystemLanguage.Korean:
                {
                    openURL = "http://publisher.example/policy/privacy-korea.html";
                    break;
                }
            case SystemLanguage.Portuguese:
                {
                    openURL = "http://publisher.example/policy/privacy-portugues.html";
                    break;
                }
            case SystemLanguage.Russian:
                {
                    openURL = "http://publisher.example/policy/privacy-pyccknn.html";
                    break;
                }
            case SystemLanguage.Spanish:
                {
                    openURL = "http://publisher.example/policy/privacy-spanish.html";
                    break;
                }
            case SystemLanguage.Turkish:
                {
                    openURL = "http://publisher.example/policy/privacy-turkce.html";
                    break;
                }
            default:
                {
                    break;
                }
        }
        // Nothing is cached, so each click resolves the address again and opens it again.
        Application.OpenURL(openURL);
    }
}
