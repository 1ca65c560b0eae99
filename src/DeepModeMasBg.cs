/*
 * Swaps the sprite shown by a serialized background renderer on demand.
 */
using UnityEngine;
using Yurowm.GameCore;

public class DeepModeMasBg : ILiveContent
{
    [SerializeField] SpriteRenderer bgRender;

    public void SetSprite(Sprite s)
    {
        bgRender.sprite = s;
    }
}
