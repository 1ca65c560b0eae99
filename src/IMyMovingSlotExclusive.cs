/// <summary>
/// Slot content that stays with its slot: a conveyor belt moves the rest without it.
/// </summary>
public interface IMyMovingSlotExclusive
{
}
