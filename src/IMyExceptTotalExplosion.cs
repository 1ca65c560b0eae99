/// <summary>
/// Content that a whole-board explosion leaves alone.
/// </summary>
public interface IMyExceptTotalExplosion
{
}
