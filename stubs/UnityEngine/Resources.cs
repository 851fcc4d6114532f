// Stands in for Unity's Resources: text assets from src/Assets/Resources/<path>.txt, prefabs from <path>.prefab
// (layout files, built once and kept as assets that Instantiate copies), blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            string file = Path.Combine(EngineHost.ProjectRoot, "src", "Assets", "Resources", path);
            if ((t.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(t)) && File.Exists(file + ".prefab"))
            {
                GameObject prefab = Prefab(file + ".prefab");
                return t.IsInstanceOfType(prefab) ? prefab : prefab.GetComponent(t);
            }
            if (t.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
                return new TextAsset(File.ReadAllText(file + ".txt")) { name = Path.GetFileName(path) };
            Object art = Placeholder(t);
            if (art != null) art.name = Path.GetFileName(path);
            return art;
        }

        // A blank stand-in for an art asset (there is no art here); null for other types.
        internal static Object Placeholder(Type t)
        {
            if (typeof(Texture).IsAssignableFrom(t)) return new Texture2D(2, 2);
            if (t == typeof(Material) || t == typeof(AudioClip) || t == typeof(AnimationClip) || t == typeof(Sprite) || t == typeof(Shader))
                return (Object)Activator.CreateInstance(t);
            return null;
        }

        internal static GameObject Prefab(string file)
        {
            file = Path.GetFullPath(file);
            if (!prefabs.TryGetValue(file, out GameObject p)) prefabs[file] = p = Layout.Build(file)[0];
            return p;
        }

        internal static void ClearCache() { prefabs.Clear(); }
    }
}
