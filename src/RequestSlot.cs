/*
 * A friend row in the request list: it shows the friend's name and a checkbox, and its message
 * text follows MySocialManager's life-or-key choice through OnChangeRequestItem. MySocialManager
 * creates it, calls SetSlot to parent and fill it, reads IsChecked when sending, and calls
 * Disappear, which plays the row's animation and takes it out of lRequestLifeSlot.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Yurowm.GameCore;


public class RequestSlot : MonoBehaviour
{

    [SerializeField] public Image         avataFace;
    [SerializeField] public Text          avataName;
    [SerializeField] public Text          message;
    [SerializeField] private GameObject   checkbox;
    [SerializeField] private GameObject   camomile;
    [SerializeField] private Image itemImage;
    [HideInInspector] public string targetFID;

    [SerializeField] private Animation anim;
    private bool _isChecked;
    public bool IsChecked
    {
	    get => _isChecked;
	    set
	    {
		    _isChecked = value;
		    checkbox.SetActive(_isChecked);
	    }
    }

    private bool isDestroying;
    /// <summary>
    /// Clicks are ignored during a UI animation, once Disappear has started, or while a request
    /// runs.
    /// </summary>
    private bool IsProtected => CPanel.uiAnimation > 0 || isDestroying || MySocialManager.IsProcessing;

    void Start()
    {
	    // Subscribed in Start and unsubscribed in OnDestroy, so a slot disabled and enabled again
	    // still follows the change events; OnEnable sets the text itself too.
	    MySocialManager.main.OnChangeRequestItem += ChangeItem;
    }

    private void OnEnable()
    {
	    ChangeItem(MySocialManager.main.isRequestLife);
	    OnLoadImage();
    }

    private void OnDestroy()
    {
	    MySocialManager.main.OnChangeRequestItem -= ChangeItem;
    }

    void ChangeItem(bool isLifeItem)
    {
	    if (isLifeItem)
	    {
		    message.text = MonoBehaviourAssistant<LocalizationAssistant>.main["social_requestlife"];
	    }
	    else
	    {
		    message.text = MonoBehaviourAssistant<LocalizationAssistant>.main["social_requestkey"];
	    }
    }

    void OnLoadImage()
    {
    }

    /// <summary>
    /// Scale and rotation are reset after SetParent, which by default keeps the world transform and
    /// so changes the local values.
    /// </summary>
    public void SetSlot(Transform parent, string targetID, string name)
    {
	    targetFID = targetID;
	    IsChecked = false;

        Transform trans = base.transform;
        trans.SetParent(parent);
        trans.localPosition = Vector3.one;
        trans.localScale    = Vector3.one;
        trans.localEulerAngles = Vector3.zero;
		
        avataName.text = name;
        OnLoadImage();
    }

    /// <summary>
    /// Each toggle refreshes the manager's count label for request rows.
    /// </summary>
    public void CheckClick()
    {
	    if (IsProtected) return;
	    if (MySocialManager.main.lRequestLifeSlot.Count < MySocialManager.maxCheckCount)
	    {
		    IsChecked = !IsChecked;
	    }
	    else
	    {
		    IsChecked = false;
	    }
	    MySocialManager.main.UpdateRequestLifeCount();
	    Debug.Log(name + " isChecked : " + IsChecked);
    }

    public void Disappear()
    {
	    anim.Play();
	    // Set at once so the row takes no clicks while its animation plays.
	    isDestroying = true;
	    if (MySocialManager.main.lRequestLifeSlot.Contains(this))
	    {
		    MySocialManager.main.lRequestLifeSlot.Remove(this);
	    }
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
