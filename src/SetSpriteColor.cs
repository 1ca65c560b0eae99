/*
 * Changes an item's visuals to match an ItemColor, in the way the action field selects.
 * ChangeColor tints a sprite, Image, Text, particle start color or trail. ChangeSprite swaps in
 * the sprite listed for the color, and ColoredBody spawns the color's body prefab from the pool
 * under this object. Entries in sprites map a color to a sprite and a prefab. A spawned body is
 * kept until the next ColoredBody call or Despawn returns it, and while it exists, mask
 * interaction calls go to its helper instead of this object's. NonColoredBody matters only to
 * GetSprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetSpriteColor : MonoBehaviour
{
    public Target target;
    public Action action;

    public enum Target
    {
        Sprite,
        Image,
        Text,
        ParticleSystem,
        TrailRenderer,
    }

    public enum Action
    {
        ChangeColor,
        ChangeSprite,
        ColoredBody,
        NonColoredBody,
    }

    /// <summary>
    /// Searched with List.Find, so when a color appears twice only the first entry counts.
    /// </summary>
    public List<SpriteInfo> sprites = new List<SpriteInfo>();

    Transform mTrans;
    Component _component;
    SpawnPoolItem spawnedBody;

    [System.Serializable]
    public class SpriteInfo
    {
        public ItemColor color;
        public Sprite sprite;
        public GameObject prefab;
    }

    /// <summary>
    /// Uniform local scale given to each spawned body.
    /// </summary>
    public float spawnScale = 1;

    void Awake()
    {
        // Replaces any inspector value with the helper on this object, or null if there is none.
        defaultMaskAction = GetComponent<MySpriteRendererMaskInterAction>();
        mTrans = transform;
    }

    Component component
    {
        get
        {
            if (!_component)
                _component = GetComponent();

            return _component;
        }
    }

    /// <summary>
    /// Reads and writes go through the component cached for target; the particle case sets
    /// main.startColor to a single color and reads back its color part.
    /// </summary>
    Color color
    {
        set
        {
            switch (target)
            {
                case Target.Sprite:
                    (component as SpriteRenderer).color = value;
                    break;
                case Target.Image:
                    (component as Image).color = value;
                    break;
                case Target.Text:
                    (component as Text).color = value;
                    break;
                // Both ends of the trail get the same color, so it has no gradient.
                case Target.TrailRenderer:
                    (component as TrailRenderer).startColor = value;
                    (component as TrailRenderer).endColor = value;
                    break;
                case Target.ParticleSystem:
                    var pm = (component as ParticleSystem).main;
                    pm.startColor = value;
                    break;
            }
        }
        get
        {
            switch (target)
            {
                case Target.Sprite:
                    return (component as SpriteRenderer).color;
                case Target.Image:
                    return (component as Image).color;
                case Target.Text:
                    return (component as Text).color;
                case Target.ParticleSystem:
                    var pm = (component as ParticleSystem).main;
                    return pm.startColor.color;
                case Target.TrailRenderer:
                    return (component as TrailRenderer).startColor;
                default:
                    return Color.white;
            }
        }
    }

    Sprite sprite
    {
        // Unlike color, this property tolerates a missing component: setting does nothing and
        // reading gives null, which SetColor then treats as having no sprite.
        set
        {
            switch (target)
            {
                case Target.Sprite:
                    if (component is SpriteRenderer == false) return;
                    (component as SpriteRenderer).sprite = value;
                    break;
                case Target.Image:
                    if (component is Image == false) return;
                    (component as Image).sprite = value;
                    break;
            }
        }
        get
        {
            switch (target)
            {
                case Target.Sprite:
                    if (component is SpriteRenderer)
                        return (component as SpriteRenderer).sprite;
                    else
                        return null;
                case Target.Image:
                    if (component is Image)
                        return (component as Image).sprite;
                    else
                        return null;
                default:
                    return null;
            }
        }
    }

    public SpawnPoolItem SetColor(ItemColor itemColor, bool changeAlpha = true)
    {
        switch (action)
        {
            case Action.ChangeColor:
                Color c = RealColors.Get(itemColor);
                // Example: if the current alpha is 0.4, the RGB comes from RealColors and the
                // alpha stays 0.4.
                if (!changeAlpha)
                    c.a = color.a;

                color = c;
                return null;

            case Action.ChangeSprite:
                SpriteInfo info = sprites.Find(x => x.color == itemColor);
                // The swap happens only when an entry with a sprite exists and the target already
                // shows a sprite, so an empty renderer stays empty.
                if (info != null && info.sprite != null && sprite)
                    sprite = info.sprite;

                return null;

            case Action.ColoredBody:
                // The previous body goes back to the pool before the new color is looked up; with
                // no prefab for the new color none is kept.
                if (spawnedBody)
                    spawnedBody.DespawnItem();
                spawnedBody = null;
                spawnedMask = null;

                // bodyInfo is a field that GetColorBodyPrefab also writes.
                bodyInfo = sprites.Find(x => x.color == itemColor);

                if (bodyInfo != null && bodyInfo.prefab != null)
                {
                    if (sprite)
                        sprite = bodyInfo.sprite;
                    // The pooled item is parented to this object and given spawnScale as its local
                    // scale; its mask helper, if any, is kept for SetMaskInteraction.
                    spawnedBody = MySpawnPool.main.GetSpawnPoolItem(MySpawnPool.ItemType.Other, bodyInfo.prefab);
                    spawnedBody.transform.SetParent(mTrans);
                    spawnedBody.transform.Reset();
                    spawnedBody.transform.localScale = Vector3.one * spawnScale;
                    spawnedMask = spawnedBody.GetComponent<MySpriteRendererMaskInterAction>();

                    return spawnedBody;
                }

                return null;
            default:
                return null;
        }
    }

    SpriteInfo bodyInfo;

    public GameObject nonColoredBodyPrefab;
    public Sprite nonColoredBodySprite;

    /// <summary>
    /// Returns null for a color that has no entry or no prefab; nothing is spawned.
    /// </summary>
    public GameObject GetColorBodyPrefab(ItemColor itemColor)
    {
        bodyInfo = sprites.Find(x => x.color == itemColor);

        if (bodyInfo != null && bodyInfo.prefab != null)
        {
            return bodyInfo.prefab;
        }
        else
            return null;
    }

    public SpawnPoolItem GetSpawnedBody()
    {
        return spawnedBody;
    }

    public MySpriteRendererMaskInterAction defaultMaskAction;
    MySpriteRendererMaskInterAction spawnedMask;

    /// <summary>
    /// The spawned body's helper takes priority; if neither helper is present, the call is ignored.
    /// </summary>
    public void SetMaskInteraction(bool isMovingStart)
    {
        if (spawnedMask)
        {
            spawnedMask.SetMaskInteraction(isMovingStart);
        }
        else if (defaultMaskAction)
        {
            defaultMaskAction.SetMaskInteraction(isMovingStart);
        }
    }

    public void Despawn()
    {
        if (spawnedBody)
            spawnedBody.DespawnItem();
        // Cleared so that GetSpawnedBody returns null and mask calls go to this object's own
        // helper until the next ColoredBody spawn.
        spawnedBody = null;
        spawnedMask = null;
    }

    /// <summary>
    /// Returns a sprite without changing anything; Blue applies when no color is passed.
    /// ChangeColor reports the current sprite only for Sprite and Image targets. The two list-based
    /// actions return the listed sprite for the color, or null.
    /// </summary>
    public Sprite GetSprite(ItemColor color = ItemColor.Blue)
    {
        switch (action)
        {
            case Action.ChangeColor:
                if (target == Target.Image || target == Target.Sprite)
                    return sprite;
                else
                    return null;
            case Action.NonColoredBody:
                return nonColoredBodySprite;
            case Action.ChangeSprite:
            case Action.ColoredBody:
                SpriteInfo info = sprites.Find(x => x.color == color);
                if (info != null && info.sprite != null)
                    return info.sprite;
                else
                    return null;
        }
        return null;
    }

    /// <summary>
    /// Fetches only the one component kind that target names, and returns null when it is absent.
    /// </summary>
    Component GetComponent()
    {
        switch (target)
        {
            case Target.Sprite:
                return GetComponent<SpriteRenderer>();
            case Target.Image:
                return GetComponent<Image>();
            case Target.Text:
                return GetComponent<Text>();
            case Target.ParticleSystem:
                return GetComponent<ParticleSystem>();
            case Target.TrailRenderer:
                return GetComponent<TrailRenderer>();
            default:
                return null;
        }
    }
}
