/*
 * Drives an animator's IdleInt parameter with weighted random idle states, without choosing the
 * same non-default state twice in a row. The loop waits about one animation length between picks.
 * It exits only when curEvent becomes Destroy.
 */
using System.Collections;
using UnityEngine;
public class MyBlockRandomAni : MyRandomAniBase
{
    protected static readonly string IdleInt = "IdleInt";
    public int stateValue = 0;
    public int beforeState = 0;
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
                // Weighted pick. With weights 1 and 3 (total 4), a roll of 2.5 gives 1.5 after the
                // first weight and -1.5 after the second, so index 1 is chosen.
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
                // A non-default state is re-rolled while it repeats the previous one, for up to 21
                // draws in total.
                if (stateValue == DefaultIdleState || beforeState != stateValue)
                    break;

                if (count >= 20)
                    break;
                count++;
            }
            // If every draw still repeated the state, it falls back to the entry at index
            // DefaultIdleState.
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
            // Each state is held for its animationTime plus half a second.
            yield return new WaitForSeconds(curIdle.animationTime + 0.5f);
            // Waits while the animator has no layers before the next pick.
            while (animator && animator.layerCount == 0)
            { 
                yield return null; 
            }

            // Destroy is checked only after each wait, so one pick can finish after the event
            // changes.
            if (curEvent == StateType.Destroy)
                yield break;
        }
    }
}
