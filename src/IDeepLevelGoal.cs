/// <summary>
/// Goal contract exposing a DeepLevelDirection and two int-returning deep index methods.
/// </summary>
public interface IDeepLevelGoal
{
    DeepLevelDirection GetDirection();
    int ChangeDeepIndex();
    int GetChangeDeepIndex();
}
