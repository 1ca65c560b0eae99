/// <summary>
/// Destroyable modifier contract exposing an integer priority through GetPriority.
/// </summary>
public interface IMyDestroyableModifier
{
	int GetPriority();
}
