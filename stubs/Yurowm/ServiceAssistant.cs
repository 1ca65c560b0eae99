// Stand-in for the match-3 framework's ServiceAssistant (Google Play services, the app store page):
// Google Play sign-in is out of reach, so the player stays signed out unless the Google Play stand-in
// signs the player in (AN_Games.signedIn); the store page is opened by URL.
using SA.Android.GMS.Games;
using UnityEngine;

namespace Yurowm.GameCore {
    public class ServiceAssistant : MonoBehaviourAssistant<ServiceAssistant> {
        public string appStoreUrl = "https://play.google.com/store/apps/details?id=com.example.match3";

        public bool IsGoogleSignIn { get { return AN_Games.signedIn; } }

        public void GooglePlayLogin() {
            Debug.Log("Google Play sign-in: not signed in (service out of reach)");
        }

        public void OpenAppStore() {
            Debug.Log("ServiceAssistant: opening the app store page");
            Application.OpenURL(appStoreUrl);
        }
    }
}
