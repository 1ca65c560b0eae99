/*
 * Strike effect that carries an icon from its start position to a target along a bent, pulsing
 * path. Initialize picks a random sideways offset, and PreLaunch sets the spin and a
 * distance-scaled speed. GetNewPosition runs a countdown from 1 to 0 each frame, using it to
 * place, scale and rotate the icon. Death waits out the trail's lifetime.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using Yurowm.GameCore;

public class MyGeneratorExtendedEffect : StrikeEffect
{
    TrailRenderer trail;
    float time = 1f;
    public Vector3 endScale = Vector3.one;
    public FloatRange offsetDistace;
    public FloatRange offsetAngle;

    Vector3 offset;
    float rotationSpeed;
    float distance;
    float _speed;

    [SerializeField] SpriteRenderer iconRender;
    public override void Initialize()
    {
        trail = GetComponent<TrailRenderer>();
        // The offset has a random angle and length from the serialized ranges and shrinks to
        // nothing as time nears zero.
        offset = Quaternion.Euler(0, 0, Random.Range(offsetAngle.min, offsetAngle.max)) * Vector3.right * Random.Range(offsetDistace.min, offsetDistace.max);
        base.Initialize();
    }

    public override void PreLaunch()
    {
        startPosition = transform.position;
        rotationSpeed = Random.Range(-270f, 270f);
        distance = (startPosition - target.transform.position).magnitude;
        // Longer flights advance time more slowly: 6 over distance 4 gives 1.5, while distance 20
        // gives 0.3, clamped to 0.5.
        _speed = Random.Range(5f, 8f) / distance;
        _speed = Mathf.Clamp(_speed, 0.5f, 2f);
    }

    public override Vector3 GetNewPosition(Vector3 targetPosition)
    {
        // Scale peaks near three times endScale at time 0.5 and is about endScale at both ends.
        transform.localScale = endScale * (1f + 2f * Mathf.Sin(3.14f * time));
        transform.Rotate(0, 0, Time.deltaTime * rotationSpeed);

        time -= Time.deltaTime * _speed;

        time = Mathf.Max(0f, time);

        // At time 1 this gives startPosition, and at time 0 the target position itself.
        return Vector3.Lerp(targetPosition + offset * time, startPosition, time); 
    }

    public override IEnumerator Death()
    {
        // Death finishes only after trail.time seconds, giving the trail time to fade.
        if (trail)
            yield return new WaitForSeconds(trail.time);
    }

    public void SetSprite(Sprite iconSprite)
    {
        iconRender.sprite = iconSprite;
    }
}
