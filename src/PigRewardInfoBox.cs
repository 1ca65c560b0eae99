using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One box of the pig-in-a-poke display: the box itself, the reward's icon, and its name with the
/// count.
/// </summary>
public class PigRewardInfoBox : MonoBehaviour
{
    public GameObject mGo;
    public Image itemIcon;
    public Text countLbl;
}
