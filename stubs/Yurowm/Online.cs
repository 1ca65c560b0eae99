// Replacement for the match-3 framework's Online: the internet state (from
// Application.internetReachability), the Facebook log-in through the Facebook SDK stand-in (which
// comes back cancelled, so the player stays a guest), the friends and their avatars it would bring
// (the players are the player and those friends), and saving the profile. Every change of mode, and a
// log-in asked for while online, raises ItemCounter.refresh; the first time the mode is Online pays the
// log-in reward.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Online : MonoBehaviourAssistant<Online> {
        public enum InternetConnection { Checing, Connected, Disconnected }

        // Profile value: "1" when the player logged in before, so the next start logs in by itself.
        public static string AutoLoginSaveKey = "AutoLogin";

        public float internetCheckInterval = 5f;
        // The Facebook log-in's reward, which the framework does not name: a plain one of this many coins.
        public int loginRewardCoins = 100;

        public InternetConnection internetConnection = InternetConnection.Checing;
        public FacebookMode mode { get; private set; } = FacebookMode.Off;

        public List<User> FriendList = new List<User>();
        public IEnumerable<User> players { get { return new User[] { CurrentUser.main }.Concat(FriendList); } }

        public event Action<string, Sprite> onAvatarDownloaded = delegate { };

        void Awake() {
            mode = FacebookMode.Disabled;
            FB.Init(() => SetMode(FB.IsLoggedIn ? FacebookMode.Online : FacebookMode.Off));
        }

        IEnumerator Start() {
            while (true) {
                CheckInternet();
                yield return new WaitForSecondsRealtime(internetCheckInterval);
            }
        }

        void CheckInternet() {
            internetConnection = Application.internetReachability == NetworkReachability.NotReachable
                ? InternetConnection.Disconnected : InternetConnection.Connected;
            if (internetConnection != InternetConnection.Connected && mode == FacebookMode.Online)
                SetMode(FacebookMode.Offline);
        }

        void SetMode(FacebookMode m) {
            mode = m;
            // Paid once: ItemID.rewardFBlogin set hides the log-in hint (LoginRewardInfoBox).
            if (mode == FacebookMode.Online && CurrentUser.main[ItemID.rewardFBlogin] == 0) {
                CurrentUser.main[ItemID.rewardFBlogin] = 1;
                CurrentUser.main[ItemID.coin] += loginRewardCoins;
                CurrentUser.main.Save();
            }
            ItemCounter.RefreshAll();
        }

        public bool IsOnline() {
            CheckInternet();
            return mode == FacebookMode.Online;
        }

        // byPlayer: the player asked for it (not the log-in at start).
        public void Login(bool byPlayer) {
            if (mode == FacebookMode.Online) SetMode(mode);
            if (mode == FacebookMode.Processing || mode == FacebookMode.Online) return;
            CheckInternet();
            if (internetConnection != InternetConnection.Connected) {
                Debug.Log("Facebook log-in: no internet connection");
                SetMode(FacebookMode.Offline);
                return;
            }
            SetMode(FacebookMode.Processing);
            if (!FB.IsInitialized) FB.Init();
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLogin);
        }

        void OnLogin(ILoginResult result) {
            if (result == null || result.Cancelled || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn) {
                Debug.Log("Facebook log-in failed: " + (result == null ? "no answer" : result.Cancelled ? "cancelled" : result.Error));
                CurrentUser.main[AutoLoginSaveKey] = "";
                CurrentUser.main.Save();
                SetMode(FacebookMode.Off);
                return;
            }
            CurrentUser.main[AutoLoginSaveKey] = "1";
            CurrentUser.main.Save();
            SetMode(FacebookMode.Online);
        }

        public void Logout() {
            FB.LogOut();
            FriendList.Clear();
            CurrentUser.main[AutoLoginSaveKey] = "";
            CurrentUser.main.Save();
            SetMode(FacebookMode.Off);
        }

        // Asks a player who is not online whether to log in, and logs in on yes.
        public IEnumerator OfflineQuestion() {
            if (mode == FacebookMode.Online || !Question.main) yield break;
            LocalizationAssistant texts = LocalizationAssistant.main;
            Question.main.Ask(texts["online/offline/title"], texts["online/offline/description"],
                texts["online/offline/login"], texts["online/offline/later"]);
            while (Question.main.Wait()) yield return null;
            if (Question.main.GetResult() != 0) yield break;
            Login(true);
            while (mode == FacebookMode.Processing) yield return null;
        }

        // The profile is kept on this device; with no server to send it to, saving is local.
        public void Save() {
            CurrentUser.main.Save();
        }

        // Avatars come from Facebook, which is never logged in here: none is at hand, so the order
        // waits on onAvatarDownloaded, which no download raises.
        public Sprite GetOrOrderAvatar(string id, Action<string, Sprite> callback) {
            if (callback != null) onAvatarDownloaded += callback;
            return null;
        }
    }
}
