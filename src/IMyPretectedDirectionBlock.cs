/*
 * Block contract returning its protected slots keyed by Side.
 */
using Yurowm.GameCore;
using System.Collections.Generic;

public interface IMyPretectedDirectionBlock
{
    Dictionary<Side, Slot> GetProtectedSlot();
}
