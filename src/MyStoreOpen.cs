/*
 * Opens the store page with one category tab selected. Awake publishes the instance through the
 * static main field. OpenStore ignores calls while a UI animation runs or the previous page is
 * protected; otherwise it switches to the Store page and sets only the matching entry's toggle on.
 * The Open methods give parameterless entry points for four of the categories; Diamond has none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MyStoreOpen : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one used.
    /// </summary>
    public static MyStoreOpen main;

    private readonly string StorePage = "Store";

    [System.Serializable]
    public class StoreItem {
        public StoreType storeType;
        public Toggle toogle;
    }

    public enum StoreType
    {
        Diamond,
        Currency,
        Life,
        SingleUseItem,
        MultiUseItem
    }

    public List<StoreItem> lStoreItem = new List<StoreItem>();

    private void Awake()
    {
        main = this;
    }

    public void OpenStore(StoreType stype)
    {
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) {
            return;
        }

        //원하는 상점 화면은 항상 Store 로 시작하도록 한다.
        //다른화면에서 원하는 상점을 열었을때도 해당.
        if (UIAssistant.main.GetCurrentPage().name != StorePage) {
            UIAssistant.main.ShowPage(StorePage);
        }

        // Entries whose type equals stype are turned on and all others off; if two entries share a
        // type both end up on, and if none matches every toggle is off.
        for (int i = 0; i < lStoreItem.Count; i++)
        {
            if (lStoreItem[i].storeType == stype)
            {
                lStoreItem[i].toogle.isOn = true;
            }
            else {
                lStoreItem[i].toogle.isOn = false;
            }
        }
    }

    public void OpenCurrency()
    {
        OpenStore(StoreType.Currency);
    }
    public void OpenLife()
    {
        OpenStore(StoreType.Life);
    }

    public void OpenSingleUseItem()
    {
        OpenStore(StoreType.SingleUseItem);
    }
    public void OpenMultiUseItem()
    {
        OpenStore(StoreType.MultiUseItem);
    }
}
