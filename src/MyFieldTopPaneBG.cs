/*
 * Plays the top panel background's ContentAnimator clip named after a TopPanelEvent and reports
 * whether it is still playing. It also lists the five event names it can play, so the clip names
 * match the TopPanelEvent value names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(ContentAnimator))]
public class MyFieldTopPaneBG : MonoBehaviour,IAnimated
{
    [SerializeField] ContentAnimator ani;
    public RectTransform myRT;
    public int order = 0;
    public void PlayAni(TopPanelEvent panelEvent)
    {
        ani.Play(panelEvent.ToString());
    }

    public bool IsPlaying()
    {
        return ani.IsPlaying();
    }
    public IEnumerator GetAnimationNames()
    {
        yield return TopPanelEvent.Awake.ToString();
        yield return TopPanelEvent.Score.ToString();
        yield return TopPanelEvent.Complete.ToString();
        yield return TopPanelEvent.Failed.ToString();
        yield return TopPanelEvent.MoveCountChange.ToString();
    }
   
}
