using UnityEngine;

/// <summary>
/// Lays its active children out in a row, centred on itself, cellWidth apart.
/// </summary>
public class MyGrid : MonoBehaviour
{
    public float cellWidth = 0.3f;

    public void Reposition()
    {
        int count = 0;
        foreach (Transform child in transform)
            if (child.gameObject.activeSelf) count++;
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3((i - (count - 1) / 2f) * cellWidth, 0, 0);
            i++;
        }
    }
}
