/*
 * Pooled item base whose Awake runs the SpawnPoolItem setup before the OnAwake hook; Kill stops
 * its coroutines and despawns it.
 */
using UnityEngine;

public abstract class MySpawnPoolEffect : SpawnPoolItem
{
    protected override void Awake()
    {
        base.Awake();
        OnAwake();
    }

    protected virtual void OnAwake() { }

    public void Kill()
    {
        StopAllCoroutines();
        DespawnItem();
    }

    public virtual void OnKill() { }
}
