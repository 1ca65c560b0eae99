/*
 * Base component for pooled objects. It records whether the copy is handed out and which prefab
 * and ItemType it belongs to, and returns it through MySpawnPool.main. While enabled, it listens
 * to Project.onMyPreClearDelegates and despawns itself when that event fires.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// SpannPoolManager Item controler component
/// </summary>
public abstract class SpawnPoolItem : MonoBehaviour
{
    /// <summary>
    /// Value to confirm that item is spawn.
    /// </summary>
    [HideInInspector]
    public bool isSpawned = false;
    /// <summary>
    /// prefab key.
    /// </summary>
    [HideInInspector]
    public GameObject poolKey;

    /// <summary>
    /// Filled in Awake and hiding the Component properties; both read null until Awake has run.
    /// </summary>
    [HideInInspector]
    public GameObject gameObject;
    [HideInInspector]
    public Transform transform;

    public MySpawnPool.ItemType itemtype;

    protected virtual void Awake()
    {
        gameObject = base.gameObject;
        transform = base.transform;
    }

    protected virtual void OnEnable()
    {
        Project.onMyPreClearDelegates.AddListener(OnMyPreClearDelegates);
    }

    protected virtual void OnMyPreClearDelegates()
    {
        if (isSpawned)
            DespawnItem();
    }

    protected virtual void OnDisable()
    {
        Project.onMyPreClearDelegates.RemoveListener(OnMyPreClearDelegates);
    }

    public void SetKey(MySpawnPool.ItemType itemtype, GameObject key)
    {
        this.itemtype = itemtype;
        this.poolKey = key;
    }

    public virtual void DespawnItem()
    {
        // Does nothing for a copy that is not handed out, so repeated calls recall it only once.
        if (!isSpawned)
            return;

        MySpawnPool.main.RecalMyItem(itemtype, this);
    }
}
