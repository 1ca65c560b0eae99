/*
 * Supplies a Unity Sprite icon for a given ItemColor value.
 */
using UnityEngine;
public interface IMyGetIcon
{
    Sprite GetIcon(ItemColor c);
}
