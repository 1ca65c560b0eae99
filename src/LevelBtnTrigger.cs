/*
 * Reports the level of any LevelButton whose 2D collider enters this trigger to
 * MapBackgroundSpawner.
 */
using UnityEngine;
using LFramework;
using Yurowm.GameCore;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using UI;

public class LevelBtnTrigger : MonoBehaviour 
{
	void OnTriggerEnter2D (Collider2D col)
	{
		LevelButton btn = col.GetComponent<LevelButton>();
		if (btn) MapBackgroundSpawner.OnChangeLevel(btn.level);
	}
}
