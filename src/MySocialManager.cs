/*
 * Runs a social window with four lists built from Facebook Graph API calls: app requests received,
 * friends to send lives to, friends to ask for lives or keys, and friends to invite. A button
 * handler picks a Mode, RemoveItem tears the old list down, and ActiveMode starts the coroutine
 * that fills the new one, paging through the answer's previous and next links. Most of these
 * coroutines first run CheckLogIN, which sets the static IsProcessing, and clear it when they end;
 * while it is set, most buttons and slot clicks do nothing. The Send*Btn methods gather checked
 * slots and turn them into app requests whose data string names the item, such as Send_Life.
 */
using DG.Tweening;
using Facebook.Unity;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MySocialManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; RequestSlot reaches this window through it.
	/// </summary>
	public static  MySocialManager main;

	/// <summary>
	/// These strings are the data carried by app requests; received data is compared with them
	/// after splitting on '~'.
	/// </summary>
	public static readonly string Send_Life    = "Send_Life";
	public static readonly string Request_Life = "Request_Life";
	public static readonly string Send_Key     = "Send_Key";
	public static readonly string Request_Key  = "Request_Key";
	public static readonly string Invite_Friends = "Invite_Friends";

	public              GameObject messageSlotPref;
	public              GameObject requestSlotPref;
	public              GameObject sendSlotPref;
	public              GameObject inviteSlotPref;
	/// <summary>
	/// Page size sent as the Graph API limit for friend lists.
	/// </summary>
	[SerializeField]    int        maxDisplayNum = 30;
	/// <summary>
	/// Upper bound on how many slots one AllCheck press marks.
	/// </summary>
	public static       int        maxCheckCount = 50;
	[SerializeField]    Transform  messageItemParent;
	[SerializeField]    Transform  sendItemParent;
	[SerializeField]    Transform  requestItemParent;
	[SerializeField]    Transform  inviteSlotParent;
	[SerializeField]    GameObject messageWindowRoot;
	[SerializeField]    GameObject sendWindowRoot;
	[SerializeField]    GameObject requestWindowRoot;
	[SerializeField]    GameObject inviteWindowRoot;
	[SerializeField]    Text       messageCheckCountLbl;
	[SerializeField]    Text       sendCheckCountLbl;
	[SerializeField]    Text       requestLifteCountLbl;
	[SerializeField]    Text       requestInviteCountLbl;
	/// <summary>
	/// Every set raises OnChangeRequestItem, so RequestSlot rows switch their text, while
	/// curRequestLbl is rewritten only when the new value is true.
	/// </summary>
	public bool isRequestLife
	{
		get
		{
			return _isRequestLife;
		}
		set
		{
			_isRequestLife = value;
			if (OnChangeRequestItem != null)
			{
				OnChangeRequestItem(value);
			}
			if (_isRequestLife)
			{
				curRequestLbl.text = string.Format("{0} : {1}"
				                                   , MonoBehaviourAssistant<LocalizationAssistant>.main["social_request"]
				                                   , MonoBehaviourAssistant<LocalizationAssistant>.main["item_life_name"]);
			}
		}
	}

	/// <summary>
	/// Each list mirrors the slot objects under its parent Transform; RemoveItem clears both for
	/// one mode.
	/// </summary>
	[HideInInspector] public List<MessageSlot>        lMessageSlot       = new List<MessageSlot>();
	[HideInInspector] public List<SendSlot>           lSendslot          = new List<SendSlot>();
	[HideInInspector] public List<RequestSlot>        lRequestLifeSlot   = new List<RequestSlot>();
	[HideInInspector] public List<InviteFriendSlot>   lRequestInviteSlot = new List<InviteFriendSlot>();
	/// <summary>
	/// Avatar sprites keyed by their image URL.
	/// </summary>
	public Dictionary<string, Sprite>               invitableUserAvatars = new Dictionary<string, Sprite>();
	
	/// <summary>
	/// Shared guard: while true, buttons and slot clicks are ignored; CheckLogIN sets it, and the
	/// request's end, RemoveItem or leaving for LevelListUI clears it.
	/// </summary>
	public static bool IsProcessing;

	StringBuilder   sb = new StringBuilder();
	/// <summary>
	/// One toggle shared by all four AllCheck methods; RemoveItem resets it, so after a mode switch
	/// the next AllCheck press always selects.
	/// </summary>
	private bool allChecked;

	enum Mode
	{
		Message,
		Send,
		Request,
		Invite
	}

	/// <summary>
	/// Which list is shown; the Active* and Open* methods set it, and ActiveMode and RemoveItem act
	/// on it.
	/// </summary>
	Mode curMode;
	/// <summary>
	/// Full Graph API links taken from the last friend-list answer; a null or empty link disables
	/// its paging button.
	/// </summary>
	private string previousPage;
	private string nextPage;

	[SerializeField]    Button previousPageBtn;
	[SerializeField]    Button nextPageBtn;
	[SerializeField]    Text     curRequestLbl;
	[SerializeField]    Slider   changeRequestSlider;
	public Action<bool> OnChangeRequestItem = delegate(bool a) {};
	private        bool _isRequestLife      = true ;

	/// <summary>
	/// Setting the slider to 1 matches the starting life choice, and locking it means only
	/// OpenRequestKeyWindow makes it interactive.
	/// </summary>
	void Awake()
	{
		main                                        =  this;
		changeRequestSlider.onValueChanged.AddListener(RequestChangeValue);
		changeRequestSlider.value = 1;
		changeRequestSlider.interactable = false;
	}

	/// <summary>
	/// StopAllCoroutines halts this component's pending login, list and send coroutines, which
	/// would have cleared IsProcessing on finishing, so it is cleared here instead. Paging buttons
	/// are greyed, every count label goes back to "0", and the given mode's list, window and child
	/// objects are removed.
	/// </summary>
	void RemoveItem(Mode mode)
	{
		StopAllCoroutines();
		IsProcessing = false;
		SetPagingBtn(true);
		Debug.Log("   RemoveItem    " + mode);

		Transform parent = null;
		allChecked = false;
		messageCheckCountLbl.text = "0";
		sendCheckCountLbl.text = "0";
		requestLifteCountLbl.text = "0";
		requestInviteCountLbl.text = "0";
		switch (mode)
		{
			case Mode.Message:
				parent = messageItemParent;
				lMessageSlot.Clear();
				messageWindowRoot.SetActive(false);
				break;
			case Mode.Send:
				parent = sendItemParent;
				lSendslot.Clear();
				sendWindowRoot.SetActive(false);
				break;
			case Mode.Request:
				parent = requestItemParent;
				lRequestLifeSlot.Clear();
				requestWindowRoot.SetActive(false);
				break;
			case Mode.Invite:
				parent = inviteSlotParent;
				lRequestInviteSlot.Clear();
				inviteWindowRoot.SetActive(false);
				break;
		}

		// Unity's Destroy takes effect at the end of the frame, so the children are still there
		// while this loop walks them.
		foreach (Transform child in parent)
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// paging arrives as a parameter, so clearing previousPage and nextPage below doesn't lose the
	/// link a paging button passed in. anchoredPosition is zeroed so each list opens scrolled to
	/// its top.
	/// </summary>
	void ActiveMode(string paging)
	{
		RemoveItem(curMode);
		previousPage = null;
		nextPage = null ;
		Debug.Log("  ActiveMode : " + curMode);
		switch (curMode)
		{
			case Mode.Message:
				var messageRect = messageItemParent as RectTransform;
				messageRect.anchoredPosition = Vector2.zero;
				StartCoroutine(CreateMessageSlots());
				break;
			case Mode.Send:
				var sendRect = sendItemParent as RectTransform;
				sendRect.anchoredPosition = Vector2.zero;
				StartCoroutine(CreateSendGiftSlot(paging));

				break;
			case Mode.Request:
				var requestRect = requestItemParent as RectTransform;
				requestRect.anchoredPosition = Vector2.zero;
				StartCoroutine(CreateRequestSlot(paging));
				break;
			case Mode.Invite:
				var inviteRect = inviteSlotParent as RectTransform;
				inviteRect.anchoredPosition = Vector2.zero;
				StartCoroutine(CreateInviteSlot(paging));
				break;
		}
	}
	/// <summary>
	/// On "SocialWindow" the list for curMode is rebuilt from its first page; on "LevelListUI"
	/// coroutines stop and IsProcessing is cleared, but the slots stay.
	/// </summary>
	void OnShowPage(string page)
	{
		if (page == "SocialWindow")
		{
			ActiveMode(null);
		}
		else if (page == "LevelListUI")
		{
			StopAllCoroutines();
			IsProcessing = false;
		}
	}

    /// <summary>
    /// Stops coroutines and empties the current mode's list and window.
    /// </summary>
    public void OnDisableWindow()
    {
	    StopAllCoroutines();
	    RemoveItem(curMode);
	}

    /// <summary>
    /// true greys both buttons to alpha 0.3 and disables them, as RemoveItem does while a list
    /// loads; false enables each only if its link is non-empty.
    /// </summary>
    void SetPagingBtn(bool forceDeActive)
    {
	    var disableColor = Color.white;
	    disableColor.a = 0.3f;
	    if (forceDeActive)
	    {
		    previousPageBtn.targetGraphic.color = disableColor;
		    previousPageBtn.enabled             = false;
		    nextPageBtn.targetGraphic.color     = disableColor;
		    nextPageBtn.enabled                 = false;
	    }
	    else
	    {
		    previousPageBtn.enabled = !string.IsNullOrEmpty(previousPage);
		    previousPageBtn.targetGraphic.color = previousPageBtn.enabled ? Color.white : disableColor;
		    nextPageBtn.enabled                 = !string.IsNullOrEmpty(nextPage);
		    nextPageBtn.targetGraphic.color     = nextPageBtn.enabled ? Color.white : disableColor;
	    }
    }

    /// <summary>
    /// A row for each message received: the Facebook app requests, with their sender and data.
    /// </summary>
    IEnumerator CreateMessageSlots()
	{
		messageWindowRoot.SetActive(true);
		yield return StartCoroutine(CheckLogIN("request_login"));
		// The early exit needs no reset: CheckLogIN set IsProcessing to FB.IsLoggedIn, which is
		// false here.
		if (!FB.IsLoggedIn) yield break;
		yield return StartCoroutine(IGraphAPI("/me/apprequests?fields=id,from{id,first_name},data", HttpMethod.GET, answer =>
		{
			var array = answer["data"].AsArray;
			for (int i = 0; i < array.Count; i++)
			{
				// Each entry of the answer's data array becomes one slot holding the request id,
				// sender id and data.
				var slot = Instantiate(messageSlotPref, messageItemParent).GetComponent<MessageSlot>();
				slot.requestId = array[i]["id"];
				slot.fromId    = array[i]["from"]?["id"];
				slot.itemData  = array[i]["data"];
				slot.avataName.text = array[i]["from"]?["first_name"];
				// The text key comes from the data part before the first '~', lowercased:
				// "Request_Life" gives "social_request_life".
				slot.message.text   = MonoBehaviourAssistant<LocalizationAssistant>.main["social_" + slot.itemData?.Split('~')[0].ToLower()];
				lMessageSlot.Add(slot);
			}
		}));
		IsProcessing = false;
	}

    IEnumerator CreateSendGiftSlot(string paging)
    {
	    sendWindowRoot.SetActive(true);
	    yield return StartCoroutine(GetFriendList(paging, FriendListType.Friends, flist =>
	    {
		    foreach (var f in flist)
		    {
			    // Friend id goes to targetFID and first name to the label; Value[0] is the only
			    // element GetFriendList stores.
			    lSendslot.Add(Instantiate(sendSlotPref, sendItemParent).GetComponent<SendSlot>());
			    lSendslot.Last().targetFID = f.Key;
			    lSendslot.Last().avataName.text = f.Value[0];
		    }
	    }));
    }

    IEnumerator CreateRequestSlot(string paging)
    {
	    requestWindowRoot.SetActive(true);
	    yield return StartCoroutine(GetFriendList(paging, FriendListType.Friends, flist =>
	    {
		    foreach (var f in flist)
		    {
			    // Created without a parent, since SetSlot does the parenting and resets the
			    // transform.
			    lRequestLifeSlot.Add(Instantiate(requestSlotPref).GetComponent<RequestSlot>());
			    lRequestLifeSlot.Last().SetSlot(requestItemParent, f.Key, f.Value[0]);
		    }
	    }));
    }

    IEnumerator CreateInviteSlot(string paging)
    {
	    inviteWindowRoot.SetActive(true);
	    // ICheckInviatbleFriend fills MyFBFuction.main.invitableFriendList for this page before
	    // slots are made from its values; this path runs no CheckLogIN.
	    yield return StartCoroutine(MyFBFuction.main.ICheckInviatbleFriend(paging));
	    foreach (var f in MyFBFuction.main.invitableFriendList.Values)
	    {
		    lRequestInviteSlot.Add(Instantiate(inviteSlotPref, inviteSlotParent).GetComponent<InviteFriendSlot>());
		    lRequestInviteSlot.Last().targetFID  = f.fid;
		    lRequestInviteSlot.Last().identifyID = f.identifyID;
		    lRequestInviteSlot.Last().avataName.text = f.name;
	    }
    }

    /// <summary>
    /// Sends the app request with data to the friends, through MyFBFuction, once logged in.
    /// </summary>
    IEnumerator ISendMessage(string data, List<string> fids, List<string> identifyIDs = null)
    {
	    yield return StartCoroutine(CheckLogIN("request_login"));
	    if (!FB.IsLoggedIn) yield break;
	    yield return StartCoroutine(MyFBFuction.main.ISendMessage(data, fids, identifyIDs));
	    IsProcessing = false;
    }

	enum FriendListType
	{
		Friends,
		Invitable_friends
	}

	
    /// <summary>
    /// Hands one page of friends to resultFList as id to {first name}; paging is a page link of
    /// the last answer, and null asks for the first page. An error ends it with nothing.
    /// </summary>
    IEnumerator GetFriendList(string paging, FriendListType ftype, Action<Dictionary<string, string[]>> resultFList)
    {
	    yield return StartCoroutine(CheckLogIN("request_login"));
	    if (!FB.IsLoggedIn) yield break;
	    // ?? binds looser than +, so a paging link is used as is, and otherwise the whole built
	    // query: with paging null, Friends and maxDisplayNum 30 it is
	    // "/me/friends?fields=id,first_name&limit=30".
	    string query = paging ?? "/me/" + ftype.ToString().ToLower() + "?fields=id,first_name&limit=" + maxDisplayNum;
	    yield return StartCoroutine(IGraphAPI(query, HttpMethod.GET, answer =>
	    {
		    previousPage = answer["paging"]?["previous"];
		    nextPage     = answer["paging"]?["next"];
		    var array = answer["data"].AsArray;
		    var flist = new Dictionary<string, string[]>();
		    for (int i = 0; i < array.Count; i++)
		    {
			    // A repeated id overwrites its earlier entry.
			    flist[array[i]["id"]] = new string[] { array[i]["first_name"] };
		    }
		    resultFList(flist);
		    // Buttons come back here from the new links; if the call fails they stay greyed from
		    // RemoveItem.
		    SetPagingBtn(false);
	    }));
	    IsProcessing = false;
    }

    /// <summary>
    /// A player who isn't logged in is asked with askTitle and logs in on yes; IsProcessing is set
    /// only for a logged-in player, whose request then runs.
    /// </summary>
    IEnumerator CheckLogIN(string askTitle)
    {
	    yield return 0;
	    if (!FB.IsLoggedIn)
	    {
		    Question.main.Ask(MonoBehaviourAssistant<LocalizationAssistant>.main[askTitle], ""
		                      , MonoBehaviourAssistant<LocalizationAssistant>.main["online/offline/login"]
		                      , MonoBehaviourAssistant<LocalizationAssistant>.main["online/offline/later"]);
		    while (Question.main.Wait())
		    {
			    yield return 0;
		    }
		    // Result 0 is taken as the login choice; any other answer leaves the player logged
		    // out.
		    if (Question.main.GetResult() == 0)
		    {
			    MonoBehaviourAssistant<Online>.main.Login(true);
			    // Polls each frame until Online leaves FacebookMode.Processing, whatever the
			    // login's outcome.
			    while (MonoBehaviourAssistant<Online>.main.mode == FacebookMode.Processing)
			    {
				    yield return 0;
			    }
		    }
	    }
	    // Set from the login state after any attempt, so a refused or failed login leaves it false
	    // and the caller's FB.IsLoggedIn check ends the request.
	    IsProcessing = FB.IsLoggedIn;
    }

    /// <summary>
    /// Takes each gift row: its request is deleted on Facebook, then a life gift adds a life and
    /// the row goes.
    /// </summary>
    public IEnumerator IGetGift()
    {
	    yield return StartCoroutine(CheckLogIN("request_login"));
	    if (!FB.IsLoggedIn) yield break;
	    // ToList snapshots the gifts because ConsumeGiftItem removes from lMessageSlot inside the
	    // loop, which would break enumeration of the live list. Each DELETE finishes before the
	    // next starts, and a gift whose call fails keeps its row.
	    foreach (var gift in lMessageSlot.Where(x => x.isGift).ToList())
	    {
		    yield return StartCoroutine(IGraphAPI(gift.requestId, HttpMethod.DELETE, answer =>
		    {
			    // Only Send_Life data grants an item; other gifts just leave the list.
			    if (gift.itemData.Split('~')[0] == Send_Life)
			    {
				    CurrentUser.main[ItemID.life] += 1;
				    ItemCounter.RefreshAll();
			    }
			    ConsumeGiftItem(gift);
			    gift.DestroySelf();
		    }));
	    }
	    IsProcessing = false;
    }

    /// <summary>
    /// One Graph API call; result gets the answer, and an error ends it with nothing but the log.
    /// </summary>
    IEnumerator IGraphAPI(string query, HttpMethod method, Action<SimpleJSON.JSONNode> result)
    {
	    bool wait = true;
	    // wait is cleared before the error check, so the polling loop ends on failure too; result
	    // is called only on success.
	    FB.API(query, method, r =>
	    {
		    wait = false;
		    if (!string.IsNullOrEmpty(r.Error))
		    {
			    Debug.LogError("Facebook " + query + " : " + r.Error);
			    return;
		    }
		    result(SimpleJSON.JSON.Parse(r.RawResult));
	    });
	    while (wait)
	    {
		    yield return 0;
	    }
    }

    IEnumerator LoadInviatableFriendAvatar(string url)
    {
	    if (invitableUserAvatars.ContainsKey(url))
	    {
		    Debug.Log(" 일치하는 url이 로드되어 있다 ");
		    yield break;
	    }
	    WWW          data    = new WWW(url);
	    Texture2D    texture = new Texture2D(128, 128, TextureFormat.RGB24, false);
	    yield return data;
	    if (!string.IsNullOrEmpty(data.error))
	    {
		    Debug.LogError(data.error);
		    Destroy(texture);
		    data.Dispose();
		    yield break;
	    }
	    data.LoadImageIntoTexture(texture);
	    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
	    if (invitableUserAvatars.ContainsKey(url))
	    {
		    invitableUserAvatars.Remove(url);
	    }
	    invitableUserAvatars.Add(url, sprite);
    }

    /// <summary>
    /// Each press flips allChecked. Turning on checks non-gift, isSendReady slots in list order up
    /// to maxCheckCount and unchecks the rest: with 60 such slots, the first 50 are checked and 10
    /// are not. Turning off unchecks every slot.
    /// </summary>
    public void AllCheckMessageSlot()
    {
	    allChecked = !allChecked;
	    int currentCount = 0;
	    for (int i = 0; i < lMessageSlot.Count; i++)
	    {
		    if (currentCount < maxCheckCount && allChecked && !lMessageSlot[i].isGift && lMessageSlot[i].isSendReady)
		    {
			    lMessageSlot[i].IsChecked = allChecked;
			    currentCount++;
		    }
		    else
		    {
			    lMessageSlot[i].IsChecked = false;
		    }
	    }
	    UpdateMessageSlotCheckCount();
    }

    /// <summary>
    /// Same pattern for send rows, which must be isReady to be checked.
    /// </summary>
    public void AllCheckSendSlot()
    {
	    allChecked = !allChecked;
	    int currentCount = 0;
	    for (int i = 0; i < lSendslot.Count; i++)
	    {
		    if (currentCount < maxCheckCount && allChecked && lSendslot[i].isReady)
		    {
			    lSendslot[i].IsChecked = allChecked;
			    currentCount++;
		    }
		    else
		    {
			    lSendslot[i].IsChecked = false;
		    }
	    }
	    UpdateSendSlotCheckCount();
    }

    /// <summary>
    /// Request rows have no readiness test, so only maxCheckCount limits them.
    /// </summary>
    public void AllCheckRequestLife()
    {
	    allChecked = !allChecked;
	    int currentCount = 0;
	    for (int i = 0; i < lRequestLifeSlot.Count; i++)
	    {
		    if (currentCount < maxCheckCount && allChecked)
		    {
			    lRequestLifeSlot[i].IsChecked = allChecked;
			    currentCount++;
		    }
		    else
		    {
			    lRequestLifeSlot[i].IsChecked = false;
		    }
	    }
	    UpdateRequestLifeCount();
    }

    public void AllCheckRequestInvite()
    {
	    allChecked = !allChecked;
	    int currentCount = 0;
	    for (int i = 0; i < lRequestInviteSlot.Count; i++)
	    {
		    if (currentCount < maxCheckCount && allChecked)
		    {
			    lRequestInviteSlot[i].IsChecked = allChecked;
			    currentCount++;
		    }
		    else
		    {
			    lRequestInviteSlot[i].IsChecked = false;
		    }
	    }
	    UpdateRequestInviteCount();
    }
    /// <summary>
    /// Each label counts the checked slots in its list, so it must be refreshed after any check
    /// change or slot removal.
    /// </summary>
    public void UpdateMessageSlotCheckCount()
    {
	    messageCheckCountLbl.text = lMessageSlot.Where(x => x.IsChecked).Count().ToString();
    }

    public void UpdateSendSlotCheckCount()
    {
	    sendCheckCountLbl.text = lSendslot.Where(x => x.IsChecked).Count().ToString();
    }

    public void UpdateRequestLifeCount()
    {
	    requestLifteCountLbl.text = lRequestLifeSlot.Where(x => x.IsChecked).Count().ToString();
    }

    public void UpdateRequestInviteCount()
    {
	    requestInviteCountLbl.text = lRequestInviteSlot.Where(x => x.IsChecked).Count().ToString();
    }


    /// <summary>
    /// Data is Request_Life or Request_Key by the slider. Disappear takes each checked slot out of
    /// lRequestLifeSlot at once, before the send finishes, so the count refreshed afterwards is
    /// zero.
    /// </summary>
    public void SendRequestBtn()
    {
	    if (IsProcessing) return;
	    var checkedSlots = lRequestLifeSlot.Where(x => x.IsChecked).ToList();
	    if (checkedSlots.Count <= 0) return;
	    
	    var lFIDs = checkedSlots.Select(x => x.targetFID).ToList();
	    StartCoroutine(ISendMessage(isRequestLife ? Request_Life : Request_Key, lFIDs));
	    for (int i = checkedSlots.Count() - 1; i >= 0; i--)
	    {
		    checkedSlots[i].Disappear();
	    }
	    UpdateRequestLifeCount();
    }

    public void SendInviteBtn()
    {
	    if (IsProcessing) return;
	    var checkedSlots = lRequestInviteSlot.Where(x => x.IsChecked).ToList();
	    if (checkedSlots.Count <= 0) return;
	    
	    var lFIDs = checkedSlots.Select(x => x.targetFID).ToList();
	    // Built in the same order as lFIDs, so position i in both lists belongs to the same
	    // friend.
	    var identifyIDs = checkedSlots.Select(x => x.identifyID).ToList();
	    StartCoroutine(ISendMessage(Invite_Friends, lFIDs, identifyIDs));
	    for (int i = checkedSlots.Count() - 1; i >= 0; i--)
	    {
		    checkedSlots[i].Disappear();
	    }
	    UpdateRequestInviteCount();
    }

    public void SendGiftBtn()
    {
	    if (IsProcessing) return;
	    var checkedSlots = lSendslot.Where(x => x.IsChecked).ToList();
	    if (checkedSlots.Count <= 0) return;

	    StartCoroutine(ISendMessage(Send_Life, checkedSlots.Select(x => x.targetFID).ToList()));
	    // Send rows stay in the list; each target goes to MessageSlot.RecordSend and is unchecked.
	    checkedSlots.ForEach(x => { MessageSlot.RecordSend(x.targetFID); x.IsChecked = false; });
	    UpdateSendSlotCheckCount();
    }

    public void SendMessageRequestBtn()
    {
	    //감지
	    if (IsProcessing) return;
	    // Gift rows are never answered here, only checked request rows.
	    var checkedSlot = lMessageSlot.Where(x => !x.isGift && x.IsChecked).ToList();
	    //감지되는 슬롯이 없으면 종료
	    if (checkedSlot.Count <= 0) return;

	    //슬롯에서 FromID 리스트 획득.
	    var lastSlots = checkedSlot.Where((x, index) =>
	    {
		    // A slot is kept only if no later checked slot has the same fromId, so each sender
		    // keeps its last row: checked senders A, B, A give B, then A.
		    if (index < checkedSlot.Count() - 1)
		    {
			    for (int i = index + 1; i < checkedSlot.Count(); i++)
			    {
				    if (x.fromId == checkedSlot[i].fromId)
				    {
					    return false;
				    }
			    }
		    }
		    return true;
	    }).ToList();
	    foreach (var slot in lastSlots)
	    {
		    Debug.Log($"lreslut 결과 목록 {slot.fromId} , {slot.isGift} , {slot.itemData} ");
	    }
	    foreach (var slot in checkedSlot)
	    {
		    Debug.Log($"lDeletSlot 결과 목록 {slot.fromId} , {slot.isGift}, {slot.itemData} ");
	    }
	    // One send per item type, so each ISendMessage carries one data string and all friends who
	    // asked for it.
	    // A request is answered with the gift it asks for: Request_Life with Send_Life.
	    var lGroups = lastSlots.GroupBy(x => x.itemData.Replace("Request_", "Send_"), (k, group) => new
	    {
		    Key   = k,
		    fromIDs = group.Select(f => f.fromId)
	    });
	    Debug.Log("SendMessageRequestBtn  : 목록 ");
	    string log = "";
	    foreach(var group in lGroups)
	    {
		    log += $"key : {group.Key}  id: ";
		    foreach (var fromID in group.fromIDs)
		    {
			    log += $"{fromID} , ";
		    }
		    log += "\n";
		    // Each group starts its own ISendMessage, so the sends run side by side, each through
		    // CheckLogIN.
		    StartCoroutine(ISendMessage(group.Key, group.fromIDs.ToList()));
	    }
	    Debug.Log(log);

	    // Every checked slot is removed here, earlier duplicates from the same sender too, since
	    // the one send answers them all.
	    for (int i = checkedSlot.Count() - 1; i >= 0; i--)
	    {
		    checkedSlot[i].RemoveMessage();
		    Debug.Log($"삭제 index:  {i}  {checkedSlot[i].fromId}");
		    lMessageSlot.Remove(checkedSlot[i]);
		    checkedSlot[i].DestroySelf();
	    }

	    for (int i = 0; i < lMessageSlot.Count; i++)
	    {
		    lMessageSlot[i].RefreshLimit();
	    }
	    
	    // Rows were removed, so the list scrolls back to its top.
	    var messageRect = messageItemParent as RectTransform;
	    messageRect.anchoredPosition = Vector2.zero;
	    UpdateMessageSlotCheckCount();
    }

    /// <summary>
    /// Sends one item to a single friend, ignored while a request runs.
    /// </summary>
    public void SendMessage(string item, string fID)
    {
	    if (IsProcessing)   return;
	    StartCoroutine(ISendMessage(item, new List<string>{fID}));
    }

    public void GetGiftBtn()
    {
	    if (IsProcessing) return;
	    StartCoroutine(IGetGift());
    }

	//------------------------------------------------------------------------------------------------- 버튼 인터페이스들.    
	public void ActiveMessageMode()
	{
		// RemoveItem clears the old mode's list before curMode changes, because ActiveMode only
		// clears the mode it is about to fill.
		if (CPanel.uiAnimation > 0 || IsProcessing) return;

		RemoveItem(curMode);

		curMode = Mode.Message;
		ActiveMode(null);
	}
	
	public void ActiveSendMode()
	{
		if (CPanel.uiAnimation > 0 || IsProcessing) return;

		RemoveItem(curMode);

		curMode = Mode.Send;
		ActiveMode(null);
	}

	public void ActiveRequestMode()
	{
		if (CPanel.uiAnimation > 0 || IsProcessing) return;

		RemoveItem(curMode);

		curMode = Mode.Request;
		ActiveMode(null);
	}

	public void ActiveInviteMode()
	{
		if (CPanel.uiAnimation > 0 || IsProcessing) return;

		RemoveItem(curMode);

		curMode = Mode.Invite;
		ActiveMode(null);
	}

	/// <summary>
	/// These Open* methods skip the IsProcessing check; they set curMode and show the page, and the
	/// list is built by ActiveMode, which OnShowPage runs for "SocialWindow".
	/// </summary>
	public void OpenInviteMode()
	{
		if (CPanel.uiAnimation > 0) return;

		RemoveItem(curMode);

		curMode = Mode.Invite;
		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("SocialWindow");
	}
	public void OpenMessageWindow()
	{
		if (CPanel.uiAnimation > 0) return;

		RemoveItem(curMode);

		curMode = Mode.Message;
		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("SocialWindow");
	}
	public void OpenSendGiftWindow()
	{
		if (CPanel.uiAnimation > 0) return;

		RemoveItem(curMode);

		curMode = Mode.Send;
		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("SocialWindow");
	}
	public void OpenRequestGiftWindow()
	{
		if (CPanel.uiAnimation > 0) return;

		RemoveItem(curMode);

		curMode = Mode.Request;
		MonoBehaviourAssistant<UIAssistant>.main.ShowPage("SocialWindow");
	}

	/// <summary>
	/// Only drops the slot from the list; IGetGift destroys its object.
	/// </summary>
	public void ConsumeGiftItem(MessageSlot ms)
    {
		lMessageSlot.Remove(ms);
	}

    /// <summary>
    /// An empty link means there is no page that way, so the press is ignored.
    /// </summary>
    public void PagingBtnPrevious()
    {
	    if (IsProcessing || string.IsNullOrEmpty(previousPage)) return;
	    ActiveMode(previousPage);
    }

    public void PagingBtnNext()
    {
	    if (IsProcessing || string.IsNullOrEmpty(nextPage)) return;
	    ActiveMode(nextPage);
    }

    /// <summary>
    /// Threshold 0.5: a value of 0 selects the key, 1 the life.
    /// </summary>
    void RequestChangeValue(float f)
    {
	    isRequestLife = f >= 0.5f;
    }

    /// <summary>
    /// The flag is set to false before the slider moves to 0, so the request list opens with key
    /// text whether or not the slider's change event fires.
    /// </summary>
    public void OpenRequestKeyWindow()
    {
	    isRequestLife = false;
	    changeRequestSlider.interactable = true;
	    changeRequestSlider.value = 0;
	    OpenRequestGiftWindow();
    }
}
