// Stands in for Unity's scene and prefab files: reads the text layouts of DESIGN.md §4.
//
//   # comment
//   Name : Type Type [off] [tag=wolf] [layer=LIVE]     an object (2 spaces of indentation a level), its components
//     Type.field = value                                a value of that object's component (field or settable
//                                                       property, private and inherited included; a.b for a field
//                                                       of a nested serializable value)
// Values: text ("quoted" keeps spaces, \n is a new line), numbers, true/false, enum names (A|B for flags),
// "x y z" vectors (Quaternion: x y z Euler angles), "r g b [a]" colours, [a; b; c] arrays and lists,
// null, @path (the object at that path from the top of the file, or its component of the field's type),
// prefab:PATH (the prefab src/Assets/Resources/PATH.prefab, or its component), blank (an art placeholder).
// Special keys: Animation.clips = idle walk:0.5 attack (clip names, optional length in seconds, default 1;
// the first is the default clip); an AudioClip or AnimationClip field takes a number (its length in seconds).
// Transform.localPosition / localEulerAngles / localScale place an object.
// As in Unity, Instantiate copies only serialized fields (public or [SerializeField]): set no others in prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class Layout
    {
        static readonly Regex valueLine = new Regex(@"^([A-Za-z_]\w*)\.([A-Za-z_][\w.]*)\s*=\s*(.*)$");
        static readonly Regex flag = new Regex(@"\[(\w+)(?:=([^\]]*))?\]");
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static Dictionary<string, Type> types;

        // Builds every top-level object of the file (as inactive assets; the caller adopts them into the scene).
        internal static List<GameObject> Build(string file)
        {
            var roots = new List<GameObject>();
            var stack = new List<GameObject>();
            var later = new List<Action>();
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd();
                string body = line.Trim();
                if (body.Length == 0 || body.StartsWith("#")) continue;
                string where = Path.GetFileName(file) + ":" + (i + 1) + ": ";
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                try
                {
                    Match m = valueLine.Match(body);
                    if (m.Success)
                    {
                        if (depth == 0 || depth > stack.Count) throw new FormatException("a value line needs an object above it");
                        GameObject owner = stack[depth - 1];
                        string type = m.Groups[1].Value, field = m.Groups[2].Value, raw = m.Groups[3].Value.Trim();
                        // Values that name another object (@) are set only after the whole file is
                        // read, so they may point to objects further down. The lookup covers only
                        // this file's top-level objects, where Unity links objects by their file
                        // ids.
                        if (raw.Contains("@"))
                            later.Add(() => { try { Set(owner, type, field, raw, roots); } catch (Exception e) { throw new InvalidDataException(where + e.Message, e); } });
                        else Set(owner, type, field, raw, roots);
                        continue;
                    }
                    if (depth > stack.Count) throw new FormatException("indented too deep");
                    var go = new GameObject("", true);
                    foreach (Match f in flag.Matches(body))
                    {
                        string v = f.Groups[2].Value;
                        switch (f.Groups[1].Value)
                        {
                            case "off": go.activeSelfValue = false; break;
                            case "tag": go.tag = v; break;
                            case "layer": go.layer = int.TryParse(v, out int n) ? n : LayerMask.NameToLayer(v); if (go.layer < 0) throw new FormatException("no layer " + v); break;
                            default: throw new FormatException("unknown flag " + f.Value);
                        }
                    }
                    body = flag.Replace(body, "").Trim();
                    int colon = body.IndexOf(" : ", StringComparison.Ordinal);
                    if (colon < 0 && body.EndsWith(" :")) colon = body.Length - 2;
                    go.name = colon < 0 ? body : body.Substring(0, colon).Trim();
                    if (colon >= 0)
                        foreach (string t in body.Substring(colon + 3 > body.Length ? body.Length : colon + 3).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                            if (t != "Transform") go.AttachNew(ComponentType(t));
                    stack.RemoveRange(depth, stack.Count - depth);
                    if (depth == 0) roots.Add(go); else go.transform.SetParent(stack[depth - 1].transform, false);
                    stack.Add(go);
                }
                catch (Exception e) { throw new InvalidDataException(where + e.Message, e); }
            }
            foreach (Action a in later) a();
            return roots;
        }

        static Type ComponentType(string name)
        {
            if (types == null || !types.ContainsKey(name))
            {
                // A component type is found by its bare class name, where Unity's scene files
                // record each script by its asset id. When two classes share a name, a class with
                // no namespace wins.
                try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                types = new Dictionary<string, Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] all;
                    try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                    foreach (Type t in all)
                    {
                        if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) continue;
                        // a game class (no namespace) wins over a plug-in's class of the same name
                        if (!types.TryGetValue(t.Name, out Type had) || (had.Namespace != null && t.Namespace == null)) types[t.Name] = t;
                    }
                }
            }
            // An unknown component name stops the whole file here. Unity would instead load the
            // scene with a missing script on that object.
            return types.TryGetValue(name, out Type found) ? found : throw new FormatException("no component class " + name);
        }

        static void Set(GameObject go, string typeName, string path, string raw, List<GameObject> roots)
        {
            Component c = go.comps.FirstOrDefault(x => x.GetType().Name == typeName)
                ?? go.comps.FirstOrDefault(x => Bases(x.GetType()).Any(b => b.Name == typeName))
                ?? throw new FormatException(go.name + " has no " + typeName);
            SetPath(c, path.Split('.'), 0, raw, roots);
        }

        static IEnumerable<Type> Bases(Type t) { for (; t != null; t = t.BaseType) yield return t; }

        // Sets target.a.b... = value; returns the (possibly boxed struct) target to write back.
        static object SetPath(object target, string[] path, int at, string raw, List<GameObject> roots)
        {
            MemberInfo m = null;
            foreach (Type t in Bases(target.GetType()))
            {
                m = (MemberInfo)t.GetField(path[at], All) ?? t.GetProperty(path[at], All);
                if (m != null) break;
            }
            if (m == null) throw new FormatException(target.GetType().Name + " has no field " + path[at]);
            var f = m as FieldInfo;
            var p = m as PropertyInfo;
            Type type = f?.FieldType ?? p.PropertyType;
            object value = at == path.Length - 1
                ? Parse(raw, type, roots)
                : SetPath((f != null ? f.GetValue(target) : p.GetValue(target)) ?? Activator.CreateInstance(type, true), path, at + 1, raw, roots);
            // A property is set through its setter, so the setter's code runs. Unity's loader
            // writes serialized fields only and runs no setters.
            if (f != null) f.SetValue(target, value);
            else if (p.GetSetMethod(true) != null) p.SetValue(target, value);
            else throw new FormatException(target.GetType().Name + "." + path[at] + " cannot be set");
            return target;
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        static object Parse(string raw, Type t, List<GameObject> roots)
        {
            if (raw == "null" && !t.IsValueType) return null;
            if (t == typeof(string))
                return raw.Length >= 2 && raw[0] == '"' && raw[raw.Length - 1] == '"' ? raw.Substring(1, raw.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"") : raw;
            Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (element != null)
            {
                if (!raw.StartsWith("[") || !raw.EndsWith("]")) throw new FormatException("expected [a; b; c] for " + t.Name);
                string inner = raw.Substring(1, raw.Length - 2).Trim();
                object[] items = inner.Length == 0 ? new object[0] : inner.Split(';').Select(s => Parse(s.Trim(), element, roots)).ToArray();
                IList list = t.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < items.Length; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
                return list;
            }
            if (t == typeof(bool)) return bool.Parse(raw);
            if (t.IsEnum)
            {
                long bits = 0;
                foreach (string s in raw.Split('|', ',')) bits |= Convert.ToInt64(Enum.Parse(t, s.Trim(), true));
                return Enum.ToObject(t, bits);
            }
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(raw, t, inv);
            float[] n = null;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                n = raw.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.Parse(s, inv)).ToArray();
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
            if (t == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n.Length > 3 ? n[3] : 0);
            if (t == typeof(Quaternion)) return n.Length == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
            if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
            if (t == typeof(Color32)) return new Color32((byte)n[0], (byte)n[1], (byte)n[2], n.Length > 3 ? (byte)n[3] : (byte)255);
            if (t == typeof(ParticleSystem.MinMaxCurve)) return new ParticleSystem.MinMaxCurve(n[0]);
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (raw.StartsWith("@")) return Adapt(Find(raw.Substring(1), roots), t, raw);
                if (raw.StartsWith("prefab:"))
                    return Adapt(Resources.Prefab(Path.Combine(EngineHost.ProjectRoot, "src", "Assets", "Resources", raw.Substring(7) + ".prefab")), t, raw);
                if (float.TryParse(raw, NumberStyles.Float, inv, out float len))
                {
                    if (t == typeof(AudioClip)) return new AudioClip { len = len };
                    if (t == typeof(AnimationClip)) return new AnimationClip { len = len };
                }
                Object art = raw == "blank" ? Resources.Placeholder(t) : null;
                return art ?? throw new FormatException("cannot read '" + raw + "' as " + t.Name);
            }
            throw new FormatException("cannot read '" + raw + "' as " + t.Name);
        }

        static GameObject Find(string path, List<GameObject> roots)
        {
            string[] parts = path.Split('/');
            foreach (GameObject r in roots)
            {
                if (r.name != parts[0]) continue;
                // Paths go by object names, and the first top-level object whose name and subpath
                // match is used. With repeated names, later objects of the same name are never
                // reached.
                Transform t = parts.Length == 1 ? r.transform : r.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (!(t is null)) return t.go;
            }
            throw new FormatException("no object at @" + path);
        }

        static Object Adapt(GameObject go, Type t, string raw)
        {
            if (t.IsInstanceOfType(go)) return go;
            return go.GetComponent(t) ?? throw new FormatException(raw + " has no " + t.Name);
        }
    }
}
