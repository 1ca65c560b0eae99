/*
 * Moves a pooled trail effect through a list of tween legs. SetInfo places the effect, clears its
 * trail and tints its sprites and particle start colors unless the color is Uncolored. It then
 * starts a coroutine that runs each leg in order, calls the overall onFinish, and waits out the
 * trail's time before despawning. OnDisable kills the tweens and coroutines and drops the
 * callback, so a disabled item never reaches that final call.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyNodeTweenEffect : SpawnPoolItem {
    [SerializeField] SetSpriteColor[] sColor;
    [SerializeField] ParticleSystem[] colorParticles;

    [SerializeField] TrailRenderer tRender;

    Action onFinish;
    [SerializeField] SetSpriteColor sSpriteColor;

    protected override void Awake() 
    {
        base.Awake();
    }

    protected override void OnDisable()
    {
        transform.DOKill();
        StopAllCoroutines();
        onFinish = null;
        base.OnDisable();

        if(sSpriteColor)
        {
            sSpriteColor.Despawn();
        }
        DespawnItem();
    }

    public class TweenInfo
    {
        public Ease ease = Ease.Linear;
        public Vector3 targetPos;
        public float startDelay;
        public float moveTime;
        /// <summary>
        /// For example, a leg with a 0.2 delay and a 0.5 move lasts 0.7 seconds.
        /// </summary>
        public float totalTweenTime() => startDelay + moveTime;
        public Action onFinish;
    }

    public void SetInfo(Vector3 startPos, List<TweenInfo> lTweenInfos, ItemColor color = ItemColor.Uncolored, Action onFinish = null)
    {
        transform.position = startPos;

        this.onFinish = onFinish;

        // Clearing after the move to startPos drops any trail points from the previous use and the
        // streak to the new position.
        tRender.Clear();

        if (color != ItemColor.Uncolored)
        {
            for (int i = 0; i < sColor.Length; i++)
            {
                sColor[i].SetColor(color);
            }

            for (int i = 0; i < colorParticles.Length; i++)
            {
                var colMain = colorParticles[i].main;
                colMain.startColor = RealColors.Get(color);
            }
        }

        if(sSpriteColor && color != ItemColor.Uncolored)
        {
            sSpriteColor.SetColor(color);
        }

        
        StartCoroutine(ITween(lTweenInfos));
    }

    private IEnumerator ITween(List<TweenInfo> tweenInfos)
    {
        bool isWait = true;
        for (int i = 0; i < tweenInfos.Count; i++)
        {
            isWait = true;
            // The lambda reads i when the tween completes. The loop advances only after isWait
            // clears, so i still indexes this leg.
            transform.DOMove(tweenInfos[i].targetPos, tweenInfos[i].moveTime).SetDelay(tweenInfos[i].startDelay).SetEase(tweenInfos[i].ease).OnComplete(() =>
            {
                isWait = false;
                tweenInfos[i].onFinish?.Invoke();
            });

            // The coroutine first sleeps for the planned leg time, then polls until the tween has
            // actually completed.
            yield return new WaitForSeconds(tweenInfos[i].totalTweenTime());
            while (isWait) yield return null;
        }

        onFinish?.Invoke();

        // Waiting the trail's lifetime lets the trail fade before the item despawns.
        yield return new WaitForSeconds(tRender.time);
        
        DespawnItem();
    }
}
