/*
 * Gravity icon that AntiGravitation places on a slot together with its grid position. Blink fades
 * the sprite to transparent white over one second, then fades it back to the start tint over
 * another second.
 */
using UnityEngine;
using DG.Tweening;
using Solsalor.GameCore;

public class MyGravityIcon : MonoBehaviour
{
    public int2 position;

    [SerializeField]
    private SpriteRenderer icon;

    private static Color startColor = new Color(0.3972171f, 0.8970588f, 0.3561851f, 0.654902f);
    private static Color endColor = new Color(1,1,1,0);

    public void Blink()
    {
        icon.DOColor(endColor, 1).OnComplete(Reverse);
        
    }

    private void Reverse()
    {
        icon.color = endColor;

        icon.DOColor(startColor, 1);       
    }

}
