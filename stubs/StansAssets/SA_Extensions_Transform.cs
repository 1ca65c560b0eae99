// Stand-in for Stan's Assets' transform extensions: Reset puts a transform back at its parent's
// origin, unturned and at scale one.
using UnityEngine;

public static class SA_Extensions_Transform {
    public static void Reset(Transform transform) {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
    }
}
