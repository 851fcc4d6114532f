// Stands in for Firebase Realtime Database (Firebase.Database): a small working database, one JSON tree kept in
// a file. The database is the cloud: one file for all the data folders (devices) of this machine, in the folder
// the setting FirebaseDatabase.Folder names (default <temp>/piggy-royale-firebase; tests give it a folder of their
// own). The server's own data (Public) always comes from stubs/Firebase/database.json.
// Stored as Firebase stores it: arrays become objects keyed "0", "1", ..., nulls and empty objects vanish, and
// array-like objects read back as arrays. Tasks come back already completed; child-changed events are raised
// right after a write.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        private static FirebaseDatabase _default;
        private readonly string _file;
        private readonly JObject _root;
        private readonly Dictionary<string, EventHandler<ChildChangedEventArgs>> _childChanged = new();

        static FirebaseDatabase() => UnityEngine.EngineHost.Resetting += () => _default = null;

        // The folder of the database file, shared by all the data folders of this machine.
        public static string Folder = Path.Combine(Path.GetTempPath(), "piggy-royale-firebase");

        public static FirebaseDatabase DefaultInstance
        {
            get
            {
                string file = Path.Combine(Folder, "firebase_database.json");
                if (_default == null || _default._file != file) _default = new FirebaseDatabase(file);
                return _default;
            }
        }

        public DatabaseReference RootReference => new DatabaseReference(this, "");

        private FirebaseDatabase(string file)
        {
            _file = file;
            string seed = Path.Combine(UnityEngine.EngineHost.ProjectRoot, "stubs", "Firebase", "database.json");
            _root = (File.Exists(file) ? Normalize(Parse(File.ReadAllText(file))) as JObject : null) ?? new JObject();
            if (File.Exists(seed))
                foreach (JProperty node in ((JObject)Normalize(Parse(File.ReadAllText(seed)))).Properties()) _root[node.Name] = node.Value;
        }

        internal static JToken Parse(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        internal static string[] Keys(string path) => path.Split('/', StringSplitOptions.RemoveEmptyEntries);

        internal JToken Get(string path)
        {
            JToken node = _root;
            foreach (string key in Keys(path)) node = (node as JObject)?[key];
            return node;
        }

        internal void Write(string path, IEnumerable<KeyValuePair<string, JToken>> values)
        {
            Dictionary<string, JObject> before = _childChanged.Keys.ToDictionary(p => p, p => Get(p)?.DeepClone() as JObject);
            foreach (KeyValuePair<string, JToken> value in values)
                Put(_root, Keys(path + "/" + value.Key), 0, Normalize(value.Value));
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file + ".new", ToJson(_root).ToString(Formatting.Indented));
            File.Move(_file + ".new", _file, true);      // the other players of this machine never read half a file

            foreach (KeyValuePair<string, JObject> old in before)
            {
                if (old.Value == null || Get(old.Key) is not JObject now) continue;
                foreach (JProperty child in old.Value.Properties())
                {
                    JToken changed = now[child.Name];
                    if (changed != null && !JToken.DeepEquals(changed, child.Value) && _childChanged.TryGetValue(old.Key, out var handler))
                        handler(new DatabaseReference(this, old.Key), new ChildChangedEventArgs());
                }
            }
        }

        internal void AddChildChanged(string path, EventHandler<ChildChangedEventArgs> handler)
        {
            _childChanged.TryGetValue(path, out var handlers);
            _childChanged[path] = handlers + handler;
        }

        internal void RemoveChildChanged(string path, EventHandler<ChildChangedEventArgs> handler)
        {
            if (!_childChanged.TryGetValue(path, out var handlers)) return;
            handlers -= handler;
            if (handlers == null) _childChanged.Remove(path);
            else _childChanged[path] = handlers;
        }

        // Sets (or, for null, removes) the value at keys[i..] under node; drops objects left empty.
        private static void Put(JObject node, string[] keys, int i, JToken value)
        {
            string key = keys[i];
            if (i == keys.Length - 1)
            {
                if (value == null) node.Remove(key);
                else node[key] = value;
                return;
            }
            if (node[key] is not JObject child)
            {
                if (value == null) return;
                node[key] = child = new JObject();
            }
            Put(child, keys, i + 1, value);
            if (!child.HasValues) node.Remove(key);
        }

        // To the stored form: arrays as index-keyed objects, no nulls, no empty objects.
        private static JToken Normalize(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            if (token is JValue) return token.DeepClone();
            JObject result = new JObject();
            if (token is JArray array)
                for (int i = 0; i < array.Count; i++) Add(result, i.ToString(), array[i]);
            else
                foreach (JProperty property in ((JObject)token).Properties()) Add(result, property.Name, property.Value);
            return result.HasValues ? result : null;

            static void Add(JObject to, string key, JToken value)
            {
                JToken normalized = Normalize(value);
                if (normalized != null) to[key] = normalized;
            }
        }

        // Firebase's rule: an object whose keys are all indexes, at least half of 0..max present, reads as an array.
        internal static JToken ToJson(JToken token)
        {
            if (token is not JObject obj) return token;
            List<int> indexes = obj.Properties().Select(p => int.TryParse(p.Name, out int i) && i >= 0 && i.ToString() == p.Name ? i : -1).ToList();
            if (indexes.Count > 0 && !indexes.Contains(-1) && indexes.Max() < 2 * indexes.Count)
            {
                JArray array = new JArray();
                for (int i = 0; i <= indexes.Max(); i++) array.Add(obj[i.ToString()] is JToken item ? ToJson(item) : JValue.CreateNull());
                return array;
            }
            JObject result = new JObject();
            foreach (JProperty property in obj.Properties()) result[property.Name] = ToJson(property.Value);
            return result;
        }
    }

    public class Query
    {
        internal readonly FirebaseDatabase _database;
        internal readonly string _path;

        internal Query(FirebaseDatabase database, string path)
        {
            _database = database;
            _path = path;
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add => _database.AddChildChanged(_path, value);
            remove => _database.RemoveChildChanged(_path, value);
        }

        public Task<DataSnapshot> GetValueAsync() => Task.FromResult(new DataSnapshot(_database.Get(_path)?.DeepClone()));
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(FirebaseDatabase database, string path) : base(database, path) { }

        public DatabaseReference Child(string pathString) =>
            new DatabaseReference(_database, string.Join("/", FirebaseDatabase.Keys(_path + "/" + pathString)));

        public Task SetRawJsonValueAsync(string json)
        {
            _database.Write(_path, new[] { new KeyValuePair<string, JToken>("", FirebaseDatabase.Parse(json)) });
            return Task.CompletedTask;
        }

        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            _database.Write(_path, update.Select(u => new KeyValuePair<string, JToken>(u.Key, u.Value == null ? null : JToken.FromObject(u.Value))).ToList());
            return Task.CompletedTask;
        }
    }

    public sealed class DataSnapshot
    {
        private readonly JToken _data;

        internal DataSnapshot(JToken data) => _data = data;

        // As Unity's SDK gives it: Dictionary<string, object>, List<object>, long, double, bool, string; null when absent.
        public object Value => ToValue(FirebaseDatabase.ToJson(_data));

        public string GetRawJsonValue() => _data == null ? null : FirebaseDatabase.ToJson(_data).ToString(Formatting.None);

        private static object ToValue(JToken token) => token switch
        {
            null => null,
            JObject obj => obj.Properties().ToDictionary(p => p.Name, p => ToValue(p.Value)),
            JArray array => array.Select(ToValue).ToList(),
            JValue { Type: JTokenType.Integer } v => Convert.ToInt64(v.Value),
            JValue { Type: JTokenType.Float } v => Convert.ToDouble(v.Value),
            _ => ((JValue)token).Value,
        };
    }

    public sealed class ChildChangedEventArgs : EventArgs { }
}
