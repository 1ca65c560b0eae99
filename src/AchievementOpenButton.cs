/*
 * Button handler that opens the Google Play achievements screen when the player is signed in, and
 * otherwise starts the Google Play login instead.
 */
using Newtonsoft.Json.Linq;
using SA.Android.App;
using SA.Android.Content;
using SA.Android.GMS.Games;
using UnityEngine;
using UnityEngine.UI;

public class AchievementOpenButton : MonoBehaviour
{
    [SerializeField] private Button btn;
    
    void Start()
    {
        // Sign-in is checked at each click rather than once in Start.
        btn.onClick.AddListener(() => 
        {         
            if (ServiceAssistant.main.IsGoogleSignIn)
            {
                AchievementsAssistant.main.OpenAchievement();
                Debug.Log("AchievementOpenButton       ServiceAssistant.main.IsGoogleLogIn == true    ");
            }
            else
            {
                Debug.Log("AchievementOpenButton      ServiceAssistant.main.IsGoogleLogIn == false  ");
                ServiceAssistant.main.GooglePlayLogin();
            }
          
        });
    }

}
