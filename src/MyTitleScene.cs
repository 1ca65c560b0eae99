/*
 * Gates the load of the next scene on a one-time terms agreement stored in PlayerPrefs. Start
 * reads the stored flag. If it is not set, Start builds the terms panel under termParent,
 * stretches it over the screen and wires its confirm and detail buttons. If it is set, the scene
 * load starts at once. ConfirmBtn saves the flag, hides the panel and starts ILoading, which
 * updates the progress bar and label until the async load completes. Until the user agrees, Escape
 * quits the application and the detail button opens a privacy page chosen by device language.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using GameSparks.Api.Requests;
using Stores;
using UnityEngine.Events;
using Sirenix.OdinInspector;

public class MyTitleScene : MonoBehaviour {
    [SerializeField]
    private Slider processBar;
    [SerializeField]
    private TextMeshProUGUI processLbl;
    [SerializeField]
    private string loadSceneName;
    [SerializeField]
    private MyTermsOfUse termPrefab;
    [SerializeField]
    private Transform termParent;

    private GameObject termPage;

    /// <summary>
    /// PlayerPrefs key for the agreement; only the value 1 counts as agreed, and a missing key
    /// reads as 0.
    /// </summary>
    private string confirmKey = "confirmKey";
    /// <summary>
    /// Set from PlayerPrefs in Start and by ConfirmBtn; Update, DetailViewBtn and TestDetailViewBtn
    /// read it.
    /// </summary>
    public bool isConfirmed;
    /// <summary>
    /// Read only by TestDetailViewBtn.
    /// </summary>
    public SystemLanguage testTargetLan = SystemLanguage.English;
    
    /// <summary>
    /// Declared as IEnumerator, so Unity runs Start as a coroutine and it can wait for the load in
    /// the agreed case.
    /// </summary>
    private IEnumerator Start()
    {
        // On a first launch the key is absent, the default 0 makes this false, and the terms panel
        // is shown.
        isConfirmed = PlayerPrefs.GetInt(confirmKey, 0) == 1;
        Debug.Log("~~~~ systemLanguage   " + Application.systemLanguage + "   isConfirmed  ??  " + isConfirmed.ToString());
        if (!isConfirmed)
        {
            termPage = Instantiate(termPrefab.gameObject);
            termPage.transform.SetParent(termParent);
            termPage.transform.Reset();

            MyUtils.RectTransformUtils.RectTransFillEntireScreen(termPage);

            MyTermsOfUse terms = termPage.GetComponent<MyTermsOfUse>();
            // The listeners go on this fresh instance only; nothing is added to the prefab itself.
            terms.confirmBtn.onClick.AddListener(ConfirmBtn);
            terms.detailViewBtn.onClick.AddListener(DetailViewBtn);            
        }
        else {
            yield return StartCoroutine(ILoading());                    
        }
    }

    private void Update()
    {
        // Escape quits only before agreement; once isConfirmed is true, this handler does nothing.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (!isConfirmed)
            {
                Application.Quit();
            }
        }
    }

    IEnumerator ILoading()
    {
        // Unity's async progress stops near 0.9 until activation. The int cast truncates, so a
        // progress of 0.456 shows as "Loading 45%".
        AsyncOperation loading = SceneManager.LoadSceneAsync(loadSceneName);
        while (loading.isDone == false)
        {
            // The frame is yielded before progress is read, so the bar and label first change on
            // the frame after the load starts.
            yield return null;
            // These Unity null checks keep the bar and label optional.
            if (processBar)
            {
                processBar.value = loading.progress;
            }
            if (processLbl)
            {
                processLbl.text = string.Format("Loading {0}%", (int)(loading.progress * 100));
            }
        }
    }

    /// <summary>
    /// The flag is saved and flushed with PlayerPrefs.Save before the panel is hidden and the load
    /// begins, so a later launch skips the panel even if this load is cut short.
    /// </summary>
    void ConfirmBtn()
    {
        isConfirmed = true;
        PlayerPrefs.SetInt(confirmKey, 1);
        PlayerPrefs.Save();

        termPage.SetActive(false);
        StartCoroutine(ILoading());
    }

    void DetailViewBtn()
    {
        // Once agreed, the detail button does nothing.
        if (isConfirmed)
        {
            return;
        }

        // Same language-to-page mapping as MelvaviaPrivacyPage, so changes to one table have to be
        // copied to the others.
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
        Application.OpenURL(openURL);
    }

    /// <summary>
    /// Same lookup as DetailViewBtn but keyed by testTargetLan, so an inspector button can check
    /// each language's page without changing the device language.
    /// </summary>
    [Button]
    public void TestDetailViewBtn()
    {
        if (isConfirmed)
        {
            return;
        }

        string openURL = "http://publisher.example/policy/index.html";
        switch (testTargetLan)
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
        Application.OpenURL(openURL);
    }
}
