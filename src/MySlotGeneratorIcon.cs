/*
 * Caches the icon's own transform and its sprite child's transform in Awake, and sets the shown
 * sprite. A null sprite hides the child, and a later non-null sprite does not show it again.
 */
using UnityEngine;

public class MySlotGeneratorIcon : MonoBehaviour
{
    [SerializeField] private SpriteRenderer sp;

    [HideInInspector]
    public Transform transform;
    public Transform spriteTrans;
      
    private void Awake()
    {
        transform = gameObject.transform;

        spriteTrans = sp.transform;

    }
    
    public void SetSprite(Sprite s)
    {
        if (s)
        {
            sp.sprite = s;
        }

        else
        {
            sp.gameObject.SetActive(false);
        }
    }
 
}
