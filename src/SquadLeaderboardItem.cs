/*
 * One team's leaderboard row. Set shows rank and score and sizes the slider to the top score. A
 * coroutine then resets the bar to zero, waits until no UI animation is playing, and tweens the
 * bar up to the score over one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SquadLeaderboardItem : MonoBehaviour
{
	public ItemColor teamColor;


	[SerializeField]  Slider scoreSlider;
	[SerializeField]  Text rankLbl;
	[SerializeField]  Text scoreLbl;
	int score;

	public void Set(int rank, int maxBar, int score )
	{
		rankLbl.text = rank.ToString();
		scoreSlider.maxValue = maxBar; 
		scoreSlider.minValue = 0;
		this.score = score;
		scoreLbl.text = score.ToString();
		StartCoroutine( ICheckTween() );
	}

	IEnumerator ICheckTween()
	{
		scoreSlider.value = 0;

		while (CPanel.uiAnimation>0)
		yield return null;

		// e.g. with maxBar 500 and score 250 the bar ends half full.
		DOVirtual.Float(0f , score, 1f, x=>{

			scoreSlider.value = x;
		});

	}
}
