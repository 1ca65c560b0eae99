/*
 * Lists five top panel events, from Awake through MoveCountChange.
 */
using UnityEngine;
using SharedScriptsUI.Components;
using DG.Tweening;
using ValvaTo.Core.EventManagement;

public enum TopPanelEvent
{
	/// <summary>
	/// Values count up from zero, so Awake is 0.
	/// </summary>
	Awake,
	Score,
	Complete,
	Failed,
	MoveCountChange
}
