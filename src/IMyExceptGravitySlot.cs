/// <summary>
/// Marks the blocks (the ice and cloud creators) that stand outside the gravity of the board.
/// </summary>
public interface IMyExceptGravitySlot
{
}
