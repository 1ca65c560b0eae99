// Game class missing from the scripts: a user's Facebook picture, shown through Online's avatar
// cache; the default avatar stands in until the picture has been downloaded.
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class UserAvatar : MonoBehaviour
{
    [SerializeField] Image image;

    string _facebookUserID;
    public string facebookUserID
    {
        get { return _facebookUserID; }
        set
        {
            _facebookUserID = value;
            if (isActiveAndEnabled)
                Refresh();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDisable()
    {
        if (Online.main)
            Online.main.onAvatarDownloaded -= OnAvatarDownloaded;
    }

    public void Refresh()
    {
        Sprite avatar = null;
        if (Online.main)
        {
            Online.main.onAvatarDownloaded -= OnAvatarDownloaded;
            if (!string.IsNullOrEmpty(_facebookUserID))
                avatar = Online.main.GetOrOrderAvatar(_facebookUserID, OnAvatarDownloaded);
        }
        image.sprite = avatar ? avatar : MyGameAssistant.main.defaultAvata;
    }

    void OnAvatarDownloaded(string id, Sprite avatar)
    {
        if (id != _facebookUserID)
            return;
        Online.main.onAvatarDownloaded -= OnAvatarDownloaded;
        if (image)
            image.sprite = avatar;
    }
}
