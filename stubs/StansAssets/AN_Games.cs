// Stand-in for Stan's Assets' Android Native Pro, Google Play games part (SA.Android.GMS.Games,
// SA.Android.App, SA.Android.Content): Google Play can't be reached, so the player is not signed in.
// The player's setting (GAME_GOOGLE_PLAY) may sign the player in (signedIn); then unlocks, increments
// and the achievements list are written to the log.
using System;
using UnityEngine;

namespace SA.Android.Content {
    public class AN_Intent {
        public readonly string action;

        public AN_Intent(string action) { this.action = action; }
    }
}

namespace SA.Android.App {
    public class AN_ProxyActivity {
        public void StartActivityForResult(SA.Android.Content.AN_Intent intent, Action<AN_ActivityResult> callback) {
            Debug.Log("Android: activity " + intent.action + " shown");
            callback(new AN_ActivityResult());
        }

        public void Finish() { }
    }

    public class AN_ActivityResult { }
}

namespace SA.Android.GMS.Games {
    public class SA_Error {
        public string FullMessage { get; set; }
    }

    public class AN_IntentResult {
        public bool IsSucceeded { get { return Error == null; } }
        public SA.Android.Content.AN_Intent Intent { get; set; }
        public SA_Error Error { get; set; }
    }

    public class AN_AchievementsClient {
        public void GetAchievementsIntent(Action<AN_IntentResult> callback) {
            callback(AN_Games.signedIn ? new AN_IntentResult { Intent = new SA.Android.Content.AN_Intent("achievements") }
                : new AN_IntentResult { Error = new SA_Error { FullMessage = "not signed in to Google Play" } });
        }

        public void Unlock(string achievementId) { Debug.Log("Google Play: achievement " + achievementId + " unlocked"); }

        public void Increment(string achievementId, int numSteps) { Debug.Log("Google Play: achievement " + achievementId + " +" + numSteps); }
    }

    public static class AN_Games {
        public static bool signedIn;

        public static AN_AchievementsClient GetAchievementsClient() { return new AN_AchievementsClient(); }
    }
}
