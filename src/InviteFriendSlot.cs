// Game class missing from the scripts: one invitable friend in the social window's invite mode.
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class InviteFriendSlot : MonoBehaviour
{
    [SerializeField] GameObject checkbox;
    [SerializeField] Animation anim;
    public Text avataName;
    [HideInInspector] public string targetFID;
    // The picture-derived id that invite rewards are counted by.
    [HideInInspector] public string identifyID;

    bool isDestroying;

    bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            checkbox.SetActive(_isChecked);
            // MyFBFuction counts the ticked friends (its count, and its limit on ticks).
            if (MyFBFuction.main)
                MyFBFuction.main.CheckInviteSlot(this);
        }
    }

    void Start()
    {
        if (MyFBFuction.main)
            MyFBFuction.main.OnChangeAllCheckBox += OnAllCheck;
    }

    void OnDestroy()
    {
        if (MyFBFuction.main)
            MyFBFuction.main.OnChangeAllCheckBox -= OnAllCheck;
    }

    // MyFBFuction's check-all toggle ticks every row.
    void OnAllCheck(bool b)
    {
        IsChecked = b;
        if (MySocialManager.main)
            MySocialManager.main.UpdateRequestInviteCount();
    }

    public void CheckClick()
    {
        if (CPanel.uiAnimation > 0 || isDestroying || MySocialManager.IsProcessing || MyFBFuction.IsProcessing) return;
        IsChecked = !IsChecked && CanCheck();
        if (MySocialManager.main)
            MySocialManager.main.UpdateRequestInviteCount();
    }

    bool CanCheck()
    {
        if (MyFBFuction.main)
            return MyFBFuction.main.CanCheckInviteRequest();
        return MySocialManager.main.lRequestInviteSlot.Count(x => x.IsChecked) < MySocialManager.maxCheckCount;
    }

    // The invite has been sent: the slot is unticked, leaves the lists at once and goes when its animation ends.
    public void Disappear()
    {
        if (isDestroying) return;
        isDestroying = true;
        IsChecked = false;
        if (MySocialManager.main)
            MySocialManager.main.lRequestInviteSlot.Remove(this);
        if (MyFBFuction.main)
            MyFBFuction.main.lRequestInviteSlot.Remove(this);
        anim.Play();
        StartCoroutine(DestroyAfterAnimation());
    }

    IEnumerator DestroyAfterAnimation()
    {
        while (anim.isPlaying)
            yield return null;
        Destroy(gameObject);
    }
}
