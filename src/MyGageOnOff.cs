/*
 * Controls a gauge of light items. Initalize cuts the lists down to maxCount, caches the light
 * transforms, lights the first initCount items, and lays out the grid after a short delay.
 * SetGageOn lights the first onCount items and plays a scale pop on any item that has just turned
 * on.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class MyGageOnOff : MonoBehaviour
{
    [SerializeField]
    private MyGrid mGrid;
    [SerializeField]
    private List<GameObject> gageBGItem;
    [SerializeField]
    private List<GameObject> gageOnItem;
    private List<Transform> onTrans;



    public void Initalize(int maxCount, int initCount)
    {
        onTrans = new List<Transform>();

        // Removes entries from the end of both lists at the same indices, so gageOnItem needs at
        // least as many entries as gageBGItem.
        for (int i = (gageBGItem.Count - 1); i >= maxCount; i--)
        {
            Destroy(gageBGItem[i]);
            gageBGItem.RemoveAt(i);
            gageOnItem.RemoveAt(i);
        }
        gageOnItem.TrimExcess();

        for (int i = 0; i < gageOnItem.Count; ++i)
        {
            onTrans.Add(gageOnItem[i].transform);
        }

        // onTrans is filled first, so a light that turns on now plays its scale animation.
        SetGageOn(initCount);

        // Destroy is deferred to the end of the frame, so the grid is repositioned a moment later,
        // after the removed items are gone.
        Invoke("DelayInvoke", 0.01f);
    }

    void DelayInvoke()
    {
        mGrid.Reposition();
    }

    public void SetGageOn(int onCount)
    {
        for (int i = 0; i < gageOnItem.Count; i++)
        {
            // Only lights that go from off to on animate. With two lit and onCount 3, only index 2
            // pops.
            bool aniPlay = (!gageOnItem[i].activeSelf && i < onCount);

            gageOnItem[i].SetActive((i < onCount));

            if (aniPlay)
            {
                // Starts at 2.5 times its size and settles to 1 over 0.7 seconds.
                onTrans[i].localScale = Vector3.one * 2.5f;
                onTrans[i].DOScale(1.0f, 0.7f).SetEase(Ease.InOutBack);
            }
        }
    }
}
