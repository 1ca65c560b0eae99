/// <summary>
/// Content that rockets do not choose as a target.
/// </summary>
public interface IMyRocketExclusive
{
}
