// Stand-in for the Facebook SDK for Unity (Facebook.Unity), which can't be reached here: Init works,
// log-in comes back cancelled (the player stays a guest), Graph API calls and app requests answer with
// an error, unless FB.RepliesFile names a replies file and the player is signed in: plain JSON
// { "<query's path>": <reply> }, where the path is the query without its "?..." part (/me/friends, or a
// request's id for its DELETE). A path missing from the file answers with the error; a request deleted
// is left out of the lists that follow; with the file, an app request of a signed-in player is sent.
// Callbacks run at once, inside the call.
// The player's setting (GAME_FACEBOOK) or a test may sign the player in (signedIn): then the player is
// logged in from the start, until LogOut.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity {
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IAppRequestResult {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB {
        const string unreachable = "Facebook can't be reached";

        public static bool IsInitialized { get; private set; }
        public static bool signedIn;
        // Path of the replies file: the player sets it from its settings (GAME_FACEBOOK_REPLIES).
        public static string RepliesFile;

        public static bool IsLoggedIn { get { return signedIn; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
            Debug.Log("Facebook log-in: cancelled (Facebook can't be reached), the player stays a guest");
            if (callback != null) callback(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
        }

        public static void LogOut() { signedIn = false; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) {
            JObject replies = ReadReplies();
            JToken reply = null;
            string path = query.Split('?')[0];
            if (!signedIn || replies == null || !replies.TryGetValue(path, out reply)) {
                Debug.Log("Facebook API " + method + " " + query + ": " + unreachable);
                if (callback != null) callback(new Result { Error = unreachable, RawResult = "" });
                return;
            }
            Debug.Log("Facebook API " + method + " " + query);
            // A deleted request (a gift taken) is gone from the lists that follow.
            if (method == HttpMethod.DELETE) deleted.Add(path);
            if ((reply as JObject)?["data"] is JArray list) foreach (JToken item in list.ToList()) if (deleted.Contains((string) item["id"])) item.Remove();
            if (callback != null) callback(new Result { RawResult = reply.ToString() });
        }

        static readonly HashSet<string> deleted = new HashSet<string>();

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null) {
            if (!signedIn || ReadReplies() == null) {
                Debug.Log("Facebook app request \"" + title + "\": " + unreachable);
                if (callback != null) callback(new Result { Error = unreachable, RawResult = "" });
                return;
            }
            Debug.Log("Facebook app request \"" + title + "\" data=" + data + " to=" + string.Join(",", to ?? new string[0]));
            if (callback != null) callback(new Result { RawResult = new JObject { ["to"] = new JArray(to ?? new string[0]) }.ToString() });
        }

        // The file is read at each call, so a new reply takes effect at once.
        static JObject ReadReplies() {
            return string.IsNullOrEmpty(RepliesFile) || !File.Exists(RepliesFile) ? null : JObject.Parse(File.ReadAllText(RepliesFile));
        }
    }
}
