/*
 * Pool for one prefab. SetInital stores the item type and parent and pre-makes preMakeNum inactive
 * copies. GetItem and GetSpawnPoolItem hand out the first copy whose isSpawned is false, or make a
 * new copy, and RecalItem takes a copy back. spawnedItem tracks every copy by its GameObject.
 * SetInital must run first, because new copies take itemType and parent from it.
 */
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

[System.Serializable]
public class MyItemInfo
{
    public GameObject prefab;
    MySpawnPool.ItemType itemType;

    public int preMakeNum = 1;

    Dictionary<GameObject, SpawnPoolItem> spawnedItem = new Dictionary<GameObject, SpawnPoolItem>();
    Transform parent;

    public void SetInital(MySpawnPool.ItemType itemType, Transform parent)
    {
        this.itemType = itemType;
        this.parent = parent;

        if (!prefab)
            return;

        for (int i = 0; i < preMakeNum; i++)
        {
            var spawnItem = GetNewItem();
            spawnItem.Value.gameObject.SetActive(false);
        }
    }

    KeyValuePair<GameObject, SpawnPoolItem> GetNewItem()
    {
        // The prefab must have a SpawnPoolItem component; poolItem is used below without a null check.
        GameObject newObject = Object.Instantiate(prefab);

        newObject.transform.SetParent(parent);

        SpawnPoolItem poolItem = newObject.GetComponent<SpawnPoolItem>();
        poolItem.SetKey(itemType, prefab);
        poolItem.isSpawned = false;
        // The suffix is the count before adding, so the third copy of a prefab named Coin is named
        // Coin(Clone)(2).
        poolItem.gameObject.name = poolItem.gameObject.name + string.Format("({0})", spawnedItem.Count.ToString());

        spawnedItem.Add(newObject, poolItem);
        return new KeyValuePair<GameObject, SpawnPoolItem>(newObject, poolItem);
    }

    public Transform GetItem()
    {
        Transform trans = null;
        foreach (var v in spawnedItem)
        {
            if (!v.Value.isSpawned)
            {
                trans = v.Value.transform;
                v.Value.gameObject.SetActive(true);
                v.Value.isSpawned = true;
                break;
            }
        }

        // When every copy is handed out, a new one is made, so the pool has no size limit; with no
        // prefab, null is returned.
        if (!trans)
        {
            if (!prefab)
                return null;
            var newObject = GetNewItem();
            newObject.Value.isSpawned = true;
            trans = newObject.Value.transform;
        }

        return trans;
    }

    public SpawnPoolItem GetSpawnPoolItem()
    {
        SpawnPoolItem poolItem = null;
        foreach (var v in spawnedItem)
        {
            if (!v.Value.isSpawned)
            {
                poolItem = v.Value;
                poolItem.gameObject.SetActive(true);
                poolItem.isSpawned = true;
                break;
            }
        }

        if (!poolItem)
        {
            if (!prefab)
                return null;
            poolItem = GetNewItem().Value;
            poolItem.isSpawned = true;
        }

        return poolItem;
    }

    /// <summary>
    /// isSpawned is cleared before deactivation so that MyPoolItem.OnDisable, which returns when
    /// isSpawned is false, does not send the item back a second time.
    /// </summary>
    public void RecalItem(SpawnPoolItem item)
    {
        item.isSpawned = false;
        item.transform.SetParent(parent);
        item.transform.Reset();
        item.gameObject.SetActive(false);
    }

    public void DespawnAll()
    {
        // Drops entries whose GameObject has been destroyed, since Unity treats a destroyed object
        // as false, before touching the rest.
        spawnedItem.RemoveAll(x => !x.Key);

        foreach (var v in spawnedItem)
        {
            v.Value.isSpawned = false;
            v.Value.transform.SetParent(parent);
            v.Value.gameObject.SetActive(false);
        }
    }

    public void ClearAll()
    {
        foreach (var v in spawnedItem)
        {
            Object.Destroy(v.Value.gameObject);
        }
        spawnedItem.Clear();

        // Children of parent are destroyed as well; MySpawnPool gives every entry of one ItemType
        // the same parent, so this also removes copies of other prefabs there.
        foreach (Transform tr in parent)
        {
            Object.Destroy(tr.gameObject);
        }
    }

}
