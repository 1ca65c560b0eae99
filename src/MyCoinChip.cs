using System.Collections;
using Yurowm.GameCore;

/// <summary>
/// A coin piece that a random box or a wizard drops; it is hit as soon as it lands and goes,
/// scoring its reward.
/// </summary>
public class MyCoinChip : IChip, IDestroyable
{
    public int reward = 30;

    public int destroyReward
    {
        get { return reward; }
    }

    public IEnumerator Destroying()
    {
        SessionInfo.current.AddScorePoint(reward);
        yield return null;
    }
}
