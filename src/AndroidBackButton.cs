/*
 * Turns a UI button into a back-navigation target: both its clicks and the Escape key (the Android
 * back key) go to the previous page, to a named page, or to the button's own click handlers.
 * Instances join a shared static list while enabled, so the last entry is the most recently
 * enabled one, and each Escape press is handled once per frame on that entry's behalf. Neither
 * path does anything while a panel animation runs or the previous page is protected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;


[RequireComponent(typeof(UnityEngine.UI.Button))]
public class AndroidBackButton : MonoBehaviour
{
    [HideInInspector]
    public Button button;

    public static List<AndroidBackButton> enabledButtons = new List<AndroidBackButton>();
    /// <summary>
    /// Shared by all instances: storing Time.frameCount here stops the other enabled instances from
    /// handling the same press again in that frame.
    /// </summary>
    static int handledFrame = -1;     // the frame whose back key press was handled
    public bool isShowPreviousPage;   //是否为回退到上一个界面的按钮
    public string pageName;           //界面名字

    private void Awake()
    {
        //获得按钮组件
        button = this.GetComponent<Button>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // With neither option set, no listener is added here, and Escape instead invokes whatever
        // click handlers the button already has.
        if ( isShowPreviousPage || !string.IsNullOrEmpty(pageName) )
        {
            button.onClick.AddListener(delegate {
                if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
                    return;
                
                if (isShowPreviousPage)
                {
                    UIAssistant.main.ShowPreviousPage();
                    Debug.Log(this.name + "AndroidBackButton      111 ");
                }
                else if (!string.IsNullOrEmpty(pageName))
                {
                    UIAssistant.main.ShowPage(pageName);
                    Debug.Log(this.name + "AndroidBackButton      222 ");
                }
                    
            });
        }
    }


    private void OnEnable()
    {
        enabledButtons.Add(this);
    }

    private void OnDisable()
    {
        enabledButtons.Remove(this);
    }

    // Update is called once per frame
    void Update()
    {
        // Every enabled instance sees the key; only the first to look this frame handles it.
        if (Input.GetKeyDown(KeyCode.Escape) && handledFrame != Time.frameCount)
        {
            Debug.Log(this.name + "AndroidBackButton        ~~~~  ");
            // Returning before handledFrame is set leaves the press unclaimed, so every other
            // enabled instance tests the same conditions again in this frame.
            if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage || MyGameSparkManager.IsSparkProcessing)
                return;
            handledFrame = Time.frameCount;

            // The Add and Remove in OnEnable and OnDisable make the last entry the most recently
            // enabled button that is still enabled, whichever instance's Update runs here.
            AndroidBackButton back = enabledButtons[enabledButtons.Count - 1];
            if (back.isShowPreviousPage)
            {
                UIAssistant.main.ShowPreviousPage();
                Debug.Log(this.name + "AndroidBackButton      111 ");
            }
            else if (!string.IsNullOrEmpty(back.pageName))
            {
                UIAssistant.main.ShowPage(back.pageName);
                Debug.Log(this.name + "AndroidBackButton      222 ");
            }
            else
            {
                back.button.onClick.Invoke();
                Debug.Log(this.name + "AndroidBackButton      333 ");
            }
        }
    }
}
