// Game class missing from the scripts: one row of a leaderboard (place, avatar, name, score), the
// player's own row highlighted.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

public class LeaderboardItem : MonoBehaviour
{
    // Crowns for the first places; the places after them show their number.
    public List<GameObject> crowns = new List<GameObject>();
    public Text placeLabel;
    public UserAvatar avatar;
    public Text nameLabel;
    public Text scoreLabel;
    [SerializeField] Image bgImage;

    // A friend's row on the selected level's board.
    public void Set(User user, int place)
    {
        Set(user.facebookID, user.name, user.GetScore(LevelDesign.selected.number).ToString(), place,
            ReferenceEquals(user, CurrentUser.main));
    }

    // place is zero-based.
    public void Set(string facebookID, string userName, string score, int place, bool isMe)
    {
        for (int i = 0; i < crowns.Count; i++)
            crowns[i].SetActive(i == place);
        placeLabel.gameObject.SetActive(place >= crowns.Count);
        placeLabel.text = (place + 1).ToString();

        avatar.facebookUserID = facebookID;
        nameLabel.text = userName;
        scoreLabel.text = score;
        bgImage.color = isMe ? Color.yellow : Color.white;
    }
}
