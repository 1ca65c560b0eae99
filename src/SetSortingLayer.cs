/*
 * Sets the sorting layer, and optionally the sorting order, of one kind of renderer, taking both
 * values from the sorting field. Refresh works on this object's own component and runs from Start
 * when isStartRefresh is on. RefreshTarget applies the same values to each object in targets and
 * runs only when called directly or from the inspector's context menu. In both methods the type
 * field decides which component is looked up.
 */
using UnityEngine;
using Solsalor.GameCore;

public class SetSortingLayer : MonoBehaviour
{
    public SortingLayerType type;
    /// <summary>
    /// When false, only the layer changes and each renderer keeps its own sorting order.
    /// </summary>
    [SerializeField] bool _isChangeOrder = true;
    [SerializeField] bool isStartRefresh = true;
    public SortingLayerAndOrder sorting;

    [SerializeField]
    GameObject[] targets;


    void Start()
    {
        if (isStartRefresh)
            Refresh();
    }

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Each case looks the component up again on every call; nothing is cached, so a component
        // added after Start is still found.
        switch (type)
        {
            case SortingLayerType.Mesh:
                Renderer r = GetComponent<Renderer>();
                r.sortingLayerID = sorting.layerID;
                if (_isChangeOrder)
                    r.sortingOrder = sorting.order;
                break;
            case SortingLayerType.Particle:
                Renderer pr = GetComponent<ParticleSystem>().GetComponent<Renderer>();
                pr.sortingLayerID = sorting.layerID;
                if (_isChangeOrder)
                    pr.sortingOrder = sorting.order;
                break;
            case SortingLayerType.Trail:
                TrailRenderer tr = GetComponent<TrailRenderer>();
                tr.sortingLayerID = sorting.layerID;
                if (_isChangeOrder)
                    tr.sortingOrder = sorting.order;
                break;
            case SortingLayerType.Sprite:
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                sr.sortingLayerID = sorting.layerID;
                if (_isChangeOrder)
                    sr.sortingOrder = sorting.order;
                break;
        }
    }

    [ContextMenu("RefreshTarget")]
    public void RefreshTarget()
    {
        // A null or empty targets array makes this a no-op. Inside the loops, null entries and
        // objects without the matching component are skipped, so a mixed list changes only the
        // objects that fit the type.
        if (targets == null || targets.Length == 0)
            return;

        switch (type)
        {
            // Example: with sorting order 5 and _isChangeOrder on, each target's Renderer gets
            // order 5 and the new layer ID; with it off, only the layer ID changes.
            case SortingLayerType.Mesh:
                for (int i = 0; i < targets.Length; i++)
                {
                    if (targets[i] == null) continue;
                    Renderer r = targets[i].GetComponent<Renderer>();
                    if (r)
                    {
                        r.sortingLayerID = sorting.layerID;
                        if (_isChangeOrder)
                            r.sortingOrder = sorting.order;
                    }
                }
                break;
            case SortingLayerType.Particle:
                for (int i = 0; i < targets.Length; i++)
                {
                    if (targets[i] == null) continue;
                    // The particle system's renderer is on its object; a target without one has none.
                    Renderer pr = targets[i].GetComponent<ParticleSystem>() ? targets[i].GetComponent<Renderer>() : null;
                    if (pr)
                    {
                        pr.sortingLayerID = sorting.layerID;
                        if (_isChangeOrder)
                            pr.sortingOrder = sorting.order;
                    }
                }
                break;
            // TrailRenderer derives from Renderer, so the Mesh case would also reach trails; this
            // case limits the change to objects that carry a trail.
            case SortingLayerType.Trail:
                for (int i = 0; i < targets.Length; i++)
                {
                    if (targets[i] == null) continue;
                    TrailRenderer tr = targets[i].GetComponent<TrailRenderer>();
                    if (tr)
                    {
                        tr.sortingLayerID = sorting.layerID;
                        if (_isChangeOrder)
                            tr.sortingOrder = sorting.order;
                    }
                }
                break;
            case SortingLayerType.Sprite:
                for (int i = 0; i < targets.Length; i++)
                {
                    if (targets[i] == null) continue;
                    SpriteRenderer sr = targets[i].GetComponent<SpriteRenderer>();
                    if (sr)
                    {
                        sr.sortingLayerID = sorting.layerID;
                        if (_isChangeOrder)
                            sr.sortingOrder = sorting.order;
                    }
                }
                break;
        }
    }


    /// <summary>
    /// Selects which component Refresh and RefreshTarget look for; Particle reaches a Renderer only
    /// on objects that also have a ParticleSystem.
    /// </summary>
    public enum SortingLayerType
    {
        Mesh,
        Particle,
        Trail,
        Sprite
    }
}
