/*
 * Shows an item's icon on a node effect, rescaling the renderer so a swapped sprite keeps the
 * footprint of the previous one.
 */
using UnityEngine;

public class CollectionEffect : NodeEffect {
    public SpriteRenderer icon;

    public void SetItem(ISlotContent item, ItemColor color = ItemColor.Unknown) {
        Sprite sprite = item.GetContentIcon(color);
        if (!sprite)
            return;
        SetIcon(sprite);
    }

    public void SetIcon(Sprite sprite) {
        Vector2? oldSize = GetSpriteSize(icon.sprite);
        Vector2? newSize = GetSpriteSize(sprite);
        icon.sprite = sprite;
        if (oldSize != null && newSize != null) {
            // The smaller ratio keeps the new sprite inside the old box: old 1×1 and new 2×1 give
            // min(0.5, 1) = 0.5.
            float scale = Mathf.Min(oldSize.Value.x / newSize.Value.x,
                oldSize.Value.y / newSize.Value.y);
            icon.transform.localScale *= scale;
        }
    }

    private Vector2? GetSpriteSize(Sprite s) {
        if (s == null)
            return null;
        Vector2 result = s.bounds.size;
        // Scales bounds by the sprite's share of its texture.
        result.x *= s.rect.width / s.texture.width;
        result.y *= s.rect.height / s.texture.height;
        return result;
    }

    public void SetOrder(int v) {
        // Adds to the current order rather than setting it.
        icon.sortingOrder += v;
    }
}
