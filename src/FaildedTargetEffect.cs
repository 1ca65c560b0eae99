/*
 * Plays a failure animation. A copy of a slot's content jumps toward a corner point while the
 * effect moves to the same point from the left corner, and then the effect plays an eat animation.
 * SetTarget must run before Launch, because it creates the copy, places the effect and hides the
 * original. While Logic runs, the current session's rule has isFailedAnimation set. OnEatAnimation
 * destroys the copy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.MiniJSON;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;
using Yurowm.GameCore;

// 失败动画 效果 组件

public class FaildedTargetEffect : IEffect, ISounded, IAnimated
{
   
    public FloatRange reachTime;
    float _reachTime;

    bool isComplete;
    Vector3 endPostion;
    Transform copiedContent;

    public override void Initialize()
    {
        _reachTime = Random.Range(reachTime.min, reachTime.max);
        base.Initialize();
    }

    public override bool IsComplete()
    {
        return isComplete;
    }

    public override void Launch()
    {
        StartCoroutine(Logic());
    }

    public void SetTarget(ISlotContent targetContent)
    {   
        // The original is hidden and a copy is animated in its place, so the original content
        // object itself never moves.
        copiedContent = Instantiate(targetContent.gameObject).transform;   
        copiedContent.position = targetContent.transform.position;                 
        transform.position = MonoBehaviourAssistant<FieldAssistant>.main.GetCornerPosition(Side.left,2);
        
        endPostion = MonoBehaviourAssistant<FieldAssistant>.main.GetCornerPosition(Side.stem, 0);       

        targetContent.Hide();
    }

    private IEnumerator Logic()
    {   
        // SessionInfo.current must be non-null here. The flag is cleared again only at the end of
        // Logic.
        SessionInfo.current.rule.isFailedAnimation = true;

        if (sound) sound.Play("Jump");
        if (animator) animator.Play("Jump");
        // copiedContent跳跃动画
        copiedContent.DOJump(endPostion,1,1,_reachTime);

        bool wait = true;        
        transform.DOMove(endPostion, _reachTime).OnComplete(() => wait = false);

        while (wait) yield return null;

        if (sound) sound.Play("Eat");
        // With an animator the coroutine waits for Eat to finish. Without one it completes right
        // after the move.
        if (animator) yield return animator.PlayAndWait("Eat");          

        SessionInfo.current.rule.isFailedAnimation = false;
        isComplete = true; 
       
    }

    public void OnEatAnimation()
    {
        Destroy(copiedContent.gameObject);
    }

    public IEnumerator GetSoundNames()
    {
        yield return "Jump";
        yield return "Eat";
    }

    public IEnumerator GetAnimationNames()
    {
        yield return "Jump";
        yield return "Eat";
    }
}
