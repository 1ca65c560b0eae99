/*
 * Shows which way a moving slot carries items, using four edge effects and four corner guides.
 * Awake gathers the four edge effects into lEffect. SetDirection destroys the pieces on the entry
 * and exit sides and drops them from that list, turns the corner guides that are left toward the
 * exit side, and then hides the effects that remain. SetEffect toggles only the effects still in
 * the list, so it should run after Awake has filled it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class MovingSlotDirectionGuide : MonoBehaviour
{
    [SerializeField] GameObject topEffect;
    [SerializeField] GameObject rightEffect;
    [SerializeField] GameObject bottomEffect;
    [SerializeField] GameObject leftEffect;

    [SerializeField] GameObject tlGuide;
    [SerializeField] GameObject trGuide;
    [SerializeField] GameObject brGuide;
    [SerializeField] GameObject blGuide;
    public Transform mTrans;
    /// <summary>
    /// Edge effects still alive; destroyed ones are removed here so SetEffect never touches them.
    /// </summary>
    List<GameObject> lEffect = new List<GameObject>();


    private void Awake()
    {
        lEffect.Add(topEffect);
        lEffect.Add(rightEffect);
        lEffect.Add(bottomEffect);
        lEffect.Add(leftEffect);
    }

    public void SetDirection(Side inSide, Side outSide)
    {
        // Entry side: only its edge effect goes and the corner guides are kept; Side.None or any
        // other value matches no case and changes nothing.
        switch (inSide)
        {
            case Side.Right:
                if (rightEffect)
                    Destroy(rightEffect);
                if (lEffect.Contains(rightEffect))
                    lEffect.Remove(rightEffect);
                break;
            case Side.Up:
                if (topEffect)
                    Destroy(topEffect);
                if (lEffect.Contains(topEffect))
                    lEffect.Remove(topEffect);
                break;
            case Side.Left:
                if (leftEffect)
                    Destroy(leftEffect);
                if (lEffect.Contains(leftEffect))
                    lEffect.Remove(leftEffect);
                break;
            case Side.Down:
                if (bottomEffect)
                    Destroy(bottomEffect);
                if (lEffect.Contains(bottomEffect))
                    lEffect.Remove(bottomEffect);
                break;
        }

        switch (outSide)
        {
            // Exit side: its edge effect goes, plus the two corner guides on that edge; for
            // example, Right removes trGuide and brGuide and leaves tlGuide and blGuide.
            case Side.Right:
                if (rightEffect)
                    Destroy(rightEffect);
                if (lEffect.Contains(rightEffect))
                    lEffect.Remove(rightEffect);

                if (trGuide)
                    Destroy(trGuide);
                if (brGuide)
                    Destroy(brGuide);
                break;
            case Side.Up:
                if (topEffect)
                    Destroy(topEffect);
                if (lEffect.Contains(topEffect))
                    lEffect.Remove(topEffect);

                if (tlGuide)
                    Destroy(tlGuide);
                if (trGuide)
                    Destroy(trGuide);
                break;
            case Side.Left:
                if (leftEffect)
                    Destroy(leftEffect);
                if (lEffect.Contains(leftEffect))
                    lEffect.Remove(leftEffect);

                if (tlGuide)
                    Destroy(tlGuide);
                if (blGuide)
                    Destroy(blGuide);

                break;
            case Side.Down:
                if (bottomEffect)
                    Destroy(bottomEffect);
                if (lEffect.Contains(bottomEffect))
                    lEffect.Remove(bottomEffect);

                if (blGuide)
                    Destroy(blGuide);
                if (brGuide)
                    Destroy(brGuide);
                break;
        }


        // With no exit side the guides keep their current rotation; otherwise every remaining
        // guide gets the same z angle from ToAngle.
        if (outSide != Side.None)
        {

            if (tlGuide)
                tlGuide.transform.localEulerAngles = Vector3.forward * outSide.ToAngle() ;
            if (trGuide)
                trGuide.transform.localEulerAngles = Vector3.forward * outSide.ToAngle() ;
            if (brGuide)
                brGuide.transform.localEulerAngles = Vector3.forward * outSide.ToAngle() ;
            if (blGuide)
                blGuide.transform.localEulerAngles = Vector3.forward * outSide.ToAngle() ;
        }

        // The remaining effects start hidden until SetEffect(true) is called.
        SetEffect(false);
    }

    public void SetEffect(bool b)
    {
        for (int i = 0; i < lEffect.Count; i++)
        {
            lEffect[i].SetActive(b);
        }
    }
}
