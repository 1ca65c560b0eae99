/*
 * Randomizes the object's Z rotation and scale once on Awake, each within its own range, and skips
 * any range whose interval is zero.
 */
using System;
using Solsalor.GameCore;
using UnityEngine;

public class RandomTransform : MonoBehaviour {

	public FloatRange rotationZ;
	public FloatRange scaleX;
	public FloatRange scaleY;
	public FloatRange scale;

	void Awake () {
		Transform transform = base.transform;
		if (rotationZ.interval != 0)
			transform.Rotate(0, 0, UnityEngine.Random.Range(rotationZ.min, rotationZ.max));
		if (scaleX.interval != 0)
			transform.localScale 
				= new Vector3(UnityEngine.Random.Range(scaleX.min, scaleX.max), transform.localScale.y, transform.localScale.z);
		if (scaleY.interval != 0)
			transform.localScale 
				= new Vector3(transform.localScale.x, UnityEngine.Random.Range(scaleY.min, scaleY.max), transform.localScale.z);
		// The uniform scale multiplies after the per-axis picks, so a scaleX pick of 2 and a scale
		// pick of 0.5 leave X at 1.
		if (scale.interval != 0)
			transform.localScale *= UnityEngine.Random.Range(scale.min, scale.max);
	}
}
