using System;

/// <summary>
/// One floor of the saga map: which of its button slots hold levels, and the first level on it.
/// </summary>
[Serializable]
public class FloorInfo {
    public int[] activeGateIndex = new int[0];
    public int startlevelNumber;
}
