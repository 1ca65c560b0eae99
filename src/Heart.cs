/*
 * Sets one heart icon's alpha each frame from the current user's life count, so the hearts fill in
 * order.
 */
using UnityEngine;
using UnityEngine.UI;

public class Heart : MonoBehaviour {

	public int number;

	private Image image;
	private Color color;

	void Awake () {
		image = GetComponent <Image> ();
		color = image.color;
		color.a = 1f;
		image.color = color;
	}

	void Update () {
		color = image.color;
		// Full lives show every heart opaque; otherwise hearts below the count are opaque, those
		// above are hidden, and the one equal to it fades in with refill progress.
		if (CurrentUser.main.lifeSystem.IsFull())
			color.a = 1f;
		else if (number < CurrentUser.main [ItemID.life])
			color.a = 1f;
		else if (number > CurrentUser.main [ItemID.life])
			color.a = 0f;
		else 
			color.a = CurrentUser.main.lifeSystem.GetLifeProgression ();
		image.color = color;
	}
}
