/*
 * Drives a node effect for an axe tinted with a chip color. PreLaunch resets the axe and spins it
 * by a random angle over 2 seconds, flipping it toward the target's side. OnKill stops that spin.
 * DeathEffect places a random pooled hit particle, in the color set by SetChipColor, at the axe's
 * position.
 */
using UnityEngine;
using Yurowm.GameCore;

using DG.Tweening;
public class MyAxeEffect : NodeEffect
{
    [SerializeField] Transform axeTrans;
    [SerializeField] SetSpriteColor sColor;
    [SerializeField] float rotateAngleMin = 360;
    [SerializeField] float rotateAngleMax = 720;
    [SerializeField] GameObject[] hitEffectsPrefab;
    ItemColor col;

    public void SetChipColor(ItemColor c)
    {
        col = c;
        sColor.SetColor(c);
    }
    
    public override void PreLaunch()
    {
        base.PreLaunch();
        axeTrans.rotation = Quaternion.identity;
        // The spin direction and the horizontal flip depend on which side the target is on. A
        // target at the same x counts as left.
        bool isTargetLeft = (target != null ? target.position.x : targetPosition.x) <= transform.position.x;

        var angle = Random.Range(rotateAngleMin, rotateAngleMax);
        // With an angle of 500 and the target on the left, 500 degrees about local z are added to
        // the rotation. With the target on the right, -500 are added.
        axeTrans.DORotate(Vector3.forward * angle * (isTargetLeft ? 1 : -1), 2, RotateMode.LocalAxisAdd);
        
        // An x scale of -1 mirrors the axe for left-side targets.
        axeTrans.localScale = new Vector3(isTargetLeft ? -1 : 1, 1, 1);
    }

    public override void OnKill()
    {
        axeTrans.DOKill();
        base.OnKill();
    }

    protected override void DeathEffect()
    {
        GameObject hitPrefab = hitEffectsPrefab.GetRandom();
        // The cast throws if the pool returns an item that is not a MyParticlePoolItem.
        MyParticlePoolItem hitParticle = (MyParticlePoolItem)MySpawnPool.main.GetSpawnPoolItem(MySpawnPool.ItemType.Other, hitPrefab);
        hitParticle.SetColor(col);
        hitParticle.transform.position = transform.position;
    }
}
