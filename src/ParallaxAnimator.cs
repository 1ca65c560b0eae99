/*
 * Poses an Animation clip from a pivot's vertical screen position instead of playback time. Each
 * frame, the height fraction is mapped through start–end, optionally reshaped by the curve, and
 * the clip is sampled there.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]

public class ParallaxAnimator : MonoBehaviour {
    Camera parallaxCamera;

    public Transform pivot;
    public float start;
    public float end = 1f;
    public bool linear = true;
    public AnimationCurve curve;

    Animation anim;
    string clipName = "";

    public float _time;

    float invInterval;
    float invHeight;
    Transform mTrans;

    void Awake() {
        invInterval = 1f / (end - start);
        mTrans = transform;
        invHeight = 1f / Screen.height;
    }

    void Start() {
        anim = GetComponent<Animation>();
        clipName = anim.clip.name;
        anim.Play(clipName);
        // The clip stays disabled, so it only changes pose when Update samples it.
        anim.enabled = false;
    }

    private void SetCamera(Camera camera) {
        parallaxCamera = camera;
    }

    float lastTime;

    void Update() {

        if (!parallaxCamera) {
            return;
        }

        float v = parallaxCamera.WorldToScreenPoint((pivot ? pivot : mTrans).position).y * invHeight;

        // With start 0 and end 1, a pivot at 30% of screen height gives v = 0.3, or 30% of the
        // clip.
        v = (v - start) / (end - start);
        if (!linear) {
            v = curve.Evaluate(v);
        }
        // The clip is sampled only when the fraction changes, which skips re-posing while the
        // pivot stays still.
        if (lastTime != v) {
            lastTime = v;
            anim.enabled = true;
            anim[clipName].time = v * anim[clipName].length;
            anim.Sample();
            anim.enabled = false;
        }
        _time = v;
    }

}
