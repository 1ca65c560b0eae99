// Game class missing from the scripts: one reward item in a window (its icon and count), a copy of
// the prefab that Content hands out. It keeps the item and count that it shows, for the window that
// pays them.
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyItemCounter : MonoBehaviour
{
    public Transform mTrans;
    [SerializeField] Image icon;
    [SerializeField] Text countLbl;

    public ItemID item;
    public int count;

    public void Set(ItemID item, int count)
    {
        this.item = item;
        this.count = count;
        icon.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(item.ToString());
        countLbl.text = count.ToString();
    }

    // The item by its name, as the server's messages give it.
    public void Set(string itemName, int count)
    {
        Set(MonoBehaviourAssistant<MyGameAssistant>.main.GetItemID(itemName), count);
    }
}
