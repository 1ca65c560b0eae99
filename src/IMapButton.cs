using UnityEngine;

/// <summary>
/// A button on the level map; the map's input calls OnClick when the player taps it.
/// </summary>
public abstract class IMapButton : MonoBehaviour {
    public abstract void OnClick();
}
