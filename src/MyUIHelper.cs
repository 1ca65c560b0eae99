/*
 * Shows one highlight helper at a time for a UI target. Awake builds the lookup from the inspector
 * list. Show creates the configured helper prefab under its parent and destroys the previous one.
 * Hide destroys the current helper.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;
public class MyUIHelper : MonoBehaviourAssistant<MyUIHelper>
{
    public enum HighlightTargetUI
    {
        None,
        RuleHelper,
        Other,
    }
    Dictionary<HighlightTargetUI, HelperInfo> dHelpers = new Dictionary<HighlightTargetUI, HelperInfo>();
    HighlightTargetUI curTargetUI;
    Transform curHelper;
    [System.Serializable]
    public class HelperInfo
    {
        public HighlightTargetUI targetUI;
        public Transform parent;
        public Transform helper;
    }
    public List<HelperInfo> lHelperInfos = new List<HelperInfo>();
    private void Awake()
    {
        // ToDictionary throws if two entries share a targetUI.
        dHelpers = lHelperInfos.ToDictionary(x => x.targetUI, x => x);
    }


    public void Show(HighlightTargetUI targetUI)
    {
        if (targetUI == HighlightTargetUI.None)
            return;
        if (!dHelpers.ContainsKey(targetUI))
            return;
        curTargetUI = targetUI;
        // Destroys the previous helper so only one exists at a time.
        if (curHelper)
            Destroy(curHelper.gameObject);
        curHelper = Instantiate(dHelpers[targetUI].helper);
        curHelper.SetParent(dHelpers[targetUI].parent);
        curHelper.Reset();
    }

    public void Hide()
    {
        // None means nothing is shown, so calling Hide again does nothing.
        if (curTargetUI == HighlightTargetUI.None)
            return;
        curTargetUI = HighlightTargetUI.None;
        Destroy(curHelper.gameObject);
    }
}
