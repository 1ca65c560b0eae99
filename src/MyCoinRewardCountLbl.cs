/*
 * Coin label that listens to the static OnChangeValue event while enabled. Each value is written
 * to whichever of the plain or TextMeshPro labels is assigned, then the label pops from 0.8 to
 * full scale.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using MyUtils;

public class MyCoinRewardCountLbl : MonoBehaviour
{
	public static System.Action<int> OnChangeValue = (a) => { };

	[SerializeField] private Text lbl;
	[SerializeField] private TextMeshProUGUI tmProLbl;
	[SerializeField] private Transform tweenTrans;
	[SerializeField] private float lblTweenTime = 0.2f;
	private void OnEnable()
	{
		OnChangeValue += OnRefresh;
		tweenTrans.Reset();
	}
	private void OnDisable()
	{
		OnChangeValue -= OnRefresh;
	}

	private void OnRefresh(int count)
	{
		// Stops any running pop so that fast successive updates restart it from 0.8.
		tweenTrans.DOKill();

		string valueStr = count.FormattedValue();
		if (lbl)
		{
			lbl.text = valueStr;
		}
		if (tmProLbl)
		{
			tmProLbl.text = valueStr;
		}

		tweenTrans.localScale = Vector3.one * 0.8f;
		tweenTrans.DOScale(1f, lblTweenTime);
	}
}
