/*
 * Serializable pair of an item type and its starting count.
 */
using UnityEngine;

[System.Serializable]
public class InitialItem
{
    public ItemID type;
    public int initialCount;
}
