/*
 * An invite figure on the level map. SetInfo shows the avatar for the given friend ID and marks
 * the figure as set up.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;


public class MyInviteCharacter : MonoBehaviour
{
    [SerializeField] UserAvatar uAvata;
    public Transform mTrans;
    public GameObject mGo;
    public bool isInitalized;
    [SerializeField] Button btn;
    void Awake()
    {
        btn.onClick.AddListener(OnClicked);
    }

    string fid = "";
    public void SetInfo(string fID)
    {
        isInitalized = true;
        uAvata.facebookUserID = fID;
        uAvata.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        // The map displayer hands out only figures whose mGo is inactive, so disabling returns the
        // figure to that pool.
        mGo.SetActive(false);
    }

    void OnClicked()
    {
        if (string.IsNullOrEmpty(fid))
        {
            if(Online.main.mode!= FacebookMode.Online)
            {
                switch(Online.main.mode)
                {
                    
                }
            }
            return;
        }
    }
}
