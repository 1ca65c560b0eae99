/*
 * Contract for items with a settable ItemColor and a helper sprite setter.
 */
using UnityEngine;

public interface IColored
{
    ItemColor color { get; set; }
    void SetHelperSprite(Sprite helperIcon, ItemColor color);
}
