/*
 * Shows one inbox message: its item icon and amount, the sender's name and avatar, and its text.
 * The Get button hands the item to MyNotificationManager.ConsumeItem. The avatar shows a default
 * sprite until a download is ready, and Callback swaps in the real one when it arrives.
 */
using UnityEngine;
using UnityEngine.UI;
public class MyMessageItem : MonoBehaviour
{
    public MessageItemData mdata;
    public Image itemIcon;
    public Image fromFriendAvata;
    public Text messageLbl;
    public Text nameLbl;
    public Text itemCountLbl;
    public Button getBtn;
    public GameObject mGo;

    private void Awake()
    {
        getBtn.onClick.AddListener(GetBtnClicekd);
    }

    public  void SetData(MessageItemData data)
    {
        mdata = data;
        itemIcon.sprite = MyGameAssistant.main.GetSprite(mdata.item.ToString());
        // Callback is passed for the case where the avatar is not ready yet; the default sprite
        // fills the gap until then.
        fromFriendAvata.sprite = Online.main.GetOrOrderAvatar(mdata.fromFriendID, Callback) ?? MyGameAssistant.main.defaultAvata;

        var friend   =   Online.main.FriendList.Find((x)=>x.facebookID== mdata.fromFriendID);
        // A sender who is not in the friend list is shown as friend.
        nameLbl.text = friend != null ? friend.name : "friend";
        if (mdata.item == ItemID.ulifeminute)
        {
            // Unlimited-life gifts are counted in minutes, so 30 shows as 30 minute.
            itemCountLbl.text = string.Format("{0} minute", data.itemCount);
        }
        else
        {
            itemCountLbl.text = data.itemCount.ToString();        
        }
        messageLbl.text = mdata.message;
    }

    private void Callback(string id, Sprite avatar)
    {
        // Once the item's object is gone there is nothing to update, so the handler only
        // unsubscribes.
        if (mGo == null)
        {
            Online.main.onAvatarDownloaded -= Callback;
            return;
        }
        // Downloads for other senders are ignored, and the handler stays subscribed.
        if (id==mdata.fromFriendID)
        {
            Online.main.onAvatarDownloaded -= Callback;
            if (fromFriendAvata)
            {
                fromFriendAvata.sprite = avatar;
            }
        }
        
    }

    private void OnDestroy()
    {
        Online.main.onAvatarDownloaded -= Callback;
    }


    void GetBtnClicekd()
    {
        MyNotificationManager.main.ConsumeItem(this);
    }
  }
