/*
 * Steers a rocket toward a target at a random constant speed. It starts with a random offset from
 * the target that shrinks to nothing as it closes in, and it can turn its body to its heading.
 */
using UnityEngine;
using Solsalor.GameCore;

public class RocketEffect : StrikeEffect {

    public FloatRange speed;
    public FloatRange offsetDistace;
    public FloatRange offsetAngle;

    private float _speed;
    private Vector3 offset;
    /// <summary>
    /// Set on the first GetNewPosition call and then kept.
    /// </summary>
    private float? distance;

    [SerializeField]
    private bool isBodyRotate = false;
    [SerializeField]
    private Transform bodyTrans;
    public float angle;
    public override void Initialize() {
        _speed = UnityEngine.Random.Range(speed.min, speed.max);
        offset = Quaternion.Euler(0, 0, UnityEngine.Random.Range(offsetAngle.min, offsetAngle.max)) * Vector3.right * UnityEngine.Random.Range(offsetDistace.min, offsetDistace.max);
        base.Initialize();
    }

    public override Vector3 GetNewPosition(Vector3 targetPosition) {
        // A distance of 4 with offset length 2 gives 2; at speed 8 the offset then shrinks by 4
        // units/s and is gone in 0.5 s, about when the rocket covers the 4 units. A zero offset
        // gives 0, which skips shrinking.
        if (!distance.HasValue)
            distance = offset == Vector3.zero ? 0f : Vector3.Distance(transform.position, targetPosition) / offset.magnitude;
        else if (distance.Value != 0f)
            offset = Vector3.MoveTowards(offset, Vector3.zero, _speed * Time.deltaTime / distance.Value);

        Vector3 newPosition = Vector3.MoveTowards(transform.position, targetPosition + offset, _speed * Time.deltaTime);
        if (isBodyRotate && bodyTrans)
        {
            Vector3 dir = newPosition - bodyTrans.position;
            // Angle is unsigned, so a way down takes the sign of its y: -90 points straight down.
            angle = Vector3.Angle(Vector3.right, dir) * Mathf.Sign(dir.y);
            bodyTrans.rotation = Quaternion.Euler(0, 0, angle);
        }
        return newPosition;
    }
}
