/*
 * Setup contract for slot items, from either SlotContent info or an ItemColor.
 */
using Yurowm.GameCore;
public interface INeedToBeSetup
{
    void OnSetupByContentInfo(Slot slot, SlotContent info);
    void OnSetup(Slot slot, ItemColor c);
}
