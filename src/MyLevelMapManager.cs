using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The floors of the saga map, bottom first; floor f holds levels startlevelNumber onwards, one
/// per active gate.
/// </summary>
public class MyLevelMapManager : MonoBehaviour {
    public static MyLevelMapManager main;

    public List<FloorInfo> lFloorInfo = new List<FloorInfo>();

    void Awake() {
        main = this;
    }

    /// <summary>
    /// The floor that holds the level, counted from the bottom; isReverse counts it from the top
    /// row of the scroller instead, where the "coming soon" row comes first.
    /// </summary>
    public int GetFloorIndex(int level, bool isReverse) {
        int floor = lFloorInfo.FindLastIndex(f => f.startlevelNumber <= level);
        floor = Mathf.Max(floor, 0);
        return isReverse ? lFloorInfo.Count - floor : floor;
    }

    /// <summary>
    /// The first level of the floor at the scroller's row index (counted from the top).
    /// </summary>
    public int GetLevelNumberAtFloor(int floor) {
        int index = Mathf.Clamp(lFloorInfo.Count - floor, 0, lFloorInfo.Count - 1);
        return lFloorInfo[index].startlevelNumber;
    }
}
