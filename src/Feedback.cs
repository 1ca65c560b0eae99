/*
 * Shows a score-bonus popup. Play looks up a bonus by name in the current session rule, activates
 * the animated child and starts a coroutine on the shared instance. That coroutine adds the score,
 * then sets the text, plays the sound and animation. Disabling stops and hides the animation.
 */
using UnityEngine;
using System.Collections;
using Yurowm.GameCore;
using System.Linq;
using System;
using TMPro;

[Serializable]
public class ScoreBonus
{
	public string name = "";
	public int    score = 1;
	public string text = "";
	public string clip;

	[HideInInspector]
	public int    id;
}

public class Feedback : MonoBehaviourAssistant<Feedback>
{
	public Animation     ani;
	public TextMeshProUGUI   text;
	[HideInInspector]
	public GameObject    mGo;
	GameObject           aniGo;

	void Awake() 
	{
		mGo = gameObject;
		aniGo = ani.gameObject;
	}

	void OnDisable()
	{
		ResetAni();
	}

	void ResetAni() 
	{
		ani.Stop();
		aniGo.SetActive (false);
	}

	public static void Play ( string name )
	{
		ScoreBonus bonus = SessionInfo.current.rule.scoreBonus.FirstOrDefault (x => x.name == name);
		// An unknown name or an inactive popup returns early, so no score is added.
		if (bonus == null || !Feedback.main.mGo.activeInHierarchy)
			return;
		
		if (!Feedback.main.aniGo.activeInHierarchy) {
			Feedback.main.aniGo.SetActive(true);
		}
		Feedback.main.StartCoroutine ( Feedback.main.Playing (bonus));
	}

	IEnumerator Playing( ScoreBonus bonus )
	{
		yield return null;
		
		SessionInfo.current.AddScorePoint(bonus.score);

		// The score is still added while a popup is running; only the new text, sound and
		// animation are skipped.
		if (ani.isPlaying) 
		{
			Debug.Log (this.name + "  Playing  ~~~");
			yield break;
		}

		text.text = Utils.FormatText ("{0}\n<size=60%>+{1}</size>", bonus.text, bonus.score);	

		AudioAssistant.Shot(bonus.clip);
		ani.Play();

		while (ani.isPlaying)
			yield return null;
	}
}
