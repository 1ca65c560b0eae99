/*
 * Serializable pairing of a level mode folder with a version that defaults to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelDesignInfo
{
    public LevelAssistant.MyLevelMode FolderName;
    public int Version = 1;
}
