/*
 * Flies a node along a curved path from startPosition to a target, with random speed and sideways
 * offset, then lingers while its trail fades. Initialize and the setters reroll the random values,
 * and GetNewPosition, called each frame, advances a progress value that runs from 1 down to 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Solsalor.GameCore;

public class NodeEffect : StrikeEffect {
    private TrailRenderer trail;
    private float time = 1;

    public FloatRange speed;
    public FloatRange offsetDistace;
    public FloatRange offsetAngle;

    private float _speed;
    private Vector3 offset;

    [SerializeField]
    private bool isBodyRotate = false;
    [SerializeField]
    private Transform bodyTrans;

    public override void Initialize() {
        trail = GetComponent<TrailRenderer>();
        // Resetting time to 1 restarts the flight when the effect is reused.
        time = 1;
        _speed = UnityEngine.Random.Range(speed.min, speed.max);
        offset = Quaternion.Euler(0, 0, UnityEngine.Random.Range(offsetAngle.min, offsetAngle.max)) * Vector3.right * UnityEngine.Random.Range(offsetDistace.min, offsetDistace.max);
        base.Initialize();
    }

    public void SetSpeed(FloatRange speed) {
        this.speed = speed;
        _speed = UnityEngine.Random.Range(speed.min, speed.max);
    }

    /// <summary>
    /// A null range keeps the current one; either way a new offset is rolled.
    /// </summary>
    public void SetOffset(FloatRange offsetDistace = null, FloatRange offsetAngle = null) {
        if (offsetDistace == null)
            offsetDistace = this.offsetDistace;
        this.offsetDistace = offsetDistace;
        if (offsetAngle == null)
            offsetAngle = this.offsetAngle;
        this.offsetAngle = offsetAngle;
        offset = Quaternion.Euler(0, 0, UnityEngine.Random.Range(offsetAngle.min, offsetAngle.max)) * Vector3.right * UnityEngine.Random.Range(offsetDistace.min, offsetDistace.max);
    }

    public override Vector3 GetNewPosition(Vector3 targetPosition) {
        // With _speed 2, time reaches 0 after 0.5 s, which is when the node arrives.
        time -= Time.deltaTime * _speed;
        time = Mathf.Max(0f, time);

        // At time 1 this is startPosition and at 0 the target itself; between them the bulge
        // offset*time shrinks, bending the path.
        var p = Vector3.Lerp(targetPosition + offset * time, startPosition, time);
        // The body faces the way it moves: its angle from the right, below it negative.
        if (isBodyRotate && bodyTrans)
        {
            Vector3 dir = p - transform.position;
            bodyTrans.rotation = Quaternion.Euler(0, 0, Vector3.Angle(Vector3.right, dir) * Mathf.Sign(dir.y));
        }

        return p;
    }

    public override IEnumerator Death() {
        // Without a trail the effect ends at once.
        if (trail)
            yield return new WaitForSeconds(trail.time);

    }
}
