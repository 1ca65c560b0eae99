/*
 * A message window whose action button opens the league-division menu once the league has
 * initialized; it spawns no reward items. A click is ignored while an online or spark request is
 * running. Otherwise a coroutine checks every 0.1 s for about 10 s, then opens the menu and closes
 * the window. It closes without opening the menu if the league expires or the wait runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class LeagueDivisionStartMessageWindow : GameSparkMessageWindow {

	protected override void SpawnRewardItem(Transform root, MyGameSparkMessage msg, List<MyItemCounter> lSpawnedItem)
	{
		
	}
	protected override void OnActionBtnClicked( bool b )
	{	
		if (MonoBehaviourAssistant<Online>.main.mode == FacebookMode.Processing || MyGameSparkManager.IsSparkProcessing )
			return;

		StartCoroutine( OnlineProcess() );
	}

	private IEnumerator OnlineProcess()
	{
		var wfs = new WaitForSeconds(0.1f);


		Debug.Log(name+" OnlineProcess  1  ");

		yield return wfs;

		// About a hundred 0.1 s checks before giving up.
		var timeOut = 10f;

		// When offline the menu is not opened and the window simply closes.
		if (MonoBehaviourAssistant<Online>.main.IsOnline()) {
			while (!LeagueDivisionManager.main.IsInitialized || MyGameSparkManager.IsSparkProcessing) {
				yield return wfs;
				timeOut -=0.1f;

				// An expired league stops the wait, and the menu stays closed; the message closes.
				if (LeagueDivisionManager.main.isExpired || timeOut <= 0)
					SetActive(false);
				if (LeagueDivisionManager.main.isExpired)	
					yield break;
				if (timeOut <= 0 )	
					yield break;
			}
			LeagueDivisionManager.main.OpenMenu();

			Debug.Log(name+" OnlineProcess  2  LeagueDivision ");
		}

		Debug.Log(name+" OnlineProcess  3  ");
		SetActive(false);
	}
}
