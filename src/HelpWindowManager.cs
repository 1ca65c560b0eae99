/*
 * Acts as the singleton that remembers which named help panel to show. SetActiveWindow stores the
 * matching entry and asks UIAssistant to show the help page. When this object becomes enabled,
 * OnEnable activates the stored panel. OnDisable hides every listed panel and forgets the choice.
 */
using System.Collections.Generic;
using UnityEngine;

using Sirenix.OdinInspector;
using Yurowm.GameCore;
using UnityEngine.UI;

public class HelpWindowManager : MonoBehaviourAssistant<HelpWindowManager>
{
    [SerializeField] private string helpWindowPage = "HelpWindow";
    [SerializeField] private Transform windowRoot;

    private WindowInfo curWindow;

    [System.Serializable]
    public class WindowInfo
    {
        public string windowName;
        public GameObject targetRoot;
    }

    public List<WindowInfo> lWindowInfo = new List<WindowInfo>();
    private void OnEnable()
    {
        if(curWindow == null)
            return;
        
        curWindow.targetRoot.SetActive(true);
    }
    
    /// <summary>
    /// All panels are deactivated here, so the next enable shows only the panel chosen by then.
    /// </summary>
    private void OnDisable()
    {

        for (int i = 0; i < lWindowInfo.Count; i++)
        {
            lWindowInfo[i].targetRoot.SetActive(false);
        }
        curWindow = null;
    }

    private WindowInfo FindWindow(string windowName)
    {
        // Find returns the first entry whose name matches exactly, or null when none does. An
        // entry with a null windowName throws here.
        return lWindowInfo.Find(x => x.windowName.Equals(windowName));
    }

    public void SetActiveWindow(string window)
    {
        // For an unknown name nothing changes and no page is shown.
        if(FindWindow(window) == null)
            return;

        var res = lWindowInfo.Find(x => x.windowName.Equals(window));
        if(res == null)
            return;

        curWindow = res;

        MonoBehaviourAssistant<UIAssistant>.main.ShowPage(helpWindowPage);
    }
}
