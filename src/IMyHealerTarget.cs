/*
 * Healable target: callers can check CanHeal before Heal and query its Slot.
 */
using Yurowm.GameCore;
public interface IMyHealerTarget
{
    bool CanHeal();
    void Heal();
    Slot GetSlot();
}
