/*
 * Picks one sprite at random from the sprites list and puts it on this object's SpriteRenderer or
 * UI Image, whichever the target field names. Start does this once, and Set can be called again
 * later to pick a new sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

public class SetRandomSprite : MonoBehaviour
{
    public Target target;
    public List<Sprite> sprites = new List<Sprite>();

    public enum Target
    {
        Sprite,
        Image
    }

    Component _component;
    /// <summary>
    /// The component is fetched on first use and then cached; the Unity null check also fetches it
    /// again if the cached component has been destroyed.
    /// </summary>
    Component component
    {
        get
        {
            if (!_component)
                _component = GetComponent();

            return _component;
        }
    }

    Sprite sprite
    {
        set
        {
            switch (target)
            {
                case Target.Sprite:
                    (component as SpriteRenderer).sprite = value;
                    break;
                case Target.Image:
                    (component as Image).sprite = value;
                    break;
            }
        }
        get
        {
            switch (target)
            {
                case Target.Sprite:
                    return (component as SpriteRenderer).sprite;
                case Target.Image:
                    return (component as Image).sprite;
                default:
                    return null;
            }
        }
    }

    void Start()
    {
        Set();
    }

    /// <summary>
    /// With an empty list the current sprite is left as it is.
    /// </summary>
    public void Set ()
    {
        if (sprites.Count == 0) return;

        sprite = sprites.GetRandom();
    }

    /// <summary>
    /// Returns null when the object lacks the component kind that target names.
    /// </summary>
    Component GetComponent()
    {
        switch (target)
        {
            case Target.Sprite:
                return GetComponent<SpriteRenderer>();
            case Target.Image:
                return GetComponent<Image>();
            default:
                return null;
        }
    }
}
