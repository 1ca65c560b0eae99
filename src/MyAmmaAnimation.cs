/*
 * Shows exactly one of six child GameObjects as the current pose. Enabling shows the greeting pose
 * and starts a loop that, after five seconds, keeps switching among the states in randomAni.
 * Disabling stops the loop, so each later enable starts again from the greeting. All six
 * GameObject fields must be assigned, because SetState touches every one of them on each call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class MyAmmaAnimation : MonoBehaviour
{
    [SerializeField]
    GameObject normal;
    [SerializeField]
    GameObject thinking;
    [SerializeField]
    GameObject happy;
    [SerializeField]
    GameObject crying;
    [SerializeField]
    GameObject greeting;
    [SerializeField]
    GameObject laugh;

    public enum AnimationState
    {
        Normal,
        Thinking,
        Happy,
        Crying,
        Greegin,
        Laugh
    }

    /// <summary>
    /// ILoop draws only from these two states; the other states appear only through direct SetState
    /// calls, such as Greegin on enable.
    /// </summary>
    AnimationState[] randomAni = new AnimationState[]
    {
        AnimationState.Normal,
        AnimationState.Thinking,
    };

    [SerializeField]
    float randomStateTimeMin = 3;
    [SerializeField]
    float randomStateTimeMax = 8;

    private void OnEnable()
    {
        SetState(AnimationState.Greegin);
        StartCoroutine(ILoop(5));
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// All six objects are turned off first, so the previous pose never stays visible; a value
    /// missing from the switch leaves all six hidden.
    /// </summary>
    void SetState(AnimationState state)
    {
        normal.SetActive(false);
        thinking.SetActive(false);
        happy.SetActive(false);
        crying.SetActive(false);
        greeting.SetActive(false);
        laugh.SetActive(false);

        switch (state)
        {
            case AnimationState.Normal:
                normal.SetActive(true);
                break;
            case AnimationState.Thinking:
                thinking.SetActive(true);
                break;
            case AnimationState.Happy:
                happy.SetActive(true);
                break;
            case AnimationState.Crying:
                crying.SetActive(true);
                break;
            case AnimationState.Greegin:
                greeting.SetActive(true);
                break;
            case AnimationState.Laugh:
                laugh.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// This runs until the coroutine is stopped. With the defaults 3 and 8, each drawn pose stays
    /// for a random float time from 3 to 8 seconds, for example 5.4.
    /// </summary>
    IEnumerator ILoop(float delay)
    {
        yield return new WaitForSeconds(delay);

        while (true)
        {
            SetState(Utils.GetRandom<AnimationState>(randomAni));
            yield return new WaitForSeconds(Random.Range(randomStateTimeMin, randomStateTimeMax));
        }
    }

    public void SetAnimation(float second)
    {

    }


}
