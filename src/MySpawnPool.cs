/*
 * Singleton pool keyed by prefab, with separate registries for UI items and other items. Awake
 * fills both dictionaries from the inspector lists, and Start pre-makes copies under mTrans for
 * Other and under uiItemParent for UI, so requests belong after Start. GetItem and
 * GetSpawnPoolItem hand out copies and register unknown prefabs on first use. Copies come back
 * through RecalMyItem, which SpawnPoolItem.DespawnItem and MyPoolItem call. DespawnAll deactivates
 * copies; ResetAll destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Sirenix.OdinInspector;
using UnityEngine.UI;

public class MySpawnPool : MonoBehaviour
{
    public static MySpawnPool main;

    [SerializeField]
    public List<MyItemInfo> itemPrefab = new List<MyItemInfo>();
    Dictionary<GameObject, MyItemInfo> dItemInfo = new Dictionary<GameObject, MyItemInfo>();

    [SerializeField]
    public List<MyItemInfo> myUIItemPrefab = new List<MyItemInfo>();
    Dictionary<GameObject, MyItemInfo> dUIItemInfo = new Dictionary<GameObject, MyItemInfo>();

    public Transform mTrans;
    [SerializeField]
    Transform uiItemParent;

    public enum ItemType
    {
        UI,
        Other
    }

    void Awake()
    {
        mTrans = this.transform;
        main = this;
        // Null list entries are removed first; two entries with the same prefab make
        // Dictionary.Add throw.
        itemPrefab.RemoveAll(x => x == null);
        myUIItemPrefab.RemoveAll(x => x == null);
        for (int i = 0; i < itemPrefab.Count; i++)
        {
            dItemInfo.Add(itemPrefab[i].prefab, itemPrefab[i]);
        }
        for (int i = 0; i < myUIItemPrefab.Count; i++)
        {
            dUIItemInfo.Add(myUIItemPrefab[i].prefab, myUIItemPrefab[i]);
        }
    }

    [Button]
    public void CheckItemPrefab()
    {
        // ToDictionary throws if two entries share a prefab, so a duplicate shows up as an
        // exception before any log line is written.
        Dictionary<GameObject, MyItemInfo> tempdItemInfo = itemPrefab.ToDictionary(x => x.prefab, x => x);
        Debug.Log(" CheckItemPrefab  before " + tempdItemInfo.Count);
        IEnumerable<GameObject> tempList = tempdItemInfo.Keys.Distinct();
        Debug.Log(" CheckItemPrefab after " + tempdItemInfo.Count);
    }

    void Start()
    {
        InitalItems();
        InitalUIItems();
    }

    void InitalItems()
    {
        foreach (var v in dItemInfo)
        {
            v.Value.SetInital(ItemType.Other, mTrans);
        }
    }

    void InitalUIItems()
    {
        foreach (var v in dUIItemInfo)
        {
            v.Value.SetInital(ItemType.UI, uiItemParent);
        }
    }

    public Transform GetItem(ItemType itype, GameObject key)
    {
        Dictionary<GameObject, MyItemInfo> dInfo = null;
        switch (itype)
        {
            case ItemType.UI:
                dInfo = dUIItemInfo;
                break;
            case ItemType.Other:
                dInfo = dItemInfo;
                break;
        }


        // An unknown prefab gets a new entry with preMakeNum 1, so the first request pre-makes one
        // inactive copy, and the GetItem call below activates and returns that same copy.
        if (!dInfo.ContainsKey(key))
        {
            MyItemInfo info = new MyItemInfo();
            info.prefab = key;
            info.preMakeNum = 1;
            info.SetInital(itype, (itype == ItemType.Other) ? mTrans : uiItemParent);
            dInfo.Add(key, info);
        }
        return dInfo[key].GetItem();
    }

    public SpawnPoolItem GetSpawnPoolItem(ItemType itype, GameObject key)
    {
        Dictionary<GameObject, MyItemInfo> dInfo = null;
        switch (itype)
        {
            case ItemType.UI:
                dInfo = dUIItemInfo;
                break;
            case ItemType.Other:
                dInfo = dItemInfo;
                break;
        }


        if (!dInfo.ContainsKey(key))
        {
            MyItemInfo info = new MyItemInfo();
            info.prefab = key;
            info.preMakeNum = 1;
            info.SetInital(itype, (itype == ItemType.Other) ? mTrans : uiItemParent);
            dInfo.Add(key, info);
        }
        return dInfo[key].GetSpawnPoolItem();
    }

    public void RecalMyItem(ItemType itype, SpawnPoolItem sitem)
    {
        Dictionary<GameObject, MyItemInfo> dInfo = null;
        switch (itype)
        {
            case ItemType.UI:
                dInfo = dUIItemInfo;
                break;
            case ItemType.Other:
                dInfo = dItemInfo;
                break;
        }
        // The item's poolKey, set by MyItemInfo when the copy was made, selects its entry; a key
        // missing from that type's dictionary throws.
        dInfo[sitem.poolKey].RecalItem(sitem);
    }

    public void DespawnAll(ItemType itype)
    {
        Dictionary<GameObject, MyItemInfo> dInfo = null;
        switch (itype)
        {
            case ItemType.UI:
                dInfo = dUIItemInfo;
                break;
            case ItemType.Other:
                dInfo = dItemInfo;
                break;
        }

        foreach (var v in dInfo)
        {
            v.Value.DespawnAll();
        }
    }

    /// <summary>
    /// Deactivates every copy in both registries; the copies stay alive for reuse.
    /// </summary>
    public void DespawnAll()
    {
        foreach (var v in dItemInfo)
        {
            v.Value.DespawnAll();
        }
        foreach (var v in dUIItemInfo)
        {
            v.Value.DespawnAll();
        }
    }
    public void ResetAll()
    {
        foreach (var v in dItemInfo)
        {
            v.Value.ClearAll();
        }
        foreach (var v in dUIItemInfo)
        {
            v.Value.ClearAll();
        }
        // Only Other items are pre-made again; UI entries stay empty and make copies on their next
        // request.
        InitalItems();
    }
}
