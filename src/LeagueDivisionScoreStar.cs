/*
 * Shows a level's league-division result as zero to three star images and pops the stars in with a
 * staggered scale tween. The star count comes from comparing the level's stored score against the
 * design's three score thresholds. A static helper also reports how many stars a new score would
 * add or remove. Awake hides the star transforms so AwakeTween can grow them, and OnEnable
 * repaints the sprites each time the object is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using GameSparks.Core;
using DG.Tweening;
using Yurowm.GameCore;

public class LeagueDivisionScoreStar: MonoBehaviour 
{
	public int levelNumber;

	[SerializeField] private Transform[] starTrans;

	[SerializeField] private Image star1;
	[SerializeField] private Image star2;
	[SerializeField] private Image star3;

	[SerializeField] private Sprite onStarSprite;
	[SerializeField] private Sprite offStarSprite;
	

	void Awake()
	{
		for(int i = 0;i<starTrans.Length;i++)	
			starTrans[i].localScale = Vector3.zero;
	}

	void OnEnable()
	{
		Resresh();
	}


	/// <summary>
	/// Star i starts 0.3 s after the first one, so three stars finish growing at 0.5, 0.8 and 1.1
	/// s.
	/// </summary>
	public void AwakeTween()
	{
		for(int i =0;i<starTrans.Length;i++)
			starTrans[i].DOScale(1f,0.5f).SetDelay(0.3f * i);
	}
		

	public int HowManyStars()
	{
		return HowManyStars( levelNumber );
	}
		

	/// <summary>
	/// Each threshold is checked on its own, so with thresholds 100/200/300 a score of 250 gives 2
	/// stars; a level with no design gives 0.
	/// </summary>
	public static int HowManyStars(int levelNumber)
	{
		LevelDesign info = LeagueDivisionManager.main.GetDesign(levelNumber);

		if(info == null ) 
			return 0;
		int stars = 0;

		int score = LeagueDivisionManager.main.GetScore(levelNumber);

		if(score >= info.firstStarScore)
			stars++;
		
		if(score >= info.secondStarScore)
			stars++;

		if(score >= info.thirdStarScore)
			stars++;
		
		return stars;
	}


	/// <summary>
	/// Returns the change against the stored score. With thresholds 100/200/300, a stored 150 (1
	/// star) and a new 320 (3 stars), it gives 2; a lower new score gives a negative result.
	/// </summary>
	public static int HowManyStarsChange( int level, int Score )
	{	
		LevelDesign info = LeagueDivisionManager.main.GetDesign(level);

		if(info == null ) 
			return 0;
		int stars = 0;

		if(Score >= info.firstStarScore)
			stars++;

		if(Score >= info.secondStarScore)
			stars++;

		if(Score >= info.thirdStarScore)
			stars++;

		return stars - HowManyStars(level);
	}


	/// <summary>
	/// A count outside 0–3 matches no case and leaves the sprites as they were.
	/// </summary>
	public void Resresh()
	{
		switch (HowManyStars ()) {
		case 0:
			star1.sprite =  star2.sprite = star3.sprite = offStarSprite;
			break;
		case 1:
			star1.sprite  = onStarSprite;
			star2.sprite =  star3.sprite = offStarSprite;
			break;
		case 2:
			star1.sprite = star2.sprite = onStarSprite;
			star3.sprite = offStarSprite;
			break;
		case 3:
			star1.sprite = star2.sprite = star3.sprite = onStarSprite;
			break;
		}
	}
}
