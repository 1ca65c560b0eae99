/*
 * Serializable record pairing a type value and string key with a prefab Transform.
 */
using System;
using UnityEngine;
[Serializable]
public class PrefabInfo
{
    public MyPrefabType ptype;
    public string key;
    public Transform prefab;
}
