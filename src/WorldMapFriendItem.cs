/*
 * Shows a friend's name and top level on the world map and sets the face images. Load runs only
 * while the object is active in the hierarchy. The face it applies stays null, so the image and
 * the sprite renderer are cleared and camomile is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SA.GoogleDoc;


public class WorldMapFriendItem : MonoBehaviour
{
    public Text nameLabel;
    public Image playerFace;
    public SpriteRenderer playerFaceSR;
    public GameObject camomile;
    [SerializeField]
    private Text levelLbl;
    [SerializeField]
    private string fID;
    public void SetInfo(   string fID, string name,string maxLevel )
    {
        this.fID = fID;
        levelLbl.text = maxLevel;
        // The name label is optional; layouts without one skip it.
        if (nameLabel)
        {
            nameLabel.text = name;
        }
        Refresh();
    }

    private void OnDisable()
    {
    }

    public void Refresh()
    {
        if (gameObject.activeInHierarchy)
        {
            Load();
        }
    }

    void Load()
    {
        Sprite face = null;
  
        // Either face target may be absent; each is set only when it is assigned.
        if (playerFace)
        {
            playerFace.sprite = face;
        }
        if (playerFaceSR)
        {
            playerFaceSR.sprite = face;
        }
        if (camomile)
        {
            camomile.SetActive(face == null);
        }
    }




}
