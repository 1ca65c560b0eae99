// Replacement for SimpleJSON: JSON.Parse and the nodes that the scripts read, handed on to
// Newtonsoft.Json. A missing key reads as null.
using Newtonsoft.Json.Linq;

namespace SimpleJSON {
    public static class JSON {
        public static JSONNode Parse(string text) { return JSONNode.Wrap(JToken.Parse(text)); }
    }

    public class JSONNode {
        protected readonly JToken token;

        protected JSONNode(JToken token) { this.token = token; }

        internal static JSONNode Wrap(JToken token) {
            if (token == null || token.Type == JTokenType.Null) return null;
            return token is JArray ? new JSONArray(token) : new JSONNode(token);
        }

        /// <summary>
        /// A missing key gives null here. SimpleJSON returns a lazy node that equals null.
        /// </summary>
        public JSONNode this[string key] { get { return token is JObject o ? Wrap(o[key]) : null; } }

        public string Value { get { return token is JValue v ? v.ToString() : token.ToString(); } }

        public JSONArray AsArray { get { return this as JSONArray; } }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
    }

    public class JSONArray : JSONNode {
        internal JSONArray(JToken token) : base(token) { }

        public int Count { get { return ((JArray) token).Count; } }

        public JSONNode this[int index] { get { return Wrap(token[index]); } }
    }
}
