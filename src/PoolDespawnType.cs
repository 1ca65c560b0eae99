/// <summary>
/// Pool despawn triggers: None at 0, then OnDisable and OnDestroy.
/// </summary>
public enum PoolDespawnType
{
    None = 0,
    OnDisable = 1,
    OnDestroy = 2,
}
