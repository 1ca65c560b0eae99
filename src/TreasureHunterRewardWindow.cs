/*
 * Shows and grants the pending Treasure Hunter reward. On enable it waits for panel animations,
 * then spawns one pooled counter per item in TreasureHunterManager.curRewardItemList. The get
 * button asks the manager to grant the reward and plays a fly-out effect for each item on success.
 * Either way it then returns to the menu and clears the pending reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Yurowm.GameCore;

public class TreasureHunterRewardWindow : MonoBehaviour
{
    [SerializeField]
    private Button getBtn;

    [SerializeField]
    private Transform root;

    [SerializeField]
    private Vector3 startOffsetPos = Vector3.right * 500;

    [ContentSelector]
    public MyItemCounter item;
    public int itemIndex;
    bool isProcessing;

    private void Start()
    {
        getBtn.onClick.AddListener(OnclickedGetBtn);
    }

    private void OnEnable()
    {
        // Rows are cleared now and again after the wait in Loading, so none from an earlier
        // opening stay.
        Utils.DestroyChilds(root);

        itemIndex = TreasureHunterManager.main.curLevel_Number;
        StartCoroutine(Loading());
    }

    IEnumerator Loading()
    {
        // Spawning waits until panel animations end.
        while (CPanel.uiAnimation > 0)
            yield return null;

        Utils.DestroyChilds(root);

        var curRewardItem = TreasureHunterManager.main.curRewardItemList;

        // A null list leaves the window empty.
        if(curRewardItem  == null)
            yield break;

        for (int i = 0; i < curRewardItem.Count; i++)
        {
            var spawnItem = Content.GetItem<MyItemCounter>(this.item.name);
            spawnItem.Set(curRewardItem[i].item, curRewardItem[i].itemCount);
            spawnItem.transform.SetParent(root);
            spawnItem.transform.Reset();
        }

        yield break;
    }

    private void OnDisable()
    {
        // Reset on disable so a window closed during a request accepts clicks when it opens again.
        isProcessing = false;
        Utils.DestroyChilds(root);
    }

    void OnclickedGetBtn()
    {
        // isProcessing blocks further clicks until the manager's callback runs, and a null list
        // means there is nothing to claim.
        if (isProcessing || UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0 ||
             TreasureHunterManager.main.curRewardItemList == null)
            return;

        isProcessing = true;
        System.Action<bool> OnOk = (b) =>
        {
            if (b)
            {    
                var curItemList = TreasureHunterManager.main.curRewardItemList;
                for (int i = 0; i < curItemList.Count; i++)
                {
                    // Each effect starts at the get button's position.
                    MyWinRewardManager.SpawnRewardItem(curItemList[i].item,getBtn.transform.position);
                }
            }


            // On failure too, the window goes back to the menu and the pending reward is dropped.
            UIAssistant.main.ShowPage("TreasureHunterMenu");

            TreasureHunterManager.main.curRewardItemList = null;
            isProcessing = false;

        };

        TreasureHunterManager.main.RequestRewardItem(OnOk);

    }
}
