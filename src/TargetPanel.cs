/*
 * Rebuilds the goal counters each time the panel is enabled. Existing children are destroyed, then
 * each goal of the current session supplies its counters, which are parented here at the local
 * origin with unit scale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

public class TargetPanel : MonoBehaviour
{
    Transform mTrans;

    void Awake()
    {
        mTrans = transform;
    }

    void OnEnable()
    {
        mTrans.AllChild().ForEach(x => Destroy(x.gameObject));

        foreach (TargetCounter tc in EmitCounters())
        {
            tc.mTrans.SetParent(mTrans);
            tc.mTrans.localPosition = Vector3.zero;
            tc.mTrans.localScale = Vector3.one;
        }
    }

    public virtual List<TargetCounter>  EmitCounters()
    {
        List<TargetCounter> counters = new List<TargetCounter>();

        foreach (ILevelGoal goal in SessionInfo.current.GetGoals())
        {
            List<TargetCounter> newCounters = goal.GetCurrentCounters(SessionInfo.current);
            foreach (TargetCounter tc in newCounters)
            {
                goal.SubsribeToUpdate(tc);
            }
            counters.AddRange(newCounters);
            // Runs once per goal, only after that goal's counters are subscribed.
            goal.ForceUpdateCounters();
        }

        return counters;
    }
}
