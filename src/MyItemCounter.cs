// Game class missing from the scripts: one reward item in a window (its icon and count), a copy of
// the prefab that Content hands out.
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyItemCounter : MonoBehaviour
{
    public Transform mTrans;
    [SerializeField] Image icon;
    [SerializeField] Text countLbl;

    public void Set(ItemID item, int count)
    {
        icon.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.GetSprite(item.ToString());
        countLbl.text = count.ToString();
    }
}
