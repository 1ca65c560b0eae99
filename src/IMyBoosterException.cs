/// <summary>
/// Content that boosters leave alone.
/// </summary>
public interface IMyBoosterException
{
}
