/*
 * Runs a carrier effect that walks in from the screen side nearest a target, picks up a body, and
 * walks out the opposite side. SetTarget must be called before Launch. It stores the target, the
 * body transform and the callback, and it picks the start and end x from the field corners. Launch
 * starts a coroutine that holds the gravity lock for the whole trip, jumps the body onto the
 * effect, invokes the callback and leaves. IsComplete turns true only when that trip ends.
 * Initialize colors the characters and collects the mask components, whose sorting layer moves
 * from "Map" to "Chips" at the end.
 */
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using DG.Tweening;
using UnityEngine.Rendering;
using Yurowm.GameCore;
using UnityEngine;
using Facebook.MiniJSON;


//掉落物品的动画   效果 组件  动画
public class BlockCarrierEffect : IEffect, ISounded, IAnimated
{
    [SerializeField] Transform animationRoot;
    public FloatRange reachTime;
    float _reachTime;

    [SerializeField] SetSpriteColor[] characters;
    
    List<MySpriteRendererMaskInterAction> lRAction;
    bool isComplete;
    Vector3 endPostion;
    Vector3 targetPosition;
    Vector3 startPosition;
    System.Action onTargetReached;
    Transform bodyRoot;

    public override void Initialize()
    {
        // The duration is drawn once per Initialize. Both the approach and the exit use it, and
        // the exit runs at 70% of it.
        _reachTime = Random.Range(reachTime.min, reachTime.max);
        base.Initialize();

        ItemColor color = ItemColor.Red;

        lRAction = new List<MySpriteRendererMaskInterAction>();

        for (int i = 0; i < characters.Length; i++)
        {
            // Without a current session every character stays red. Otherwise each character draws
            // its own random color from colorMask, so the characters can differ.
            if (SessionInfo.current != null)
                color = SessionInfo.current.colorMask.Values.GetRandom();

            // Every character is colored, but only those with a MySpriteRendererMaskInterAction
            // are kept for the sorting-layer changes.
            var mRAction = characters[i].SetColor(color).GetComponent<MySpriteRendererMaskInterAction>();
            if (mRAction != null)
                lRAction.Add(mRAction);
        }

        SetSortinglayer("Map");

    }

    void SetSortinglayer(string name)
    {
        for (int i = 0; i < lRAction.Count; i++)
        {
            // Unity's bool conversion skips destroyed components.
            if (lRAction[i])
            {
                lRAction[i].SetSortingLayer(name);
            }
        }
    }
    

    public override bool IsComplete()
    {
        return isComplete;
    }

    public override void Launch()
    {
        StartCoroutine(Logic());
    }

    //增加出生位置，分离开来移动方法
    public void SetTarget(Vector3 targetSlot, Transform bodyRoot,System.Action onTargetReached)
    {   
        this.bodyRoot = bodyRoot;
        this.onTargetReached = onTargetReached;

        targetPosition = targetSlot;    

        // A target at exactly the camera's x counts as right, so the carrier enters from the right
        // corner and exits at the left.
        bool isFromRight = targetPosition.x >= GameCamera.mTrans.position.x;

        var leftPoint = MonoBehaviourAssistant<FieldAssistant>.main.GetCornerPosition(Side.left, 2);
        var rightPoint = MonoBehaviourAssistant<FieldAssistant>.main.GetCornerPosition(Side.right, 2);

        startPosition = new Vector3((isFromRight ? rightPoint : leftPoint).x, targetPosition.y, targetPosition.z);
        endPostion = new Vector3((isFromRight ? leftPoint : rightPoint).x, targetPosition.y, targetPosition.z);

        // When entering from the left, the animation root turns 180 degrees around y to mirror the
        // character.
        if (!isFromRight)
            animationRoot.rotation = Quaternion.Euler(0, 180, 0);

        transform.position = startPosition;
    }



    private IEnumerator Logic()
    {
        // The effect stays registered in gravityLockers from here until the exit move has
        // finished.
        ISlotContent.gravityLockers.Add(this);

        if (sound) sound.Play("Running");
        if (animator) animator.Play("Running");

        bool wait = true;
        // The wait flag is polled every frame, so the coroutine stays suspended until the tween's
        // OnComplete clears it.
        transform.DOMove(targetPosition, _reachTime).OnComplete(() => wait = false);

        while (wait) yield return null;
        if (animator) animator.Play("Idle");
        if (sound) sound.Play("Containing");

        // The body is parented first, so its local jump to zero lands on the carrier's origin. It
        // jumps 0.5 high, once, over 1 second, and then rides along on the exit move.
        bodyRoot.SetParent(transform);
        wait = true;
        bodyRoot.DOLocalJump(Vector3.zero, 0.5f, 1, 1f).OnComplete(() => wait = false);

        while (wait) yield return null;
        
        // The callback fires only after the body has landed and before the exit begins. It is
        // invoked directly, so a null callback throws here.
        onTargetReached();
        
        if (animator) animator.Play("Running");
        if (sound) sound.Play("Running");

        wait = true;
        transform.DOMove(endPostion, _reachTime * 0.7f).OnComplete(() => wait = false);

        while (wait) yield return null;
        ISlotContent.gravityLockers.Remove(this);

        // The effect reports complete before the characters are despawned.
        isComplete = true;
        SetSortinglayer("Chips");

        for (int i = 0; i < characters.Length; i++)
        {
            characters[i].Despawn();
        }
    }

    public IEnumerator GetSoundNames()
    {
        yield return "Running";
        yield return "Containing";
        yield return "Idle";
    }

    public IEnumerator GetAnimationNames()
    {
        yield return "Running";
        yield return "Idle";
    }
}
