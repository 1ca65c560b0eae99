/*
 * Starts every particle system on this object and its children with one shared seed and plays a
 * destroy sound. The effect is complete once the longest system's duration plus its lifetime has
 * elapsed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Solsalor.GameCore;

public class ParticleEffect : IEffect, ISounded {
    private ParticleSystem ps;
    private float deathTime;

    public override bool IsComplete() {
        return Time.time >= deathTime;
    }

    public override void Launch() {
        if (sound)
            sound.Play("Destroying");
        // Ensure that all particles systems has the same random seed
        uint seed = (uint)UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue);
        float duration = 0;
        foreach (Transform child in transform.AndAllChild(true)) {
            ps = child.GetComponent<ParticleSystem>();
            if (ps) {
                // Systems already playing keep their seed and run on, but still count toward the
                // duration.
                if (!ps.isPlaying) {
                    ps.randomSeed = seed;
                    ps.Play();
                }
                duration = Mathf.Max(duration, GetDuration(ps));
            }
        }
        deathTime = Time.time + duration;
    }

    public float GetDuration(ParticleSystem particleSystem) {
        // A 1 s system with lifetime multiplier 0.5 gives 1.5 s.
        return particleSystem.main.duration + particleSystem.main.startLifetimeMultiplier;
    }

    public IEnumerator GetSoundNames() {
        yield return "Destroying";
    }
}
