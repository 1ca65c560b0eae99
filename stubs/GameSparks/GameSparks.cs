// Stand-in for the GameSparks SDK (the game's server, not rebuilt). A request answers with an error,
// as when the server is out of reach, unless GS.RepliesFile names a replies file: plain JSON
// { "<eventKey or leaderboard short code>": <reply> }, where the reply of a LogEventRequest is its
// scriptData object and the reply of a LeaderboardDataRequest is its data array of entries. A kind
// missing from the file is answered as the server answers an unknown one. Callbacks run inside Send.
// Each request is written to the log with its attributes. The server's messages to the player are
// the file's "ScriptMessage" list, each { "extCode": "<short code>", "data": {...} }: they reach
// ScriptMessage.Listener once a run, after the first request that the server answers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core {
    public static class GS {
        // Path of the replies file: the player sets it from its settings, tests set it directly.
        public static string RepliesFile;

        // The response body of a request of the given kind: bodyField holds the reply, or error holds
        // why there is none. The file is read at each request, so a new reply takes effect at once.
        internal static GSData Answer(string responseClass, string kindField, string kind, string bodyField) {
            var body = new GSData();
            body.BaseData["@class"] = responseClass;
            body.BaseData[kindField] = kind;
            JObject replies = ReadReplies();
            JToken reply = null;
            if (replies == null)
                body.BaseData["error"] = Error("error", "timeout");
            else if (kind == null || !replies.TryGetValue(kind, out reply))
                body.BaseData["error"] = Error(kindField, "INVALID");
            else
                body.BaseData[bodyField] = GSData.ToObject(reply);
            return body;
        }

        static bool messagesSent;

        static GS() {
            UnityEngine.EngineLoop.onReset += () => messagesSent = false;
        }

        // Hands the server's messages to ScriptMessage.Listener, once a run and only when the server
        // answers (the replies file is there).
        internal static void SendMessages() {
            JObject replies = ReadReplies();
            if (messagesSent || replies == null) return;
            messagesSent = true;
            foreach (JToken message in replies["ScriptMessage"] ?? new JArray())
                GameSparks.Api.Messages.ScriptMessage.Listener?.Invoke(new GameSparks.Api.Messages.ScriptMessage((GSData) GSData.ToObject(message)));
        }

        static GSData Error(string key, string value) {
            var error = new GSData();
            error.BaseData[key] = value;
            return error;
        }

        static JObject ReadReplies() {
            if (string.IsNullOrEmpty(RepliesFile) || !File.Exists(RepliesFile))
                return null;
            try {
                var reader = new JsonTextReader(new StringReader(File.ReadAllText(RepliesFile))) { DateParseHandling = DateParseHandling.None };
                return JObject.Load(reader);
            } catch (JsonException e) {
                UnityEngine.Debug.LogError("GameSparks replies file " + RepliesFile + ": " + e.Message);
                return null;
            }
        }
    }

    // A JSON object: nested objects are GSData, arrays are List<object>, whole numbers are long.
    public class GSData {
        readonly IDictionary<string, object> data;

        public GSData() : this(new Dictionary<string, object>()) { }

        public GSData(IDictionary<string, object> data) {
            this.data = data;
        }

        public IDictionary<string, object> BaseData => data;

        public string JSON => ToToken(this).ToString(Formatting.None);

        public static GSData Parse(string json) {
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return ToObject(JToken.ReadFrom(reader)) as GSData;
        }

        object Get(string name) {
            object value;
            return name != null && data.TryGetValue(name, out value) ? value : null;
        }

        // A string as it is; any other value as its JSON text.
        public string GetString(string name) {
            object value = Get(name);
            if (value == null) return null;
            return value as string ?? ToToken(value).ToString(Formatting.None);
        }

        public long? GetLong(string name) {
            return ToLong(Get(name));
        }

        public int? GetInt(string name) {
            long? value = GetLong(name);
            return value.HasValue ? (int) value.Value : (int?) null;
        }

        public bool? GetBoolean(string name) {
            object value = Get(name);
            return value is bool ? (bool) value : (bool?) null;
        }

        public GSData GetGSData(string name) {
            return Get(name) as GSData;
        }

        public List<GSData> GetGSDataList(string name) {
            var list = Get(name) as List<object>;
            return list?.OfType<GSData>().ToList();
        }

        public List<long> GetLongList(string name) {
            var list = Get(name) as List<object>;
            return list?.Select(ToLong).Where(x => x.HasValue).Select(x => x.Value).ToList();
        }

        static long? ToLong(object value) {
            if (value is long) return (long) value;
            if (value is double) return (long) (double) value;
            long parsed;
            if (value is string && long.TryParse((string) value, out parsed)) return parsed;
            return null;
        }

        internal static object ToObject(JToken token) {
            switch (token.Type) {
                case JTokenType.Object:
                    var data = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject) token).Properties())
                        data[property.Name] = ToObject(property.Value);
                    return new GSData(data);
                case JTokenType.Array:
                    return token.Select(ToObject).ToList();
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        static JToken ToToken(object value) {
            if (value == null) return JValue.CreateNull();
            var gsData = value as GSData;
            if (gsData != null) {
                var obj = new JObject();
                foreach (var pair in gsData.data) obj[pair.Key] = ToToken(pair.Value);
                return obj;
            }
            if (value is string) return new JValue(value);
            var list = value as IEnumerable;
            if (list != null) return new JArray(list.Cast<object>().Select(ToToken));
            return new JValue(value);
        }
    }

    public class GSTypedResponse {
        protected readonly GSData response;

        public GSTypedResponse(GSData response) {
            this.response = response;
        }

        public IDictionary<string, object> JSONData => response.BaseData;
        public string JSONString => response.JSON;
        public GSData BaseData => response;
        public GSData Errors => response.GetGSData("error");
        public bool HasErrors => Errors != null;
        // The server's script data; empty when it sent none (as in an error response).
        public GSData ScriptData => response.GetGSData("scriptData") ?? new GSData();
    }
}

namespace GameSparks.Api.Responses {
    public class LogEventResponse : GSTypedResponse {
        public LogEventResponse(GSData response) : base(response) { }
    }

    public class LeaderboardDataResponse : GSTypedResponse {
        public LeaderboardDataResponse(GSData response) : base(response) { }

        public List<_LeaderboardData> Data =>
            (response.GetGSDataList("data") ?? new List<GSData>()).Select(x => new _LeaderboardData(x)).ToList();

        public class _LeaderboardData : GSTypedResponse {
            public _LeaderboardData(GSData data) : base(data) { }

            public long? Rank => response.GetLong("rank");
            public string UserName => response.GetString("userName");
        }
    }
}

namespace GameSparks.Api.Messages {
    // A message that the server sends to the player: its short code and data.
    public class ScriptMessage : GSTypedResponse {
        public static Action<ScriptMessage> Listener;

        public ScriptMessage(GSData message) : base(message) { }

        public string ExtCode => response.GetString("extCode");
        public GSData Data => response.GetGSData("data");
    }
}

namespace GameSparks.Api.Requests {
    public class LogEventRequest {
        string eventKey;

        public LogEventRequest SetEventKey(string eventKey) {
            this.eventKey = eventKey;
            return this;
        }

        readonly List<string> attributes = new List<string>();

        // The replies are kept per event key, so an attribute does not change the answer; it is logged.
        public LogEventRequest SetEventAttribute(string key, string value) {
            attributes.Add(key + "=" + value);
            return this;
        }

        public void Send(Action<LogEventResponse> callback) {
            UnityEngine.Debug.Log("GameSparks LogEventRequest " + eventKey + " " + string.Join(" ", attributes));
            callback?.Invoke(new LogEventResponse(GS.Answer(".LogEventResponse", "eventKey", eventKey, "scriptData")));
            GS.SendMessages();
        }
    }

    public class LeaderboardDataRequest {
        string leaderboardShortCode;
        long entryCount;

        public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode) {
            this.leaderboardShortCode = leaderboardShortCode;
            return this;
        }

        public LeaderboardDataRequest SetEntryCount(long entryCount) {
            this.entryCount = entryCount;
            return this;
        }

        // The first entryCount entries of the board.
        public void Send(Action<LeaderboardDataResponse> callback) {
            UnityEngine.Debug.Log("GameSparks LeaderboardDataRequest " + leaderboardShortCode);
            GSData body = GS.Answer(".LeaderboardDataResponse", "leaderboardShortCode", leaderboardShortCode, "data");
            var entries = body.BaseData.ContainsKey("data") ? body.BaseData["data"] as List<object> : null;
            if (entries != null && entryCount > 0 && entries.Count > entryCount)
                body.BaseData["data"] = entries.Take((int) entryCount).ToList();
            callback?.Invoke(new LeaderboardDataResponse(body));
            GS.SendMessages();
        }
    }
}
