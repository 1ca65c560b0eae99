/*
 * Moves the displayed score toward the session score by half the third-star score per second of
 * unscaled time, so it keeps counting while time is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreCounter : MonoBehaviour {

	Text label;

	public float target;
	public float current;

	public float lastCurrent;

	private float tempTarget;
	private float maxDelta;

	void Awake () {
		label = GetComponent<Text>();
	}

	void OnEnable () {
		current = SessionInfo.current.GetScore();
		label.text = Mathf.RoundToInt(current).ToString();
		lastCurrent = current;
	}

	void Update () {
		target = SessionInfo.current.GetScore();
		current = Mathf.MoveTowards(current, target, Time.unscaledDeltaTime * SessionInfo.current.design.thirdStarScore * .5f);
		// The text is rewritten only when the shown value changes.
		if (current != lastCurrent) {
			label.text = Mathf.RoundToInt(current).ToString();
			lastCurrent = current;
		}
	}
}
