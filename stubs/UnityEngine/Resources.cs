// Stand-in for UnityEngine.Resources: loads from Assets/Resources/<path>.*: a TextAsset from
// .txt/.json/.xml, a ScriptableObject from .json, a GameObject prefab from .prefab.json (a template
// that Instantiate clones; it never gets messages itself); Sprite, AudioClip, Material and Texture
// are blank assets named after the path (there is no art); anything else missing is null. Loads
// are cached, as Unity returns the same object each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string s_AssetsRootOverride;   // for engine checks only
        static string s_AssetsRoot;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        // The Assets folder beside Game.csproj, looked for upwards from the program, then from the
        // current directory.
        internal static string AssetsRoot
        {
            get
            {
                if (s_AssetsRootOverride != null) return s_AssetsRootOverride;
                if (s_AssetsRoot == null)
                    s_AssetsRoot = FindAssets(AppContext.BaseDirectory) ?? FindAssets(Directory.GetCurrentDirectory())
                        ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                return s_AssetsRoot;
            }
        }

        static string FindAssets(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "Assets");
            return null;
        }

        public static T Load<T>(string path) where T : Object { return LoadAs(path, typeof(T)) as T; }

        // The prefab if there is one, else the text.
        public static Object Load(string path) { return LoadAs(path, typeof(GameObject)) ?? LoadAs(path, typeof(TextAsset)); }

        internal static Object LoadAs(string path, Type type)
        {
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                return prefab == null || type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            string key = type.FullName + ":" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached)) return cached;
            string file = Path.Combine(AssetsRoot, "Resources", path);
            string name = Path.GetFileName(path);
            Object result = null;
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".txt", ".json", ".xml" })
                    if (File.Exists(file + ext)) { result = new TextAsset(File.ReadAllText(file + ext)); break; }
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (File.Exists(file + ".json")) result = Layout.LoadObject(File.ReadAllText(file + ".json"), type, path + ".json");
            }
            else if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material) || typeof(Texture).IsAssignableFrom(type))
                result = (Object)Serializer.Create(type);
            if (result != null) result.m_Name = name;
            s_Cache[key] = result;
            return result;
        }

        static GameObject LoadPrefab(string path)
        {
            string key = "prefab:" + path;
            Object cached;
            if (s_Cache.TryGetValue(key, out cached)) return (GameObject)cached;
            string file = Path.Combine(AssetsRoot, "Resources", path + ".prefab.json");
            if (!File.Exists(file)) { s_Cache[key] = null; return null; }
            List<GameObject> roots = Layout.Build(File.ReadAllText(file), true, path + ".prefab.json", go => s_Cache[key] = go);
            return roots.Count > 0 ? roots[0] : null;
        }

        internal static void Clear() { s_Cache.Clear(); }
    }
}
