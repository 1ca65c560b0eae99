/*
 * Contract to set an implementer's color from an ItemColor value.
 */
using UnityEngine;

public interface IMySetSpriteColor 
{
    void SetColor(ItemColor c);
}
