/*
 * Shows the squad team leaderboard by reordering a fixed set of per-team rows rather than spawning
 * new ones. Each time the object is enabled, a coroutine waits one frame and sorts SquadManager's
 * cached leaderboard by rank. It then fills the row whose team color matches each entry with its
 * position, its score and the top score as the bar maximum. Teams with no matching row are
 * skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Linq;
using Yurowm.GameCore;

public class SquadLeaderboard : MonoBehaviour
{
	WaitForSeconds wfs;

	[SerializeField] private List <SquadLeaderboardItem> lLBItems;

	[SerializeField] UnityEngine.UI.GridLayoutGroup glayout;

	void Awake()
	{
		wfs = new WaitForSeconds(0.1f);
	}


	void OnEnable()
	{
		StopAllCoroutines();
		StartCoroutine( Loading() );
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Loading()
	{
		yield return null;


		Debug.Log("LeagueDivisionGlobalLeaderboard   ");

		List < SquadManager.TeamLeaderboardData > lData = SquadManager.main.leaderboard ;

		if (lData == null)
			yield break;

		// The sort happens in place on SquadManager's own list, so every other reader sees the new
		// order.
		lData.Sort((x,y)=> x.rank.CompareTo(y.rank ));

		if (lData == null || lData.Count == 0)
			yield break;

		// The highest score becomes every bar's maximum, so the leading team's bar ends full.
		int maxBar = lData.Max(x=>x.score);

		for (int i=0;i<lData.Count;i++) {

			var item = lLBItems.Find(x=> x.teamColor == lData[i].teamColor);
			if ( item != null ) {
				item.Set(i+1,maxBar ,lData[i].score );
				item.transform.SetSiblingIndex(i);
				item.transform.Reset ();
			}
		}
		// Turning the layout group off and on makes it lay out the reordered rows again.
		glayout.enabled = false;
		glayout.enabled = true;
	}
}
