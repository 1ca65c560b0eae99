// Game class missing from the scripts: the base of the windows that show a message of the
// GameSparks server (a league's start or result) with the items that it brings; the action button
// pays those items and closes the message.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public abstract class GameSparkMessageWindow : MonoBehaviour, IGameSparkMessageWindow
{
    // The short code of the server messages that this window shows.
    [SerializeField] string shortCode;
    [SerializeField] Transform itemRoot;
    [SerializeField] Text messageLbl;
    [SerializeField] Button actionBtn;
    [ContentSelector]
    public MyItemCounter item;

    readonly List<MyItemCounter> lSpawnedItem = new List<MyItemCounter>();

    void Awake()
    {
        actionBtn.onClick.AddListener(() => OnActionBtnClicked(true));
    }

    public string GetShortCode()
    {
        return shortCode;
    }

    public void SetActive(bool b)
    {
        gameObject.SetActive(b);
    }

    public void Show(MyGameSparkMessage msg)
    {
        ClearItems();
        messageLbl.text = msg.mssage;
        SpawnRewardItem(itemRoot, msg, lSpawnedItem);
        SetActive(true);
    }

    protected abstract void SpawnRewardItem(Transform root, MyGameSparkMessage msg, List<MyItemCounter> lSpawnedItem);

    protected virtual void OnActionBtnClicked(bool isSuccess)
    {
        if (isSuccess && lSpawnedItem.Count > 0)
        {
            foreach (var spawned in lSpawnedItem)
                CurrentUser.main[spawned.item] += spawned.count;
            MonoBehaviourAssistant<Online>.main.Save();
            ItemCounter.RefreshAll();
        }
        ClearItems();
        SetActive(false);
    }

    void ClearItems()
    {
        foreach (var spawned in lSpawnedItem)
            if (spawned)
                Destroy(spawned.gameObject);
        lSpawnedItem.Clear();
    }
}
