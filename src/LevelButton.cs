/*
 * Drives a map button for one level. It keeps itself in a static registry while alive. Initialize
 * takes a stagger delay, fills the stars, hard mark, level-type icon and number from the level's
 * design, and plays the awake animation after that delay. A click moves the episode cursor to the
 * level and makes this the single tracked clicked button. Static helpers derive locked and current
 * state from the user's scores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LFramework;
using Yurowm.GameCore;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UI;

public class LevelButton : IMapButton , IAnimated
{
	
	
	
	[HideInInspector]
	public static List<LevelButton> all = new List<LevelButton>();
	
	public int level;
	public MyScoreStarFromMemory stars;
	public TextMeshPro levelNumber;
	
	[SerializeField]
	private GameObject hardMark;
	[SerializeField]
	private SpriteRenderer btnIcon;
	
	private static readonly string AwakeAni = "AwakeAni";
	private static readonly string ClickedAni = "ClickedAni";

	private static readonly string FirstLevelButton = "FirstLevelButton";
	
	[SerializeField]
	private bool isLockedBtn;
	
	public Transform mTrans;
	
	public static LevelButton clickedBtn = null;
	
	
	[SerializeField]
	private ContentAnimator cAni;
	
	
	[SerializeField]
	private Transform helpIndicatorPreb;
	
	public string levelRulType;

	void Awake ()
	{
		// The Contains check keeps a button from being listed twice.
		if (!all.Contains(this)) 
		{
			all.Add(this);
		}
	}
	
	void OnDestroy () 
	{
		if (all.Contains(this)) 
		{
			all.Remove(this);
		}
	}
	
	public void Initialize (float delayTween)
	{
		
		if (stars)
		{
			stars.level = level;
			stars.Resresh();
		}
		
		
		if (stars) stars.gameObject.SetActive(true);
		
		LevelDesign design = MonoBehaviourAssistant<LevelAssistant>.main.GetDesign(level);
		levelRulType = design.levelRulType;
		
		if(hardMark) hardMark.SetActive(design.hard);
		
		if(btnIcon) btnIcon.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(MyLevelTypeMask.GetLevelType(design));
		
		if(levelNumber) 
			levelNumber.text = level.ToString();
			
		StartCoroutine(IDelay(delayTween));
		
		// The FirstLevelButton user key marks the help indicator as shown, so level 1's button
		// spawns it only on the first Initialize for this user.
		if (level == 1 && CurrentUser.main[FirstLevelButton] != "1")
		{
		    CurrentUser.main[FirstLevelButton] = "1";
		    
		    var help = Instantiate(helpIndicatorPreb);
		    help.SetParent(mTrans);
		    help.Reset();
		}
	}
	
	IEnumerator IDelay (float delayTween) 
	{
		yield return new WaitForSeconds(delayTween);
		if (cAni) cAni.Play("OnAwake");
	}


		
	internal static bool IsLocked(int level)
	{
		// Level 1 is never locked; level 5 stays locked while level 4 has score 0.
		return level > 1 && CurrentUser.main.GetScore(level - 1) == 0;
	}
	
	internal static bool IsItCurrentLevel(int level)
	{
		// Current means unscored but reachable: with level 3 scored and level 4 at 0, level 4 is
		// current.
		return CurrentUser.main.GetScore(level) == 0 && (level == 1 || CurrentUser.main.GetScore(level - 1) > 0);
	}
		
	public override void OnClick()
	{
		
		// Clicks are ignored while a UI animation runs or the previous page is protected.
		if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) return;
		
		if (isLockedBtn) return;
		
		if (cAni) cAni.Play("OnClicked");
		AudioAssistant.Shot("UIButton");
		
		MonoBehaviourAssistant<EpisodeCurLevelCursor>.main.MovingCursorNPopup(level, true);
		
		// The previously clicked button is reset before this one is recorded, so one clicked state
		// is tracked; the same button clicked again keeps its clicked state.
		if (clickedBtn && clickedBtn != this)
			clickedBtn.ResetAni();
		
		clickedBtn = this;
	}
	
	public void OnAwakeAnimationFinish()
	{
		if (stars) stars.AwakeTween();
	}
	
	public void ResetAni()
	{
		if (cAni) cAni.Play("Reset");
	}
	
	public IEnumerator GetAnimationNames()
	{
		yield return "OnAwake";
		yield return "OnClicked";
		yield return "Reset";
	}
}
