/*
 * Gravity item contract; ChangeRootChip receives the Slot to act upon.
 */
using Yurowm.GameCore;
public interface IMyGravitableItem
{
    void ChangeRootChip(Slot s);
}
