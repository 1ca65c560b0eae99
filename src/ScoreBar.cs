/*
 * Fills an image in proportion to the score over the third-star score. It raises onStarGet
 * whenever the session's star count rises during play.
 */
using System;
using Solsalor.GameCore;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ScoreBar : MonoBehaviour {

	public static Action<StarType> onStarGet = delegate {};

	int current;

	Image image;

	float inv_thirdStarScore;

	void Awake () {
		image = GetComponent<Image>();
	}

	void OnEnable () {
		if (SessionAssistant.main == null) return;
		current = SessionInfo.current.GetStarCount();
		inv_thirdStarScore = 1f / SessionInfo.current.design.thirdStarScore;
	}

	void Update () {
		// Daily missions use DailyMissionGoal.count in place of score; for example, a score of 500
		// against a third-star score of 1000 fills half the bar.
		image.fillAmount = (LevelAssistant.curMode == LevelAssistant.MyLevelMode.DailyMission ? DailyMissionGoal.count : SessionInfo.current.GetScore()) * inv_thirdStarScore;
		if (current < SessionInfo.current.GetStarCount()) {
			current = SessionInfo.current.GetStarCount();
			onStarGet(SessionInfo.current.GetStar());
		}
	}
}
