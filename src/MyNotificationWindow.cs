/*
 * Fills the notification and message tabs each time the window opens and empties them when it
 * closes. Notification rows are clones of the manager's prefab entries, and message rows are built
 * from messageItemPrefab and the current lMessage, so claims made elsewhere show on the next
 * opening. Opening a tab clears its new mark. On close, the top-level mark stays lit if either
 * tab's mark is still on.
 */
using UnityEngine;

public class MyNotificationWindow : MonoBehaviour
{
    [SerializeField]
    private Transform notificationScrollRoot; 
    [SerializeField]
    private Transform messageScrollRoot;
    public GameObject newItemMark;
    public GameObject newNotificationMark;
    public GameObject newMessageMark;
    [SerializeField]
    GameObject notificationRoot;
    [SerializeField]
    GameObject messageRoot;
    private void OnEnable()
    {
        MakeNotificationItem();
        MakeMessageItem();
        // Only the tab that is visible on open counts as seen.
        if (notificationRoot.activeSelf)
        {
            newNotificationMark.SetActive(false);
        }
        if (messageRoot.activeSelf)
        {
            newMessageMark.SetActive(false);
        }
    }
    public void OpenNotification()
    {
        notificationRoot.SetActive(true);
        messageRoot.SetActive(false);
        newNotificationMark.SetActive(false);
    }
    public void OpenMessage()
    {
        notificationRoot.SetActive(false);
        messageRoot.SetActive(true);
        newMessageMark.SetActive(false);
    }


    private void OnDisable()
    {
        newItemMark.SetActive(newNotificationMark.activeSelf || newMessageMark.activeSelf);
        DestroyChild();
    }

    void DestroyChild()
    {
       
        // Destroy takes effect at the end of the frame, so the children being iterated stay in
        // place during the loop.
        foreach(Transform child in notificationScrollRoot)
        {
            Destroy(child.gameObject);
        }        
        foreach(Transform child in messageScrollRoot)
        {
            Destroy(child.gameObject);
        }
    }

    private void MakeNotificationItem()
    {
        for (int i = 0; i < MyNotificationManager.main.lNotificationList.Count; i++)
        {
            // Clones the scene entry; the manager later destroys the clone, not the original.
            var t= Instantiate(MyNotificationManager.main.lNotificationList[i].gameObject).transform;
            t.SetParent(notificationScrollRoot);
            t.Reset();
        }
    }

    private void MakeMessageItem()
    {
        for (int i = 0; i < MyNotificationManager.main.lMessage.Count; i++)
        {
            var t = Instantiate(MyNotificationManager.main.messageItemPrefab);
            // The row keeps a reference to the same MessageItemData object that is in lMessage,
            // and ConsumeItem relies on that when it matches the item.
            t.GetComponent<MyMessageItem>().SetData(  MyNotificationManager.main.lMessage[i]);
            t.SetParent(messageScrollRoot);
            t.Reset();
        }
    }

 }
