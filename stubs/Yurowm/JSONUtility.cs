// Replacement for the match-3 framework's JSONUtility, through Newtonsoft.Json: objects become
// Dictionary<string, object>, arrays List<object>, whole numbers long, other numbers double.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Yurowm.GameCore {
    public static class JSONUtility {
        public static object Deserialize(string json) {
            var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return ToObject(JToken.ReadFrom(reader));
        }

        public static string Serialize(object value) { return JsonConvert.SerializeObject(value); }

        static object ToObject(JToken token) {
            switch (token.Type) {
                case JTokenType.Object: return ((JObject) token).Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JTokenType.Array: return token.Select(ToObject).ToList();
                case JTokenType.Integer: return token.Value<long>();
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Boolean: return token.Value<bool>();
                case JTokenType.Null: return null;
                default: return token.Value<string>();
            }
        }
    }
}
