/// <summary>
/// Why something was hit; unnamed members continue from Matching, so TotalBomb is 5.
/// </summary>
public enum HitReason
{
    Unknown = 0,
    Matching = 1,
    BombExplosion,
    Reaction,
    Booster,
    TotalBomb,
}
