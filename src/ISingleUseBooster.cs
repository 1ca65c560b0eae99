/// <summary>
/// Abstract booster type that adds no members of its own to IBooster.
/// </summary>
public abstract class ISingleUseBooster : IBooster {

}
