/*
 * A group of friend avatar slots. Set puts the given user IDs into the first slots and shows them,
 * and hides the rest; IDs beyond the slot count are dropped. For example, 2 IDs in 4 slots show
 * slots 0 and 1 and hide slots 2 and 3.
 */
using UnityEngine;

public class MyLevelMapAvatars : MonoBehaviour
{
    [SerializeField] Transform childRoot;
    public GameObject[] avatars;
    [HideInInspector] public GameObject mGo;
    bool isSet;

    void Awake()
    {
        mGo = gameObject;
    }
    void Start()
    {
        childRoot.localScale=Vector3.one;
    }
    public void Set(params string[] userIDs)
    {
        isSet = true;
        for (int i = 0; i < userIDs.Length; i++)
        {
            if (i >= avatars.Length) break;

            UserAvatar uAvata = avatars[i].GetComponentInChildren<UserAvatar>(true);
            // A slot without a UserAvatar child is left as it was.
            if (uAvata)
            {
                uAvata.facebookUserID = userIDs[i];
                avatars[i].SetActive(true);
            }
        }

        for (int i = userIDs.Length; i < avatars.Length; i++)
        {
            avatars[i].SetActive(false);
        }
    }
}
