/*
 * Plays a pooled score effect. The icon takes the sprite registered for the given color, and the
 * object squashes vertically while it jumps to the target position. It then shrinks while its
 * particle plays, runs the finish callback once the particle stops, and returns itself to the
 * pool.
 */
using System.Collections;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
public class SquadScoreEffect : SpawnPoolItem
{
    [SerializeField]
    private Image icon;
    [SerializeField]
    private ParticleSystem particle;

    private System.Action OnFinish;

    protected override void Awake()
    {
        base.Awake();
        // The particle stays hidden until an animation starts, since a pooled item may be idle.
        particle.gameObject.SetActive(false);
    }

    public void SetItem(ItemColor color, Vector3 toPos, System.Action OnFinish)
    {
        StartCoroutine(IAnimation(color, toPos, OnFinish));
        
    }

    private IEnumerator IAnimation(ItemColor color, Vector3 toPos, System.Action OnFinish)
    {
        particle.gameObject.SetActive(true);


        var isWait = true;

        this.OnFinish = OnFinish;

        // First throws if no sprite entry matches the color.
        icon.sprite = SquadManager.main.lspriteInfo.First(x => x.color == color).sprite;
        transform.localScale = Vector3.one;
        transform.DOScaleY(0.7f, 0.2f);
        transform.DOScaleY(1.0f, 0.5f).SetDelay(0.3f);


        // The jump takes 0.8 seconds, and its completion callback is the only thing that releases
        // the wait loop below.
        transform.DOJump(toPos, 1.0f, 1, 0.8f).OnComplete(() =>
        {
            isWait = false;
        });

        while (isWait)
            yield return null;

        transform.DOScale(0, 0.1f);

        particle.Play();
        while(particle.isPlaying)
            yield return null;

        if(OnFinish != null)
        {
            OnFinish();
        }

        particle.gameObject.SetActive(false);
        // Despawning comes last, after the callback, so the item is not reused mid-effect.
        DespawnItem();

    }

    
}
