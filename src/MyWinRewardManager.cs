/*
 * Holds the coin reward for a won level. It also spawns an effect in which a reward icon flies
 * from a given position to the first object tagged "BottomDeep".
 */
using Yurowm.GameCore;
using Soomla.Store;
using UnityEngine;

public class MyWinRewardManager : MonoBehaviourAssistant<MyWinRewardManager>
{
    [SerializeField] int rewardPerStar = 100;
    public int rewardcoin = 0;
    [ContentSelector] public CollectionEffect collectionEffect;
    
    public void SetReward(int changeStar)
    {
        // Coins scale linearly with stars: 3 stars at the default 100 per star gives 300.
        rewardcoin = rewardPerStar * changeStar;
    }
  
    /// <summary>
    /// Looks up the icon by the ItemID's name from MyGameAssistant before delegating.
    /// </summary>
    public static void SpawnRewardItem(ItemID itemID, Vector3 startPos) { SpawnRewardItem(MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(itemID.ToString()), startPos); }
    public static void SpawnRewardItem(Sprite itemIcon, Vector3 startPos)
    {
        CollectionEffect ce = Content.Emit(MonoBehaviourAssistant<MyWinRewardManager>.main.collectionEffect);
        ce.transform.Reset();
        ce.transform.position = startPos;
        ce.SetIcon(itemIcon);
        ce.SetTarget(ObjectTag.GetFirst("BottomDeep").transform);

        ce.Play();
    }
    
}
