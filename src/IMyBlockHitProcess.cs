/// <summary>
/// A block that takes its hits through its own process (the Hit override) rather than the plain layer loss.
/// </summary>
public interface IMyBlockHitProcess
{
}
