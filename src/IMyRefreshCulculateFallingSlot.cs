/// <summary>
/// Marks content whose arrival on a slot changes the falling paths; after the conveyors move it,
/// every active slot recalculates its falling slot.
/// </summary>
public interface IMyRefreshCulculateFallingSlot
{
}
