/*
 * Serializable holder of MyLayerImageInfo entries; the list starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MyDestroyableBlockType
{
    public List<MyLayerImageInfo> shapeImageInfo = new List<MyLayerImageInfo>();
}
