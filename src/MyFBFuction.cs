/*
 * Loads the player's invitable Facebook friends through the Graph API, lets the UI tick them, and
 * sends app requests for invites, lives and keys. It records which friends were invited so a
 * reward can count them. The loading coroutine fills invitableFriendList from GetFriendList,
 * starts avatar downloads, and then raises OnInvitableFriendLoaded. Checkbox changes set isChecked
 * flags, and SendInviteBtn turns those flags into one app request. The static IsProcessing flag is
 * shared by the list query and the request sender, and it blocks a new invite while one is
 * pending. Invited friends are keyed by an id cut from their picture URL and saved on CurrentUser
 * under IFLKey.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System;
using Yurowm.GameCore;
using System.Linq;

public class MyFBFuction : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static MyFBFuction main;
    /// <summary>
    /// Key under which the invited id list is saved on CurrentUser and read back from it.
    /// </summary>
    private readonly string IFLKey = "invitedFriendIDList";
    [SerializeField]
    private InviteFriendReward ifReward;
    /// <summary>
    /// Ids from GetIdentifyID of friends already invited. The list is replaced from the saved
    /// profile in OnItemChange and grown in the invite callback, capped against
    /// ifReward.MaxInviteFriend.
    /// </summary>
    public List<string> invitedFriendIdentifyIDList = new List<string>();
    public List<InviteFriendSlot> lRequestInviteSlot = new List<InviteFriendSlot>();
    [SerializeField] private UnityEngine.UI.Text requestInviteCountLbl;


    /// <summary>
    /// Command names. ISendMessage matches the text before the first '~' of its data argument
    /// against these values.
    /// </summary>
    public readonly static string Send_Life = "Send_Life";
    public readonly static string Request_Life = "Request_Life";
    public readonly static string Send_Key = "Send_Key";
    public readonly static string Request_Key = "Request_Key";
    public readonly static string Invite_Friends = "Invite_Friends";
    /// <summary>
    /// Built from the paging links in GetFriendList; each query appends to the stored text rather
    /// than replacing it.
    /// </summary>
    private string previousPage, nextPage;
    /// <summary>
    /// Picks which Graph edge GetFriendList queries when no paging path is passed.
    /// </summary>
    private enum FriendListType
    {
        Friends,
        Invitable_friends,
    }
    private void Awake()
    {
        main = this;
        // Reloads the saved invited list each time the item counter refreshes. OnDestroy removes
        // the handler so the static event does not call a destroyed component.
        ItemCounter.refresh += OnItemChange;
    }
    void OnDestroy()
    {
        ItemCounter.refresh -= OnItemChange;
    }
    public System.Action OnSendInviteBtn = () => { };
    public System.Action<bool> OnChangeAllCheckBox = (bool a) => { };
    public System.Action OnInvitableFriendLoaded = () => { };

    void Start()
    {
        // The master toggle checks or unchecks every loaded friend through CheckAllToggle.
        allCheckToggle.onValueChanged.AddListener(CheckAllToggle);
    }
    void OnItemChange()
    {
        // Both the profile assistant and the current user must exist; until then the saved list
        // cannot be read and the method does nothing.
        if (!MonoBehaviourAssistant<ProfileAssistant>.main) return;
        if (CurrentUser.main == null) return;

        List<string> savedIDs;
        // If nothing is saved, the in-memory list is kept as it is.
        if (CurrentUser.main.TryGetValue(IFLKey, out savedIDs))
        {
            invitedFriendIdentifyIDList = savedIDs;
        }
        // Flags loaded friends whose id is already on the invited list; this only ever sets flags
        // to true.
        invitableFriendList.Where(x => invitedFriendIdentifyIDList.Contains(x.Value.identifyID)).ToList().ForEach(x => x.Value.beforeInvited = true);
    }
    void SaveInvitedFriendList()
    {
        CurrentUser.main.SaveValue(true, IFLKey, invitedFriendIdentifyIDList);
    }

    public void CheckFriend(Func<bool> onFinish = null)
    {
     
        // Queries the first page; the bool that onFinish returns is ignored.
        StartCoroutine(ICheckInviatbleFriend(onFinish: onFinish));
    }

    /// <summary>
    /// True while fewer than maxCheckCount (50) friends are checked; for example, 49 checked still
    /// allows one more.
    /// </summary>
    public bool CanCheckInviteRequest() { return requestInviteFriend < maxCheckCount; } 

    public void UpdateRequestInviteCount()
    {
        // Recounts from the flags instead of tracking increments, so bulk changes from
        // CheckAllToggle and list reloads stay consistent.
        requestInviteFriend = invitableFriendList.Where(x => x.Value.isChecked).Count();

        requestInviteCountLbl.text = requestInviteFriend.ToString();
    }

    /// <summary>
    /// Replaces the whole invitable list with one page of results. When paging is given, it is the
    /// relative query path used instead of the default first page.
    /// </summary>
    public IEnumerator ICheckInviatbleFriend(string paging = null, Func<bool> onFinish = null)
    {
        Dictionary<string, string[]> flist = null;

        yield return StartCoroutine
            (
            GetFriendList(paging, MyFBFuction.FriendListType.Invitable_friends, (Dictionary<string, string[]> r) => { flist = r; })
            );

        // Cleared only after the query returns, so the old list stays while waiting. On a failed
        // query GetFriendList hands back an empty dictionary, so the list ends up empty.
        invitableFriendList.Clear();

        yield return 0;

        foreach (var friend in flist)
        {
            InvitabeFriendInfo friendInfo = new InvitabeFriendInfo();
            // Value[0] is the first name and Value[1] the picture URL, in the order GetFriendList
            // stores them; SetInfo derives the identify id from that URL.
            friendInfo.SetInfo(friend.Key, friend.Value[0], friend.Value[1]);
            invitableFriendList.Add(friend.Key, friendInfo);
        }
        // The new entries all start unchecked, so the count becomes zero here.
        UpdateRequestInviteCount();
        OnInvitableFriendLoaded();
        yield return 0;
        onFinish?.Invoke();
    }
    /// <summary>
    /// Limit that CanCheckInviteRequest compares the checked count with.
    /// </summary>
    public static readonly int maxCheckCount = 50;

    /// <summary>
    /// Shared by every instance. It is set while a friend query or app request is in flight, and
    /// SendInviteBtn reads it.
    /// </summary>
    public static bool IsProcessing = false;
    [SerializeField] UnityEngine.UI.Toggle allCheckToggle;
    bool isAllCheck = false;
    public int requestInviteFriend = 0;

    /// <summary>
    /// Starts one Graph API GET and yields each frame until its callback clears wait. It then
    /// passes the parsed id-to-[name, picture URL] map to resultFList; the map is empty when the
    /// response carries an error.
    /// </summary>
    IEnumerator GetFriendList(string paging, FriendListType ftype, System.Action<Dictionary<string, string[]>> resultFList)
    {
        IsProcessing = true;

        bool isInvitable = (ftype == FriendListType.Invitable_friends);

        string serarchArg = null;

        if (!string.IsNullOrEmpty(paging))
        {
            serarchArg = paging;
        }
        else
        {
            switch (ftype)
            {
                // Friends asks for 50 per page without pictures; invitable friends asks for 100
                // with picture data.
                case FriendListType.Friends: serarchArg = "/me/friends?fields=id,first_name&limit=" + 50; break;
                case FriendListType.Invitable_friends: serarchArg = "/me/invitable_friends?fields=id,first_name,picture&limit=" + 100; break;
            }
        }

        bool wait = true;

        Dictionary<string, string[]> dfriendlist = new Dictionary<string, string[]>();

        FB.API(serarchArg, HttpMethod.GET, r =>
        {
            // The wait flag must be cleared on error too, otherwise the polling loop below would
            // yield forever.
            if (!string.IsNullOrEmpty(r.Error))
            {
                Debug.LogError("GetFriendList  ~~~~~~~~~~~~~~  Error    " + r.Error);
                wait = false;
            }
            else
            {
                var data = SimpleJSON.JSON.Parse(r.RawResult.ToString());
                SimpleJSON.JSONArray array = data["data"].AsArray;

                string[] pagings;

                // Keeps only the last two '/'-separated segments of each paging URL; for a link
                // "a/b/c" the loop appends "b/c".
                if (data["paging"] != null)
                {
                    var pages = data["paging"];

                    if (pages["previous"] != null)
                    {
                        pagings = ((string)pages["previous"]).Split('/');

                        for (int i = pagings.Length - 1 - 1; i <= pagings.Length - 1; i++)
                        {
                            previousPage += pagings[i] + ((i != pagings.Length - 1) ? "/" : "");
                        }
                    }

                    if (pages["next"] != null)
                    {
                        pagings = ((string)pages["next"]).Split('/');

                        for (int i = pagings.Length - 1 - 1; i <= pagings.Length - 1; i++)
                        {
                            nextPage += pagings[i] + ((i != pagings.Length - 1) ? "/" : "");
                        }
                    }
                }

                for (int i = 0; i < array.Count; i++)
                {
                    SimpleJSON.JSONNode node = array[i];
                   
                    if (node != null)
                    {
                        var fid = node["id"].Value;
                        string fname = node["first_name"].Value;
                        string fPictureURL = "";

                        if (isInvitable)
                        {
                            // Invitable entries take the picture URL from picture.data.url and
                            // start its download at once. The avatar lands in invitableUserAvatars
                            // later, keyed by that URL.
                            fPictureURL = node["picture"]["data"]["url"];

                            StartCoroutine(LoadInviatableFriendAvatar(fPictureURL));
                        }
                        // Dictionary.Add throws if the same id appears twice in one page.
                        dfriendlist.Add(fid, new string[] { fname, fPictureURL });
                    }
                }
                wait = false;
            }
        });

        // Polls once per frame, because FB.API calls back asynchronously.
        while (wait)
        {
            yield return 0;
        }

        resultFList(dfriendlist);


        IsProcessing = false;
    }

    /// <summary>
    /// Sends one invite request to every checked friend. Nothing is sent while another request or
    /// query is running, or when no friends are loaded.
    /// </summary>
    public void SendInviteBtn()
    {
        if (IsProcessing)
        {
            return;
        }
        if (invitableFriendList.Count <= 0) return;

        var checkedFriends = invitableFriendList.Where(x => x.Value.isChecked).Select(x => x.Value).ToList();
        
        StartCoroutine(ISendMessage(
            MyFBFuction.Invite_Friends,
            checkedFriends.Select(x => x.fid).ToList(),
            checkedFriends.Select(x => x.identifyID).ToList()
            )
            );
        // The UI callback and recount run right away, before the request's callback reports
        // success.
        OnSendInviteBtn();
        UpdateRequestInviteCount();
    }
    

   /// <summary>
   /// Starts an app request and returns at once; results arrive in the callback, which clears
   /// IsProcessing. Outside online mode it does nothing and leaves IsProcessing untouched.
   /// </summary>
   public IEnumerator ISendMessage(string data, List<string> fids, List<string> identifyID = null)
    {
        if (MonoBehaviourAssistant<Online>.main.mode != FacebookMode.Online) yield break;
        IsProcessing = true;

        Debug.Log("ISendMessage   start  ~~~~~~~~~~~~~~~~~~~~~~~~~");
        bool inviteRequest = false;
        string msg = "";
        string title = "";
        string eventTitle = "";

        // Text after the first '~' is extra payload. "Send_Life~x" selects Send_Life, while
        // eventTitle keeps the whole string as the request data.
        string command = data.Split('~')[0];

        switch (command)
        {
            case "Send_Life":
                title = MonoBehaviourAssistant<LocalizationAssistant>.main["social_life_sendtitle"];
                msg = MonoBehaviourAssistant<LocalizationAssistant>.main["social_life_sendmessage"];
                eventTitle = data;
                break;
            case "Request_Life":
                title = MonoBehaviourAssistant<LocalizationAssistant>.main["social_life_requesttitle"];
                msg = MonoBehaviourAssistant<LocalizationAssistant>.main["social_life_requestmessage"];
                eventTitle = data;
                break;

            // Invites use their own message text and send no data. Any command not matched here
            // goes to the second branch with an empty title and message.
            case "Invite_Friends":
                title = MonoBehaviourAssistant<LocalizationAssistant>.main["social_invite_title"];
                inviteRequest = true;
                break;

        }




        if (inviteRequest)
        {
            FB.AppRequest(
              message: MonoBehaviourAssistant<LocalizationAssistant>.main["invite_text"],
              to: fids,
              filters: null,
              excludeIds: null,
              maxRecipients: null,
              data: "",
              title: title,
               callback: (IAppRequestResult result) =>
               {
                   // Success needs a non-null, error-free, uncancelled result with a non-empty raw
                   // result; every other outcome only logs.
                   bool isSendSucceed = false;

                   if (result == null)
                   {
                       Debug.Log("InviteFriendsRoutine : Null Response\n");
                   }
                   else if (!string.IsNullOrEmpty(result.Error))
                   {
                       Debug.LogError("InviteFriendsRoutine : Error Response:\n" + result.Error);
                   }
                   else if (result.Cancelled)
                   {
                       Debug.LogError("InviteFriendsRoutine : Cancelled Response:\n" + result.RawResult);
                   }
                   else if (!string.IsNullOrEmpty(result.RawResult))
                   {
                       isSendSucceed = true;
                       Debug.Log("Success Response:\n" + result.RawResult);

                   }
                   else
                   {
                       Debug.Log("Empty Response\n");
                   }

                   // Cleared on every outcome, so a failed or cancelled dialog lets the next
                   // invite through.
                   IsProcessing = false;

                   if (isSendSucceed)
                   {
                       Debug.Log(" 초대 성공    ");

                    
                       // Slots left before the reward cap. For example, with MaxInviteFriend 10
                       // and 4 recorded, slotsLeft is 7.
                       int slotsLeft = ifReward.MaxInviteFriend + 1 - invitedFriendIdentifyIDList.Count;
                       if (slotsLeft > 0)
                       {
                           // Except drops ids already recorded and repeats within the sent list,
                           // so re-inviting a friend does not use a slot.
                           List<string> newIDs = identifyID.Except(invitedFriendIdentifyIDList).ToList();
                           if (newIDs != null && newIDs.Count() > 0)
                           {
                               // When there are more new IDs than slots, the earliest are dropped
                               // and the last slotsLeft are kept. For example, 9 new with 7 slots
                               // removes the first 2.
                               if (newIDs.Count() > slotsLeft)
                               {
                                   int removeCount = newIDs.Count() - slotsLeft;
                                   newIDs.RemoveRange(0, removeCount);
                                   Debug.Log(" 최대치 초과된 수만큼 제거 " + removeCount);

                               }
                               invitedFriendIdentifyIDList.AddRange(newIDs);
                               SaveInvitedFriendList();
                               invitableFriendList.Where(x => invitedFriendIdentifyIDList.Contains(x.Value.identifyID)).ToList().ForEach(x => x.Value.beforeInvited = true);

                               Debug.Log(" 초대 성공  새롭게 초대된 인원 " + newIDs.Count());
                           }
                       }

                       // Runs even when no slot was left, so the UI redraws after every successful
                       // invite.
                       OnInvitableFriendLoaded();
                       UpdateRequestInviteCount();
                    }
               }
               );
        }
        else
        {
          
            FB.AppRequest(
                   message: msg,
                   to: fids,
                   filters: null,
                   excludeIds: null,
                   maxRecipients: null,
                   data: eventTitle,
                   title: title,
                   callback: (IAppRequestResult result) =>
                   {
                       if (result == null)
                       {
                           Debug.Log("ISendMessage : Null Response\n");
                       }
                       else if (!string.IsNullOrEmpty(result.Error))
                       {
                           Debug.LogError("ISendMessage : Error Response:\n" + result.Error);
                       }
                       else if (result.Cancelled)
                       {
                           Debug.LogError("ISendMessage : Cancelled Response:\n" + result.RawResult);
                       }
                       else if (!string.IsNullOrEmpty(result.RawResult))
                       {
                           Debug.Log("ISendMessage  RawResult:\n" + result.RawResult);
                       }
                       else
                       {
                           Debug.Log("Empty Response\n");
                       }

                       IsProcessing = false;
                       Debug.Log("ISendMessage ~~~~~~~~~~~~~~~~~~~ end");
                   }
                   );
        }
   

        yield break;
    }
  

    /// <summary>
    /// Cache of downloaded avatar sprites keyed by picture URL; entries are never removed here.
    /// </summary>
    public Dictionary<string, Sprite> invitableUserAvatars = new Dictionary<string, Sprite>();
    /// <summary>
    /// Downloads a picture URL into a sprite only when that URL is not already cached.
    /// </summary>
    IEnumerator LoadInviatableFriendAvatar(string url)
    {
        if (invitableUserAvatars.ContainsKey(url))
        {
            Debug.Log(" 일치하는 url이 로드되어 있다 ");
            yield break;
        }

        WWW data;
        Texture2D texture;
        data = new WWW(url);
        // The 128×128 size is a placeholder; LoadImageIntoTexture resizes the texture to the
        // downloaded image.
        texture = new Texture2D(128, 128, TextureFormat.RGB24, false);
        yield return data;

        // On failure the empty texture is destroyed and nothing is cached, so a later query
        // retries the URL.
        if (!string.IsNullOrEmpty(data.error))
        {
            Debug.LogError(data.error);
            Destroy(texture);
            data.Dispose();
            yield break;
        }

        data.LoadImageIntoTexture(texture);

        // The sprite covers the whole texture and has a centred pivot.
        Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.one * 0.5f);

        // Another download of the same URL may have finished during the wait; replacing its entry
        // keeps Add from throwing on the duplicate key.
        if (invitableUserAvatars.ContainsKey(url)) invitableUserAvatars.Remove(url);
        invitableUserAvatars.Add(url, sprite);
    }

    /// <summary>
    /// Loaded invitable friends keyed by Facebook id, rebuilt on each list query.
    /// </summary>
    public Dictionary<string, InvitabeFriendInfo> invitableFriendList = new Dictionary<string, InvitabeFriendInfo>();
    /// <summary>
    /// Copies a slot's checkbox state to the friend with the slot's target id. An unknown id
    /// changes nothing, but the count is still refreshed.
    /// </summary>
    public void CheckInviteSlot(InviteFriendSlot slot)
    {
        if (invitableFriendList.ContainsKey(slot.targetFID))
        {
            invitableFriendList[slot.targetFID].isChecked = slot.IsChecked;
        }
        UpdateRequestInviteCount();
    }
    /// <summary>
    /// Sets every loaded friend to the toggle's value, recounts, then notifies listeners with the
    /// same value.
    /// </summary>
    void CheckAllToggle(bool b)
    {
        isAllCheck = b;
        foreach (var friend in invitableFriendList)
        {
            friend.Value.isChecked = isAllCheck;
        }
        UpdateRequestInviteCount();
        OnChangeAllCheckBox(isAllCheck);
    }

    #region pictureurl에서 고유id 추출
    /// <summary>
    /// Takes the ten characters after the first "?oh=" in the URL; for "x?oh=0123456789ab" it
    /// returns "0123456789". If the marker is absent, IndexOf gives -1 and the cut starts at index
    /// 3. A URL too short for ten characters throws ArgumentOutOfRangeException.
    /// </summary>
    public static string GetIdentifyID(string picUrl)
    {
        return picUrl.Substring(picUrl.IndexOf(StartString) + StartString.Length, 10);
    }

    private static readonly string StartString = "?oh=";
    #endregion
}


/// <summary>
/// One loaded friend: name and picture for display, isChecked from the checkbox, and beforeInvited
/// once its id is on the saved invited list.
/// </summary>
public class InvitabeFriendInfo
{
    public string fid;
    public string name;
    public string pictureURL;
    public string identifyID;

    public bool beforeInvited = false;
    public bool isChecked = false;

    /// <summary>
    /// fURL must hold the picture URL, since the identify id is cut from it.
    /// </summary>
    public void SetInfo(string fid, string name, string fURL)
    {
        this.fid = fid;
        pictureURL = fURL;
        this.name = name;
        identifyID = MyFBFuction.GetIdentifyID(fURL);
    }
}
