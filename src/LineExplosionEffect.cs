/*
 * A particle effect that sweeps toward an end point with a tween and counts as done when the tween
 * finishes, not when its particles expire.
 */
using UnityEngine;
using DG.Tweening;
using Solsalor.GameCore;

public class LineExplosionEffect : ParticleEffect {
    [SerializeField]
    private float speed;
    private bool isTweenFinish = false;

    public override void Initialize () {
        base.Initialize ();
    }

    public void SetSides(Side side, Vector3 endPos) {
        transform.rotation = Quaternion.Euler(0,0,Utils.ToAngle(side));
        // speed is seconds per unit: 0.1 over 5 units gives 0.5 s.
        float sweepTime = speed * Vector3.Magnitude(endPos -  transform.position);
        transform.DOMove(endPos, sweepTime).OnComplete(() => isTweenFinish = true);
    }

    public override bool IsComplete()
    {
        return isTweenFinish;
    }
}
