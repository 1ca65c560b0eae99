/*
 * Base for notification entries. The OK button calls OnBtnClicked, which by default asks
 * MyNotificationManager to expire the entry by its saveKey and delete it; subclasses grant their
 * rewards before calling it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyNotificationItemBase : MonoBehaviour
{
    public string saveKey;
    [SerializeField]
    public  Button OkBtn;
    void Start()
    {
        OkBtn.onClick.AddListener(OnBtnClicked);
    }
    public virtual void OnBtnClicked()
    {
        Debug.Log(gameObject.name  + "  OnBtnClicked ");
        MyNotificationManager.main.DeletNotificationItem(this);
    }
}
