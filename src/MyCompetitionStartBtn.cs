/*
 * Routes a click on its button to the start action of the competition mode chosen in the
 * inspector. Daily, Division and TreasureHunter first check that their event has not expired and
 * that true time is known, and otherwise show the expired popup. Division also needs a life before
 * a session starts.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

[RequireComponent(typeof(Button))]
public class MyCompetitionStartBtn : MonoBehaviour
{
    public Mode mode;
    [HideInInspector] public Button button;

    private void Awake()
    {
        // Cached in Awake so that Start can add the listener.
        button = GetComponent<Button>();
    }
    private void Start()
    {
        button.onClick.AddListener(() =>
        {
            // Clicks are ignored while a panel animation is running or the previous page is
            // protected.
            if (CPanel.uiAnimation > 0 || UIAssistant.ProtectPreviousPage) return;
            switch (mode)
            {
                case Mode.Daily:
                    if (DailyMissionManager.main.isExpired || !TrueTime.IsKnown)
                    {
                        UIAssistant.main.ShowPage("ExpiredPopup");
                        break;
                    }
                    DailyMissionManager.main.StartBtn();
                    break;
                case Mode.Division:
                    if (LeagueDivisionManager.main.isExpired || !TrueTime.IsKnown)
                    {
                        UIAssistant.main.ShowPage("ExpiredPopup");
                        break;
                    }
                    if (!CurrentUser.main.lifeSystem.HasLife())
                    {
                        UIAssistant.main.ShowPage("NotEnoughLifes");
                        break;
                    }
                    SessionAssistant.main.StartSession();
                    break;
                case Mode.TreasureHunter:
                    if (TreasureHunterManager.main.isExpired || !TrueTime.IsKnown)
                    {
                        UIAssistant.main.ShowPage("ExpiredPopup");
                        break;
                    }
                    TreasureHunterManager.main.StartBtn();
                    break;
                // Squard has no expiry or time check before its start.
                case Mode.Squard:
                    SquadManager.main.StartBtn();
                    break;
            }
        });
    }

    public enum Mode
    {
        Daily,
        Division,
        TreasureHunter,
        Squard,
    }
}
