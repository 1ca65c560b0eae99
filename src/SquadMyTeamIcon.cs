/*
 * Keeps an Image showing the player's team sprite, copying it from SquadManager at start and again
 * on each team-change event, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadMyTeamIcon : MonoBehaviour
{
    [SerializeField]
    private Image myTeamIcon;

    // Start is called before the first frame update
    void Start()
    {
        SquadManager.main.OnChangeMyTeam += OnChangeMyTeam;
        myTeamIcon.sprite = SquadManager.main.myTeamIcon;
    }

    private void OnChangeMyTeam(Sprite s)
    {
        myTeamIcon.sprite = s;

    }

    private void OnDestroy()
    {
        SquadManager.main.OnChangeMyTeam -= OnChangeMyTeam;
    }
}
