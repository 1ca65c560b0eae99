// Game class missing from the scripts: one received message in the social window (a friend's gift
// or request, named by its item data such as "Request_Life"). A request can be answered with one
// send a day to the same friend.
using System;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MessageSlot : MonoBehaviour
{
    [SerializeField] GameObject checkbox;
    public Text avataName;
    // What the friend sent or asked for.
    public Text message;
    [HideInInspector] public string fromId;
    [HideInInspector] public string itemData;
    // The Facebook app request that brought the message.
    [HideInInspector] public string requestId;

    static readonly TimeSpan sendLimit = TimeSpan.FromDays(1);
    const string SendTimeKey = "SocialSendTime_";

    // Gifts are taken, not answered.
    public bool isGift
    {
        get
        {
            string command = (itemData ?? "").Split('~')[0];
            return command == MySocialManager.Send_Life || command == MySocialManager.Send_Key;
        }
    }

    public bool isSendReady => !isGift && IsSendReady(fromId);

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
        IsChecked = !IsChecked && isSendReady
            && manager.lMessageSlot.Count(x => x.IsChecked) < MySocialManager.maxCheckCount;
        manager.UpdateMessageSlotCheckCount();
    }

    // The message has been answered: it leaves the inbox (its request is deleted) and the send to its
    // sender is recorded.
    public void RemoveMessage()
    {
        if (MySocialManager.main)
            MySocialManager.main.ConsumeGiftItem(this);
        FB.API(requestId, HttpMethod.DELETE);
        RecordSend(fromId);
    }

    // A send to the friend: the next one waits for the limit.
    public static void RecordSend(string friendId)
    {
        PlayerPrefs.SetString(SendTimeKey + friendId, DateTime.UtcNow.Ticks.ToString());
        PlayerPrefs.Save();
    }

    // A slot whose sender can't be answered again yet is unchecked.
    public void RefreshLimit()
    {
        if (!isSendReady)
            IsChecked = false;
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }

    public static bool IsSendReady(string friendId)
    {
        long ticks;
        if (!long.TryParse(PlayerPrefs.GetString(SendTimeKey + friendId), out ticks))
            return true;
        return DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc) >= sendLimit;
    }
}
