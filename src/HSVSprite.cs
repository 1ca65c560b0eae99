/*
 * Pushes hue, saturation and value into the sprite's material once on Awake, then removes this
 * component.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class HSVSprite : MonoBehaviour
{
	public float hue;
	public float saturation = 1f;
	public float value = 1f;

	void Awake()
	{
		var sr = GetComponent<SpriteRenderer>();

		sr.material.SetFloat("_Hue", hue);
		sr.material.SetFloat("_Saturation", saturation);
		sr.material.SetFloat("_Value", value);

		Destroy(this);
	}
}
