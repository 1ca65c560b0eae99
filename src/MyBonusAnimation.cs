/*
 * Singleton, set in Awake, that shows one shared MyBlockRandomAni object for both bonus modes.
 * Show activates the object and hooks Hide to the session-quit event. Shot activates it if needed,
 * then plays Hit for Boom or Heal for Airstrike. Hide and OnDisable deactivate it.
 */
using UnityEngine;
using Yurowm.GameCore;

public class MyBonusAnimation : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance whose Awake ran.
    /// </summary>
    public static MyBonusAnimation main;

    public enum Mode
    {
        Boom,
        Airstrike
    }

    [SerializeField]
    MyBlockRandomAni boomAni;

    GameObject boomGo;

    void Awake()
    {
        main = this;
        boomGo = boomAni.gameObject;
    }

    public void Shot(Mode m)
    {
        switch (m)
        {
            case Mode.Boom:
                if (!boomGo.activeSelf)
                    boomGo.SetActive(true);
                boomAni.SetState(MyRandomAniBase.StateType.Hit);
                break;
            case Mode.Airstrike:
                if (!boomGo.activeSelf)
                    boomGo.SetActive(true);
                boomAni.SetState(MyRandomAniBase.StateType.Heal);
                break;
        }
    }

    public void Show(Mode m)
    {
        Project.onMySessionQuit.AddListener(Hide);
        switch (m)
        {
            case Mode.Boom:
                boomGo.SetActive(true);
                break;
            case Mode.Airstrike:
                boomGo.SetActive(true);
                break;
        }
    }

    public void Hide()
    {
        boomGo.SetActive(false);
    }

    private void OnDisable()
    {
        Hide();
    }

}
