/// <summary>
/// Level gameplay kinds; implicit values run from 0 for MatchThreeSwap through 3.
/// </summary>
public enum MyLevelType
{
    MatchThreeSwap,
    MatchChain,
    MatchClick,
    MatchThreeSwapFire
}
