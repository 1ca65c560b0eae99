/*
 * Serializable wrapper around a list of sprites that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MyLayerImageInfo{
    public List<Sprite> layerSprite = new List<Sprite>();
}
