// Stands in for Unity's WWW (a real HTTP GET, or a local file), JsonUtility (Unity's field rules on Newtonsoft.Json)
// and AndroidJavaClass (a device stand-in that records and prints the calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    // The download runs on a worker thread; the first check of isDone (a coroutine's next frame) waits for it,
    // so a download always finishes one frame later, whatever the network speed.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<(byte[] bytes, string error)> _task;
        Texture2D _texture;

        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            if (!url.Contains("://") || url.StartsWith("file://"))
            {
                string path = url.StartsWith("file://") ? url.Substring(7) : url;
                _task = Task.FromResult(File.Exists(path) ? (File.ReadAllBytes(path), (string)null) : ((byte[])null, "Couldn't open file " + path));
            }
            else if (EngineHost.Offline)
                _task = Task.FromResult(((byte[])null, "Cannot resolve destination host"));
            else
                _task = Task.Run(async () =>
                {
                    try
                    {
                        using HttpResponseMessage r = await http.GetAsync(url).ConfigureAwait(false);
                        byte[] b = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        return r.IsSuccessStatusCode ? (b, (string)null) : (b, (int)r.StatusCode + " " + r.ReasonPhrase);
                    }
                    catch (Exception e) { return ((byte[])null, e.Message); }
                });
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so each call downloads again; Unity keeps
        /// the bundle in its cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public bool isDone { get { _task.Wait(); return true; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return _task.Result.error; } }
        public byte[] bytes { get { return _task.Result.bytes ?? new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get { return _texture ?? (_texture = Texture2D.FromImageBytes(bytes) ?? new Texture2D(8, 8)); }
        }
        /// <summary>
        /// Does nothing; Unity's Dispose aborts a running download and frees its data.
        /// </summary>
        public void Dispose() { }
    }

    // Unity's rule: public fields and [SerializeField] fields (no properties, no dictionaries),
    // ISerializationCallbackReceiver honoured, lists replaced (not appended to) on reading.
    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization ms)
            {
                var props = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Field types are not checked for [Serializable]: here such fields are
                        // written and read, while Unity skips fields whose class or struct lacks
                        // that attribute.
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                        if (typeof(System.Collections.IDictionary).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (props.Exists(p => p.PropertyName == f.Name)) continue;
                        JsonProperty p = CreateProperty(f, ms);
                        p.Readable = p.Writable = true;
                        p.ValueProvider = new NullAsEmpty(p.ValueProvider, f.FieldType);
                        props.Add(p);
                    }
                return props;
            }
            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                JsonObjectContract c = base.CreateObjectContract(type);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                {
                    c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }
        }

        // Unity writes a null string as "" and a null array or list as [].
        sealed class NullAsEmpty : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;
            public NullAsEmpty(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
            public void SetValue(object target, object value) { inner.SetValue(target, value); }
            public object GetValue(object target)
            {
                object v = inner.GetValue(target);
                if (v != null) return v;
                if (type == typeof(string)) return "";
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type) : null;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static object FromJson(string json, Type type) { return JsonConvert.DeserializeObject(json, type, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        /// <summary>
        /// The arguments are dropped and no Java object is made; calls are only recorded and
        /// printed, whereas Unity creates the Java instance and invokes its methods through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public void CallStatic(string methodName, params object[] args) { Record("CallStatic", methodName, args); }
        public void Call(string methodName, params object[] args) { Record("Call", methodName, args); }
        void Record(string kind, string methodName, object[] args)
        {
            string line = kind + " " + className + "." + methodName + "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture))) + ")";
            EngineHost.DeviceCalls.Add(line);
            Console.Error.WriteLine("Android " + line);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
