// Game class missing from the scripts: one friend in the social window's send mode; a gift can be
// sent to the friend once their daily limit has passed.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class SendSlot : MonoBehaviour
{
    [SerializeField] GameObject checkbox;
    public Text avataName;
    [HideInInspector] public string targetFID;

    public bool isReady => MessageSlot.IsSendReady(targetFID);

    bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            checkbox.SetActive(_isChecked);
        }
    }

    public void CheckClick()
    {
        if (CPanel.uiAnimation > 0 || MySocialManager.IsProcessing) return;
        var manager = MySocialManager.main;
        IsChecked = !IsChecked && isReady
            && manager.lSendslot.Count(x => x.IsChecked) < MySocialManager.maxCheckCount;
        manager.UpdateSendSlotCheckCount();
    }
}
