/*
 * Drives an Animator's idle blend by cycling through weighted random idle states, easing the
 * IdleState float between them with a DOTween tween. Hit, heal and destroy triggers break in on
 * top of the idle loop. One idle coroutine starts on enable and loops until curEvent becomes
 * Destroy; SetState changes curEvent and fires triggers while that loop keeps running. Disabling
 * stops the loop and rebinds the animator so the next enable starts afresh.
 */
using DG.Tweening;
using System.Collections;
using System.Linq;
using UnityEngine;
using static UnityEngine.Random;
public class MyRandomAniBase : MonoBehaviour
{
    [SerializeField] protected Animator animator;

    protected static readonly string IdleState = "IdleState";

    protected static readonly string HitTrigger = "hit";
    protected static readonly string HealTrigger = "heal";
    protected static readonly string DestroyTrigger = "destroy";

    protected static readonly int DefaultIdleState = 0;

    /// <summary>
    /// Sum of all idle weights, computed once in Awake; it is zero when idleInfos is null.
    /// </summary>
    protected float totalIdleWeight;
    [SerializeField]
    protected float _transitionTime = 1;

    [SerializeField] 
    protected IdleStateInfo[] idleInfos;
    protected WaitForEndOfFrame wfef = new WaitForEndOfFrame();
    /// <summary>
    /// Built once in Awake from _transitionTime, so later changes to that field alter the tween
    /// length but not this wait.
    /// </summary>
    protected WaitForSeconds wfs;
     private void Awake()
    {
        wfs = new WaitForSeconds(_transitionTime);

        if (idleInfos != null)
        {
            totalIdleWeight = idleInfos.Sum(x => x.weight);
        }
    }
    
    private void OnEnable()
    {
        PlayRandomIdle();
    }
    /// <summary>
    /// Full path hash of the destroy state on the base layer, matched in ICheckDestroyAniFinish.
    /// </summary>
    private static int DestroyStateHash = Animator.StringToHash("Base Layer.destroy");
    protected StateType curEvent;

    public enum StateType
    {
        Idle,
        Hit,
        Destroy,
        Heal,
        None,
    }
    private void OnDisable()
    {
        StopAllCoroutines();
        // Ends with the animator enabled, even if the idle loop had switched it off.
        if (animator.isInitialized) animator.Rebind();
        // Also resets curEvent after Destroy, so SetState is accepted again after re-enabling.
        curEvent = StateType.Idle;
        animator.enabled = false;
        animator.enabled = true;
    }
    protected virtual IEnumerator IRandomIdle()
    {
        curEvent = StateType.Idle;
        yield return null;
        IdleStateInfo idle = idleInfos[0];
        float roll = 0;
        int stateValue = 0;
        int beforeState = 0;

        if (animator)
        {
            animator.SetFloat(IdleState, stateValue);
        }

        do
        {
            int maxTryCount = 0;
            while (true)
            {

                // Weighted pick: with weights 1 and 3 (total 4), a roll of 2.5 leaves 1.5 after
                // the first entry and -1.5 after the second, so the second is chosen.
                roll = Random.Range(0f, totalIdleWeight);
                for (int i = 0; i < idleInfos.Length; i++)
                {
                    roll -= idleInfos[i].weight;

                    if (roll <= 0)
                    {
                        idle = idleInfos[i];
                        break;
                    }
                }

                stateValue = idle.stateValue;
                // The same non-default state twice in a row is rerolled up to 20 times, after
                // which the entry at index 0 is used. The default state may repeat freely.
                if (stateValue != DefaultIdleState && beforeState == stateValue)
                {
                    if (maxTryCount < 20)
                    {
                        maxTryCount++;
                        continue;
                    }
                    else
                    {
                        idle = idleInfos[DefaultIdleState];
                        stateValue = idle.stateValue;
                    }
                }
                break;
            }

            bool isWait = true;

            // Tweens the float from the old state value to the new one over _transitionTime, then
            // waits for the tween to complete before setting the exact value.
            if (beforeState != stateValue)
            {
                blendTween = DOVirtual.Float(beforeState, stateValue, _transitionTime, (float value) =>
                {
                    if (animator && animator.isActiveAndEnabled)
                        animator.SetFloat(IdleState, value);
                })
            .OnComplete(() => { isWait = false; });

                yield return wfs;
            }
            else
            {
                isWait = false;
            }

            while (isWait) yield return null;

            if (animator)
            {
                animator.SetFloat(IdleState, stateValue);

                // With this option the animator is switched off at the end of the frame once the
                // default state is reached, and switched back on for any other state.
                if (isDisableAnimatorOnDefaultState)
                {
                    if (DefaultIdleState == stateValue)
                    {
                        yield return wfef;
                        animator.enabled = false;
                    }
                    else
                    {
                        if (!animator.enabled) animator.enabled = true;
                    }
                }
            }

            beforeState = stateValue;
            // Holds the chosen state for its animationTime seconds before the next pick.
            yield return new WaitForSeconds(idle.animationTime);

            // Waits while the animator has no layers before the next pick.
            while (animator && animator.layerCount == 0)
            {
                yield return null;
            }

        } while (curEvent != StateType.Destroy);
    }
    public bool isDisableAnimatorOnDefaultState = false;

    Coroutine idleRoutine;
    Tweener blendTween;

    void PlayRandomIdle()
    {
        // Without idle entries no loop starts, since IRandomIdle reads idleInfos[0].
        if (idleInfos == null || idleInfos.Length == 0) return;

        // One idle loop at a time: a new one stops the loop before it and the blend that it ran.
        if (idleRoutine != null) StopCoroutine(idleRoutine);
        blendTween.Kill();
        idleRoutine = StartCoroutine(IRandomIdle());
    }

    public void SetState(StateType state)
    {
        // After Destroy, every state change is ignored until OnDisable resets curEvent.
        if (curEvent == StateType.Destroy) return;

        if (state == StateType.Idle)
        {
            // Idle only restarts the loop when it is not already in idle; the restart replaces the
            // loop that a hit or heal left running, so no second coroutine runs.
            if (curEvent == StateType.Idle) return;
            PlayRandomIdle();
            return;
        }

        curEvent = state;

        // The idle loop may have turned the animator off on the default state; a trigger needs it on.
        if (!animator.enabled) animator.enabled = true;

        switch (state)
        {
            case StateType.Hit: animator.SetTrigger(HitTrigger); break;
            case StateType.Destroy: animator.SetTrigger(DestroyTrigger); break;
            case StateType.Heal: animator.SetTrigger(HealTrigger); break;

        }
    }
  
    /// <summary>
    /// Finishes once layer 0 is in the destroy state and its normalized time reaches 1. Until then
    /// it yields each frame, indefinitely if that state is never entered.
    /// </summary>
    public IEnumerator ICheckDestroyAniFinish()
    {
        while (true)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash == DestroyStateHash)
            {
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    yield break;
                }
            }
            yield return null;
        }
    }

    public void SetHit()
    {
        SetState(StateType.Hit);
    }
    public void SetHeal()
    {
        SetState(StateType.Heal);
    }

}

/// <summary>
/// Serialized idle entry: stateValue is the value the IdleState float is set to, weight its
/// relative chance, and animationTime how many seconds it is held.
/// </summary>
[System.Serializable]
public class IdleStateInfo
{
    public int stateValue;
    public float weight = 1;
    public float animationTime = 1;
}
