using System;
using UnityEngine;

/// <summary>
/// A renderer's sorting layer and order in that layer, as set in the inspector.
/// </summary>
[Serializable]
public class SortingLayerAndOrder {
    [SerializeField] private int _layerID;
    public int order;

    public int layerID {
        get { return _layerID; }
        set { _layerID = value; }
    }
}
