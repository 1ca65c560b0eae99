/*
 * Serializable pair of an item color and its sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteInfo
{
    public ItemColor color;
    public Sprite sprite;
}
