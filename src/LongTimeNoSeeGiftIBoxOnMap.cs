/*
 * A map gift box that, on click, reports itself used to its map displayer, plays its opening clip,
 * then flies a random coin reward from its own spot to a tagged target and destroys itself.
 * SetIndex must run before any click so the displayer is known.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;



public class LongTimeNoSeeGiftIBoxOnMap : IMapButton
{
    [SerializeField]
    int coinMin;
    [SerializeField]
    int coinMax;
    int rewardCoin;
    [SerializeField]
    Animation ani;
    [SerializeField]
    string openAniClip;
    [SerializeField]
    string targetPosTag;
    public int order;
    MyLevelMapDisplayer displayer;

    private void Awake()
    {
        // The int overload of Random.Range excludes its maximum, so coinMin 10 and coinMax 20
        // yield 10 to 19.
        rewardCoin = Random.Range(coinMin, coinMax);
    }
    IEnumerator IAnimation()
    {
        ani.Play(openAniClip);
        while (ani.isPlaying)
        {
            yield return null;
        }

        var targetTransform = ObjectTag.GetFirst(targetPosTag).transform;
        // The box is seen by the map camera and the coins by the game camera, so its position goes
        // to screen space through one and back to world space through the other.
        var startPos = GameCamera.camera.ScreenToWorldPoint(MyLevelMapDisplayer.mapCamera.WorldToScreenPoint(transform.position));
        MyGameAssistant.main.GetCoinRewardMaker().MakeCoin(startPos, targetTransform.position, rewardCoin);
        Destroy(gameObject);
    }
    public override void OnClick()
    {
        displayer.ConsumeGiftBox(this);
        StartCoroutine(IAnimation());
    }
    public void SetIndex(MyLevelMapDisplayer displayer, int order)
    {
        this.displayer = displayer;
        this.order = order;
    }

}
