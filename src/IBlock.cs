/*
 * Base for blocks, each stating whether it can hold a chip.
 */
using UnityEngine;

public abstract class IBlock : ISlotContent {
    public static int CoolTimeMaxCount = 6;
    public abstract bool CanItContainChip();

}
