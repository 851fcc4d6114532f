// Stands in for SimpleJSON (the community JSON reader): JSON.Parse and JSONNode's indexers, Value and Count,
// with the parsing handed on to Newtonsoft.Json. As in SimpleJSON, a missing key or index gives a node
// whose Value is "" (never null).
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        private readonly JToken _token;

        internal JSONNode(JToken token) => _token = token;

        public JSONNode this[string aKey] => new JSONNode((_token as JObject)?[aKey]);

        public JSONNode this[int aIndex] => new JSONNode(_token switch
        {
            JArray array when aIndex >= 0 && aIndex < array.Count => array[aIndex],
            JObject obj when aIndex >= 0 && aIndex < obj.Count => obj.Properties().ElementAt(aIndex).Value,
            _ => null,
        });

        public int Count => _token is JArray array ? array.Count : _token is JObject obj ? obj.Count : 0;

        public string Value => _token switch
        {
            JValue { Type: JTokenType.String } v => (string)v.Value,
            JValue { Type: JTokenType.Boolean } v => (bool)v.Value ? "true" : "false",
            JValue { Type: JTokenType.Null } => "null",
            JValue v => System.Convert.ToString(v.Value, CultureInfo.InvariantCulture),
            _ => "",
        };
    }
}
