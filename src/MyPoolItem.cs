/*
 * Pool item that returns itself to MySpawnPool on disable or on destroy, as dType selects. It does
 * so only while isSpawned is true, so a deactivation done by the pool itself does not recall it
 * again.
 */
using UnityEngine;


public class MyPoolItem : SpawnPoolItem
{
    [SerializeField]
    PoolDespawnType dType;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (dType != PoolDespawnType.OnDisable || !isSpawned)
            return;
        MySpawnPool.main.RecalMyItem(itemtype, this);
    }

    private void OnDestroy()
    {
        if (dType != PoolDespawnType.OnDestroy || !isSpawned)
            return;
        MySpawnPool.main.RecalMyItem(itemtype, this);
    }


}
