/*
 * Floating text effect. Emit uses the given prefab, or else the first MyUITextEffect prefab from
 * Content, which is cached in a static. It spawns the copy under the effect pool, positions,
 * scales and colours it, sets its text, and plays it. If no prefab is found, nothing is shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyUITextEffect : AnimationEffect
{
	public Text label;
	private static MyUITextEffect mainReference;

	public void SetScore(string score)
	{
		label.text = score;
	}

	public static void Emit(Vector3 position, string message, Color color, float scale = 1, MyUITextEffect reference = null)
	{
		if (reference == null)
		{
			if (mainReference == null)
				mainReference = Content.GetPrefabList<MyUITextEffect>(null).FirstOrDefault();

			reference = mainReference;
		}

		if (reference)
		{
			MyUITextEffect item = Content.Emit(reference);
			item.transform.SetParent(MonoBehaviourAssistant<MyGameAssistant>.main.effectPoolTrans);
			item.transform.Reset();
			item.transform.localScale = Vector3.one * scale;
			item.transform.position = position;
			item.label.color = color;
			item.SetScore(message);
			item.Play();
		}
	}
}
