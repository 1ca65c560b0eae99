using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled particle burst: SetColor tints its coloured parts, and it goes back to the pool once
/// lifeTime has passed.
/// </summary>
public class MyParticlePoolItem : SpawnPoolItem
{
    public float lifeTime = 1f;

    public void SetColor(ItemColor color)
    {
        foreach (SetSpriteColor ssc in GetComponentsInChildren<SetSpriteColor>(true))
            ssc.SetColor(color);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        StartCoroutine(Life());
    }

    IEnumerator Life()
    {
        yield return new WaitForSeconds(lifeTime);
        DespawnItem();
    }
}
