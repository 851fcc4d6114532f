// Stands in for the Facebook SDK for Unity (Facebook.Unity): a plain local sign-in and Graph API. The user, the
// friends and the app requests waiting for the user come from <data folder>/facebook.json, first copied from the
// settings file Facebook/facebook.json beside the program; logging in and out, requests sent and requests deleted
// are written back to the data folder's copy. Callbacks are called at once. Only a test's own code may set
// FB.CancelRequests: the user then closes the app request dialog without sending.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod { GET, POST, DELETE }

    public sealed class FBResult
    {
        public string Error { get; internal set; }
        public bool Cancelled { get; internal set; }
        // The Graph answer as the SDK's JSON reader gives it: objects are Dictionary<string, object>, arrays List<object>.
        public Dictionary<string, object> ResultDictionary { get; internal set; }
    }

    public sealed class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    public static class FB
    {
        static JObject _data;
        static string _file;

        public static bool IsInitialized => _data != null;
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static bool CancelRequests;

        public static void Init(InitDelegate onInitComplete)
        {
            _file = Path.Combine(UnityEngine.Application.persistentDataPath, "facebook.json");
            string file = File.Exists(_file) ? _file : Path.Combine(AppContext.BaseDirectory, "Facebook", "facebook.json");
            using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
                _data = JObject.Load(reader);
            SetToken();
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate callback)
        {
            // Login succeeds at once with no dialog, and the permissions only go to the log. The
            // SDK instead shows a login dialog that the user can cancel.
            _data["loggedIn"] = true;
            Save();
            SetToken();
            Console.Error.WriteLine("[Facebook] logged in as " + _data["user"]["name"] + " (" + string.Join(",", permissions) + ")");
            callback(new FBResult());
        }

        public static void LogOut()
        {
            _data["loggedIn"] = false;
            Save();
            SetToken();
            Console.Error.WriteLine("[Facebook] logged out");
        }

        // Graph queries: "/me", "/me/friends", "/me/apprequests" (GET) and "/<request id>" (DELETE).
        public static void API(string query, HttpMethod method, FacebookDelegate callback)
        {
            if (!IsLoggedIn) { callback(new FBResult { Error = "Not logged in" }); return; }
            string path = query.Split('?')[0].Trim('/');
            JToken answer;
            if (method == HttpMethod.DELETE)
            {
                JToken request = Requests.FirstOrDefault(r => (string)r["id"] == path);
                request?.Remove();
                Save();
                answer = new JObject { ["success"] = request != null };
            }
            else if (path == "me")
                answer = new JObject { ["id"] = _data["user"]["id"], ["name"] = _data["user"]["name"] };
            else if (path == "me/friends")
                answer = new JObject { ["data"] = new JArray(_data["friends"].Select(f => new JObject {
                    ["id"] = f["id"], ["name"] = f["name"],
                    ["picture"] = new JObject { ["data"] = new JObject { ["url"] = f["picture"] ?? "", ["is_silhouette"] = string.IsNullOrEmpty((string)f["picture"]) } } })) };
            else if (path == "me/apprequests")
                answer = new JObject { ["data"] = new JArray(Requests.Select(r => new JObject {
                    ["id"] = r["id"], ["data"] = r["data"], ["created_time"] = r["created_time"],
                    ["from"] = _data["friends"].FirstOrDefault(f => (string)f["id"] == (string)r["from"])?.DeepClone() ?? new JObject { ["id"] = r["from"], ["name"] = "" } })) };
            else { callback(new FBResult { Error = "Unknown query " + query }); return; }
            callback(new FBResult { ResultDictionary = (Dictionary<string, object>)ToObject(answer) });
        }

        // Sends an app request to each friend in "to"; the requests are recorded under "sent".
        public static void AppRequest(string message, IEnumerable<string> to, string data, string title, FacebookDelegate callback)
        {
            if (!IsLoggedIn) { callback(new FBResult { Error = "Not logged in" }); return; }
            if (CancelRequests) { callback(new FBResult { Cancelled = true }); return; }
            if (_data["sent"] is not JArray sent) _data["sent"] = sent = new JArray();
            string request = "request" + DateTime.UtcNow.Ticks;
            foreach (string id in to)
                sent.Add(new JObject { ["id"] = request, ["to"] = id, ["data"] = data, ["message"] = message, ["created_time"] = DateTime.UtcNow.ToString("o") });
            Save();
            Console.Error.WriteLine("[Facebook] app request \"" + title + "\" (" + data + ") to " + string.Join(",", to));
            callback(new FBResult { ResultDictionary = new Dictionary<string, object> { ["request"] = request, ["to"] = to.ToList<object>() } });
        }

        static IEnumerable<JToken> Requests => (_data["requests"] as JArray ?? new JArray()).ToList();

        static void SetToken() =>
            AccessToken.CurrentAccessToken = (bool?)_data["loggedIn"] == true
                ? new AccessToken { UserId = (string)_data["user"]["id"], TokenString = "local-token-" + _data["user"]["id"] } : null;

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, _data.ToString(Formatting.Indented));
        }

        static object ToObject(JToken token) => token switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => ToObject(p.Value)),
            JArray a => a.Select(ToObject).ToList(),
            JValue v => v.Value,
            _ => null
        };
    }
}
