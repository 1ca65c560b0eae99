/*
 * Gives a field background its table key (order) and its deep-mode mask sprite.
 */
using UnityEngine;

public class MyFieldBGItem : MonoBehaviour
{
    public int order;

    public Sprite bgSprite;
}
