/*
 * Grants a coin reward and animates it. After UI animations finish, the full amount is added to
 * the saved balance at once. Then one 10-coin effect per ten and one 1-coin effect per leftover
 * coin fly from start to end, one per frame. Each arrival raises the shown count through
 * MyCoinRewardCountLbl. Once every effect has arrived, the callback runs, counters refresh and
 * this object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class MyCoinRewardMaker : MonoBehaviour
{
	private int rewardcoin;
	[SerializeField] GameObject coin_10EffectPrefab;
	[SerializeField] GameObject coin_1EffectPrefab;
	Vector3 startPos;
	Vector3 endPos;
	[ContentSelector] public MyUITextEffect tEffect;
	public void MakeCoin(Vector3 startPos, Vector3 endPos, int rewardcoin, System.Action onFinish = null)
	{
		this.startPos = startPos;
		this.endPos = endPos;
		this.rewardcoin = rewardcoin;
		StartCoroutine(IRewardCoinEmitt(onFinish));
	}
	IEnumerator IRewardCoinEmitt(System.Action onFinish = null)
	{
		while (CPanel.uiAnimation > 0)
		{
			yield return null;
		}
		// For a reward of 37, this gives 3 ten-coin and 7 one-coin effects, so waitCount is 10.
		int count10 = rewardcoin / 10;
		int count1 = rewardcoin % 10;
		// Captured before the balance is raised, so the label counts up from the old balance as
		// the coins arrive.
		int curCount = CurrentUser.main[ItemID.coin];
		CurrentUser.main[ItemID.coin] += rewardcoin;
		Online.main.Save();
		int waitCount = count10 + count1;
		MyUITextEffect.Emit(startPos, rewardcoin.ToString(), Color.white, 1, tEffect);
		while (count10 > 0)
		{
			yield return null;
			count10--;
			MyCollectionEffect rc = MySpawnPool.main.GetItem(MySpawnPool.ItemType.UI, coin_10EffectPrefab).GetComponent<MyCollectionEffect>();
			rc.transform.SetParent(MonoBehaviourAssistant<MyGameAssistant>.main.effectPoolTrans);
			rc.SetTarget(startPos, endPos, UnityEngine.Random.Range(rc.speedTime.min, rc.speedTime.max));
			rc.SetItemInfo(ItemID.coin, 10);
			rc.onReach = () =>
			{
				waitCount--;
				curCount += rc.count;
				MyCoinRewardCountLbl.OnChangeValue(curCount);
			};
			rc.Play();
		}

		while (count1 > 0)
		{
			yield return null;
			count1--;
			MyCollectionEffect rc = MySpawnPool.main.GetItem(MySpawnPool.ItemType.UI, coin_1EffectPrefab).GetComponent<MyCollectionEffect>();
			rc.transform.SetParent(MonoBehaviourAssistant<MyGameAssistant>.main.effectPoolTrans);
			rc.SetTarget(startPos, endPos, UnityEngine.Random.Range(rc.speedTime.min, rc.speedTime.max));
			rc.SetItemInfo(ItemID.coin, 1);
			rc.onReach = () =>
			{
				waitCount--;
				curCount += rc.count;
				MyCoinRewardCountLbl.OnChangeValue(curCount);
			};
			rc.Play();
		}
		// Waiting keeps this object, and the callbacks that update waitCount, alive until the last
		// effect arrives.
		while (waitCount > 0)
		{
			yield return null;
		}
		onFinish?.Invoke();
		ItemCounter.RefreshAll();
		Destroy(gameObject);
	}
}
