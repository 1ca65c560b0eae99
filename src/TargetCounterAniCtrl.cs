/*
 * Sets an animator's IdleInt parameter in a loop, picking weighted random idle states and avoiding
 * an immediate repeat of a non-default state. It has no exit check and no wait on animator layers,
 * so it runs until the coroutine is stopped.
 */
using System.Collections;
using UnityEngine;

public class TargetCounterAniCtrl : MyRandomAniBase
{
    protected static readonly string IdleInt = "IdleInt";
    private int stateValue = 0;
    private int beforeState = 0;
    protected override IEnumerator IRandomIdle()
    {
        curEvent = StateType.Idle;
        yield return null;
        IdleStateInfo curIdle = idleInfos[0];
        float rnd = 0.0f;

        stateValue = 0;
        beforeState = 0;
        while (true)
        {
            int count = 0;
            while (true)
            {
                // Weighted pick. With weights 2 and 2 (total 4), a roll of 1.5 becomes -0.5 after
                // the first weight, so index 0 is chosen.
                rnd = Random.Range(0.0f, totalIdleWeight);
                for (int i = 0; i < idleInfos.Length; i++)
                {
                    rnd -= idleInfos[i].weight;
                    if (rnd <= 0)
                    {
                        curIdle = idleInfos[i];
                        break;
                    }
                }
                stateValue = curIdle.stateValue;
                // A repeated non-default state is re-rolled, for up to 21 draws in total.
                if (stateValue == DefaultIdleState || beforeState != stateValue)
                    break;

                if (count >= 20)
                    break;
                count++;
            }
            // After the draws run out, it falls back to the entry at index DefaultIdleState.
            if (stateValue != DefaultIdleState && beforeState == stateValue)
            {
                // 기본 대기로 변환
                curIdle = idleInfos[DefaultIdleState];
                // 대기
                stateValue = curIdle.stateValue;
            }
            if (animator)
            {
                animator.SetInteger(IdleInt, stateValue);
                if (isDisableAnimatorOnDefaultState)
                {
                    if (DefaultIdleState == stateValue)
                    {
                        // Yields wfef before turning the animator off, after setting IdleInt.
                        yield return wfef;
                        animator.enabled = false;
                    }
                    else if (!animator.enabled)
                        animator.enabled = true;
                }
            }
            beforeState = stateValue;
            // Each state is held for its animationTime plus half a second before the next pick.
            yield return new WaitForSeconds(curIdle.animationTime + 0.5f);
        }
    }
}
