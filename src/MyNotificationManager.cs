/*
 * Owns the two inbox lists and their saved state. Notification entries are scene objects, filtered
 * by a saved list of expired keys. Messages are MessageItemData saved whole under one key; they
 * are seeded once with gifts from preset senders and added later from server messages. Claiming
 * either kind grants the reward, plays a collection effect toward the BottomDeep tag, saves
 * through CurrentUser and Online, and refreshes the item counters. The new-item marks on the
 * window light up when a list has grown past the count last seen.
 */
using System.Collections.Generic;
using DG.Tweening;
using UIComponent;
using UIControl.Components;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class MyNotificationManager : MonoBehaviourAssistant<MyNotificationManager>
{
    public static readonly string MessageShortCode="Mg_MessageBox"; 
    [SerializeField]
    string notificationWindowPageName = "notificationWindow";
    /// <summary>
    /// Prefab entries: the window shows clones of them, and an entry is dropped once its saveKey is
    /// expired.
    /// </summary>
    public List< MyNotificationItemBase> lNotificationList= new  List< MyNotificationItemBase>();
    /// <summary>
    /// saveKeys of notifications already claimed; they are persisted so those entries stay hidden
    /// in later sessions.
    /// </summary>
    List<string> lExpiredItemKey = new List<string>();
    readonly string NotificationExpiredItemSaveKey ="notificationExpiredItemSaveKey";
    readonly string MessageItemSaveKey = "MessageItemSaveKey";
    public List<MessageItemData> lFirstGiftFromFakeUser=new List<MessageItemData>();
    public List<MessageItemData>  lMessage= new List<MessageItemData>();
    [SerializeField]
    private Transform notificationScrollRoot;
    [SerializeField]
    private Transform messageScrollRoot;
    /// <summary>
    /// Counts from the last check; because they start at 0, any entry counts as new on the first
    /// check.
    /// </summary>
    int notificationCount;
    int messageCount;
    bool isMessageItemLoaded;

    [SerializeField]
    string[] fakeUserGiftMessage;
    public Transform messageItemPrefab;
    [SerializeField]
    MyNotificationWindow  mWindow;
    [ContentSelector]
    public CollectionEffect collectionEffect;
    void Start()
    {
        if (CurrentUser.main.TryGetValue<List<string>>(NotificationExpiredItemSaveKey, out var expiredKeys))
        {
            lExpiredItemKey = expiredKeys;
        }
        LoadMessageItem();
        // The flag is set to 1 before the gifts are added, so later starts skip the seeding.
        if (CurrentUser.main[ItemID.FirstGiftFromFakeUser]==0)
        {
            CurrentUser.main[ItemID.FirstGiftFromFakeUser] = 1;
            for (int i = 0; i < lFirstGiftFromFakeUser.Count; i++)
            {
                // Each preset gift gets a random localized greeting.
                lFirstGiftFromFakeUser[i].message = LocalizationAssistant.main[fakeUserGiftMessage.GetRandom()];
             
                lMessage.Add(lFirstGiftFromFakeUser[i]);
            }
            SaveMessageItem();
        }
        // Filtering runs before the count check so that expired entries are not reported as new.
        CheckNotificationItemValidate();
        CheckNewMessageCount();
        CheckNewNotificationCount();
    }

    // A server message can come before Start: the saved messages are loaded before it is added, so
    // it joins them instead of being saved over them.
    void LoadMessageItem()
    {
        if (isMessageItemLoaded)
        {
            return;
        }
        isMessageItemLoaded = true;
        if (CurrentUser.main.TryGetValue<List<MessageItemData>>(MessageItemSaveKey, out var savedMessages))
        {
            lMessage = savedMessages;
        }
    }

    void CheckNotificationItemValidate()
    {
        for (int i = lNotificationList.Count- 1 ; i >= 0; i--)
        {
            // Walks backward so that RemoveAt does not skip the entry after a removed one.
            if (lExpiredItemKey.Contains(lNotificationList[i].saveKey))
            {
                lNotificationList.RemoveAt(i);
            }
        }
    }

    void CheckNewNotificationCount()
    {
        if (lNotificationList.Count > notificationCount)
        {
            mWindow.newNotificationMark.SetActive(true);
            mWindow.newItemMark.SetActive(true);
        }
        notificationCount = lNotificationList.Count;
    }

    void CheckNewMessageCount()
    {
        if (lMessage.Count > messageCount)
        {
            mWindow.newMessageMark.SetActive(true);
            mWindow.newItemMark.SetActive(true);
        }
        messageCount = lMessage.Count;
    }

    public void OpenWindow()
    {
        if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage)
        {
            return;
        }
     
        UIAssistant.main.ShowPage(notificationWindowPageName);
        // Only the top-level mark is cleared here; the window clears the tab marks.
        mWindow.newItemMark.SetActive(false);
    }

    public void AddMessageItem(MessageItemData mData)
    {
        LoadMessageItem();
        lMessage.Add(mData);
        SaveMessageItem();
        CheckNewMessageCount();
        Debug.Log(" MyNotificationManager  AddMessageItem  " + mData.message + " item " + mData.item + " itemCount " + mData.itemCount +" "+mData.fromFriendID );
    }

    /// <summary>
    /// Unpacks a server message into one MessageItemData per content entry, all sharing the text
    /// and sender, and saves each one as it is added; a null message is ignored.
    /// </summary>
    public void AddMessageItem(MyGameSparkMessage ms)
    {
        if (ms == null)
        {
            return;
        }
        var contents=ms.lcontent;
        for (int i = 0; i < contents.Count; i++)
        {
            MessageItemData mData= new MessageItemData();
            mData.item = MyGameAssistant.main.GetItemID(contents[i].itemName);
            mData.itemCount= contents[i].itemCount;
            mData.message= ms.mssage;
            mData.fromFriendID = ms.identifiy;
            AddMessageItem(mData);
        }
    }

    void SaveMessageItem()
    {
        CurrentUser.main.SaveValue(true, MessageItemSaveKey,lMessage);
        Online.main.Save();
        ItemCounter.RefreshAll();
    }

    public void ConsumeItem(MyMessageItem mitem)
    {
        // List.Contains compares references here, so an entry that was already claimed and removed
        // cannot be granted again.
        if (!lMessage.Contains(mitem.mdata))
        {
            return;
        }

        if (mitem.mdata.item == ItemID.ulifeminute)
        {
            ProfileAssistant.main.SetUnlimitedLivesMinute(mitem.mdata.itemCount);
        }
        else
        {
            CurrentUser.main[mitem.mdata.item] += mitem.mdata.itemCount;
        }
        // The effect starts at the Get button and flies the item's icon to the BottomDeep target.
        var effect = Content.Emit(collectionEffect);
        effect.transform.Reset();
        effect.transform.position = mitem.getBtn.transform.position;
        effect.SetIcon(mitem.itemIcon.sprite);
        effect.SetTarget(ObjectTag.GetFirst("BottomDeep").transform);
        effect.Play();
        // The data is removed and saved before the row is destroyed, so the claim persists.
        lMessage.Remove(mitem.mdata);
        SaveMessageItem();  
        Destroy(mitem.mGo);
    }


    /// <summary>
    /// Called with the clone shown in the window; only gift items get a collection effect.
    /// </summary>
    public  void DeletNotificationItem(MyNotificationItemBase item)
    {
        if (item is MyNotificationItemGiftItem)
        {
            MyNotificationItemGiftItem mitem = (item as MyNotificationItemGiftItem);
            var effect = Content.Emit(collectionEffect);
            effect.transform.Reset();
            effect.transform.position = item.OkBtn.transform.position;
            effect.SetIcon(MyGameAssistant.main.GetSprite(mitem.giftItem.ToString()));
            effect.SetTarget(ObjectTag.GetFirst("BottomDeep").transform);
            effect.Play();
        }

        // Expiring by key also covers the prefab entry: the validity check below removes any list
        // entry that has this saveKey.
        lExpiredItemKey.Add(item.saveKey);
        CurrentUser.main.SaveValue(true, NotificationExpiredItemSaveKey,lExpiredItemKey);
        Online.main.Save();
        ItemCounter.RefreshAll();
        Destroy(item.gameObject);
        CheckNotificationItemValidate();
    }
 
}
