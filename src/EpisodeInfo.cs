/*
 * Serializable per-episode data: lock state, level number range and count, display order and icon
 * prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class EpisodeInfo {
    public Mode mode;
    public int startLevelNumber;
    public int endLevelNumber;
    public int levelCount;
    /// <summary>
    /// Marked NonSerialized, so this count is skipped when the episode is saved.
    /// </summary>
    [NonSerialized] public int collectStars;
    public int order;
    public GameObject iconPrefab;

    public enum Mode {
        Locked,
        Current,
        Cleared
    }
}
