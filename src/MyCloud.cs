using System.Collections;
using System.Collections.Generic;
using Yurowm.GameCore;

/// <summary>
/// A cloud over a slot: the chip under it does not match until a hit clears the cloud. Clouds
/// spread (MyCloudReaction) unless one was cleared in the move.
/// </summary>
public class MyCloud : ISlotContent, IDestroyable, INeedToBeSetup {
    public static List<MyCloud> all = new List<MyCloud>();
    public static bool crushed;

    public int reward = 20;
    public int destroyReward { get { return reward; } }

    public override void Initialize() {
        base.Initialize();
        if (!all.Contains(this)) all.Add(this);
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info) { OnSetup(slot, ItemColor.Unknown); }

    public void OnSetup(Slot slot, ItemColor c) {
        slot._IsMatchable = false;
    }

    public IEnumerator Destroying() {
        crushed = true;
        all.Remove(this);
        if (slot) slot._IsMatchable = true;
        yield break;
    }

    public override void OnKill() {
        all.Remove(this);
        base.OnKill();
    }
}
