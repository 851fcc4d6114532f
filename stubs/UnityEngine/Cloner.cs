// Stands in for Unity's Instantiate: copies a GameObject tree with its components and serialized field values,
// with references into the copied tree pointing at the copies; then Awake/OnEnable for the active copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clone first mirrors the source tree, recording each original-to-copy pair in a map keyed by
    /// reference. It then copies component fields through that map, so references into the tree are
    /// redirected to the copies and outside references stay shared. Only after that is the root
    /// named, placed and handed to EngineHost.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                // A Material goes through its copy constructor; any other asset is copied
                // shallowly by MemberwiseClone, so its list and object fields stay shared and
                // unserialized private state is carried over. Unity's Instantiate copies such an
                // asset through serialization.
                Object copy = original is Material m ? new Material(m) : (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = Mirror(src, map);
            foreach (KeyValuePair<Object, Object> kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, c.GetType(), map);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform, st = src.transform;
            if (parent is null)
            {
                rt.localPosition = st.position;
                rt.localRotation = st.rotation;
                EngineHost.Adopt(root);
                EngineHost.roots.Add(root);
            }
            else
            {
                EngineHost.Adopt(root);
                rt.SetParent(parent, false);
            }
            EngineHost.RefreshTree(root);
            return map[original];
        }

        static GameObject Mirror(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, true) { activeSelfValue = src.activeSelfValue, tag = src.tag, layer = src.layer };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = g.AttachNew(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) Mirror(child.go, map).transform.SetParent(g.transform, false);
            return g;
        }

        // Unity copies serialized fields: public or [SerializeField], not [NonSerialized], of serializable types.
        // The stand-ins' own types keep their state in private fields, so theirs are all copied.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                    bool own = t.Assembly == stubs;
                    if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.Assembly == stubs || (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _: return v;
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                        return r;
                    }
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) list.Add(CopyValue(x, map, depth));
                return list;
            }
            if (t.IsValueType || depth > 7 || typeof(Delegate).IsAssignableFrom(t) || !Serializable(t)) return v;
            object clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, clone, t, map, depth + 1);
            return clone;
        }
    }
}
