/*
 * Moving-slot item hooks: before and after moving, end start and finish, and a lock query.
 */
using UnityEngine;
public interface IMyMovingSlotItem
{
    void EndSlotMovingFinish();
    Transform EndSlotMovingStart();
    void BeforeMoving();
    void AfterMoving();
    bool IsMovingSlotLockItem();
}
