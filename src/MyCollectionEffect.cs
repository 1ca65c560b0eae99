/*
 * Node effect that also shows a collected item's icon and count.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyCollectionEffect : MyNodeEffect {

    public ItemID itemID;
    public int count;

    [SerializeField]
    Image icon;
    [SerializeField]
    Text countLbl;

    public void SetItemInfo(ItemID id, int count)
    {
        // The sprite is looked up by the ItemID's ToString name.
        this.icon.sprite = MyGameAssistant.main.GetSprite(id.ToString());
        this.count = count;
        if (countLbl)
            countLbl.text = count.ToString();
    }

}
