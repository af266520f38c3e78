// Stand-in for Unity's scene and prefab files: builds GameObjects from a layout (a JSON array of
// nodes: name, tag, layer, active, local position/rotation/scale, components with field values,
// children) and ScriptableObjects from JSON objects of their fields. References name an object of
// the same layout by path ("Root/Child") or a Resources path ("res:..."). All fields are set before
// any Awake; serialized fields left empty get Unity's defaults and placeholders (Serializer.cs).
// A prefab instance, as a Unity scene holds one: {"prefab": "Prefabs/Level/SAM", ...} builds the
// root node of Assets/<path>.prefab.json in its place; the prefab's references name paths from its
// own root. The instance node may override name, tag, layer, active, position, rotation and scale,
// give "components": fields for a component the prefab root has (or a component to add), remove
// some ("removeComponents": type names) and add "children" under its root, or under the object of
// the prefab that a child's "parent" names by its path from the root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Layout
    {
        sealed class Context
        {
            internal bool template;
            internal string source;
            internal readonly Dictionary<string, GameObject> paths = new Dictionary<string, GameObject>();
            internal readonly List<GameObject> objects = new List<GameObject>();
            internal readonly List<(Component, JsonElement, string[])> fields = new List<(Component, JsonElement, string[])>();
            internal readonly List<JsonDocument> prefabs = new List<JsonDocument>();
        }

        static readonly JsonDocumentOptions s_Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
        static Dictionary<string, Type> s_Types;

        // Builds the layout's root nodes; a template (prefab) gets no messages and stays out of the
        // world. created sees the first root before fields are set (a prefab may refer to itself).
        internal static List<GameObject> Build(string json, bool template, string source, Action<GameObject> created)
        {
            var ctx = new Context { template = template, source = source };
            var roots = new List<GameObject>();
            using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
            {
                foreach (JsonElement node in doc.RootElement.EnumerateArray())
                    roots.Add(Node(node, null, "", ctx, null));
                if (created != null && roots.Count > 0) created(roots[0]);
                foreach (var p in ctx.fields) SetFields(p.Item1, p.Item2, ctx, p.Item3);
                foreach (JsonDocument prefab in ctx.prefabs) prefab.Dispose();
            }
            foreach (GameObject go in ctx.objects)
                foreach (Component c in go.m_Components)
                    Serializer.FillDefaults(c, template, 0);
            foreach (GameObject go in ctx.objects) go.m_Building = false;
            foreach (GameObject root in roots) World.Refresh(root);
            return roots;
        }

        // A ScriptableObject of type from a JSON object of its fields.
        internal static Object LoadObject(string json, Type type, string source)
        {
            var ctx = new Context { template = true, source = source };
            object obj = Serializer.Create(type);
            using (JsonDocument doc = JsonDocument.Parse(json, s_Options))
                SetFields(obj, doc.RootElement, ctx, null);
            Serializer.FillDefaults(obj, true, 0);
            return (Object)obj;
        }

        // map: a prefab's root path and where it stands in this layout, for its references (null: none).
        static GameObject Node(JsonElement node, Transform parent, string parentPath, Context ctx, string[] map, string rename = null)
        {
            JsonElement v;
            if (node.TryGetProperty("prefab", out v)) return Instance(node, v.GetString(), parent, parentPath, ctx, map);
            string name = rename ?? (node.TryGetProperty("name", out v) ? v.GetString() : "GameObject");
            var go = new GameObject(name, ctx.template, true);
            ctx.objects.Add(go);
            string path = parentPath.Length == 0 ? name : parentPath + "/" + name;
            if (!ctx.paths.ContainsKey(path)) ctx.paths[path] = go;
            Header(node, go);

            var types = new List<Type>();
            var entries = new List<JsonElement>();
            // A Unity scene file records which kind of Transform each object has; here a
            // RectTransform is chosen instead when the parent has one, or when a listed component
            // is a RectTransform or comes from UnityEngine.UI.
            bool rect = parent is RectTransform;
            if (node.TryGetProperty("components", out v))
                foreach (JsonElement entry in v.EnumerateArray())
                {
                    Type t = FindType(entry.GetProperty("type").GetString());
                    if (t == null) { Warn(ctx, "no component type " + entry.GetProperty("type").GetString()); continue; }
                    types.Add(t);
                    entries.Add(entry);
                    rect |= typeof(RectTransform).IsAssignableFrom(t) || t.Namespace == "UnityEngine.UI";
                }
            if (rect) World.ReplaceTransform(go, typeof(RectTransform));
            Transform tr = go.m_Transform;
            tr.Attach(parent);
            Pose(node, tr, ctx);

            var claimed = new List<Component>();
            for (int i = 0; i < types.Count; i++)
            {
                // A component already there (the Transform, or one a RequireComponent added) is reused once.
                Component c = go.m_Components.Find(x => x.GetType() == types[i] && !claimed.Contains(x))
                    ?? World.AddComponent(go, types[i]);
                if (c == null) continue;
                claimed.Add(c);
                if (entries[i].TryGetProperty("fields", out v)) ctx.fields.Add((c, v, map));
            }
            if (node.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray()) Node(child, tr, path, ctx, map);
            return go;
        }

        // The prefab's root node built here, then the instance's overrides.
        static GameObject Instance(JsonElement node, string prefab, Transform parent, string parentPath, Context ctx, string[] map)
        {
            JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(Resources.AssetsRoot, prefab + ".prefab.json")), s_Options);
            ctx.prefabs.Add(doc);
            JsonElement root = doc.RootElement[0], v;
            string name = node.TryGetProperty("name", out v) ? v.GetString() : root.GetProperty("name").GetString();
            GameObject go = Node(root, parent, parentPath, ctx, new[] { root.GetProperty("name").GetString(), parentPath.Length == 0 ? name : parentPath + "/" + name }, name);
            Header(node, go);
            Pose(node, go.m_Transform, ctx);
            if (node.TryGetProperty("removeComponents", out v))
                foreach (JsonElement removed in v.EnumerateArray())
                {
                    Component c = go.m_Components.Find(x => x.GetType() == FindType(removed.GetString()));
                    if (c == null) { Warn(ctx, "no component " + removed.GetString() + " to remove"); continue; }
                    ctx.fields.RemoveAll(f => f.Item1 == c);
                    World.DestroyNow(c);
                }
            if (node.TryGetProperty("components", out v))
                foreach (JsonElement entry in v.EnumerateArray())
                {
                    Type t = FindType(entry.GetProperty("type").GetString());
                    if (t == null) { Warn(ctx, "no component type " + entry.GetProperty("type").GetString()); continue; }
                    Component c = go.GetComponent(t) ?? World.AddComponent(go, t);
                    JsonElement fields;
                    if (c != null && entry.TryGetProperty("fields", out fields)) ctx.fields.Add((c, fields, map));
                }
            if (node.TryGetProperty("children", out v))
                foreach (JsonElement child in v.EnumerateArray())
                {
                    JsonElement p;
                    string under = child.TryGetProperty("parent", out p) ? "/" + p.GetString() : "";
                    Transform at = go.m_Transform.Find(under);
                    if (at == null) { Warn(ctx, "no object " + name + under + " for a child"); continue; }
                    Node(child, at, (parentPath.Length == 0 ? name : parentPath + "/" + name) + under, ctx, map);
                }
            return go;
        }

        static void Header(JsonElement node, GameObject go)
        {
            JsonElement v;
            if (node.TryGetProperty("tag", out v)) go.m_Tag = v.GetString();
            if (node.TryGetProperty("layer", out v)) go.m_Layer = v.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(v.GetString()) : v.GetInt32();
            if (node.TryGetProperty("active", out v)) go.m_ActiveSelf = v.GetBoolean();
        }

        static void Pose(JsonElement node, Transform tr, Context ctx)
        {
            JsonElement v;
            if (node.TryGetProperty("position", out v)) tr.m_LocalPosition = (Vector3)Convert(v, typeof(Vector3), ctx, null);
            if (node.TryGetProperty("rotation", out v)) tr.m_LocalRotation = (Quaternion)Convert(v, typeof(Quaternion), ctx, null);
            if (node.TryGetProperty("scale", out v)) tr.m_LocalScale = (Vector3)Convert(v, typeof(Vector3), ctx, null);
        }

        // A component type (or ScriptableObject) by its name or full name, across the game assembly.
        static Type FindType(string name)
        {
            if (s_Types == null)
            {
                s_Types = new Dictionary<string, Type>();
                foreach (Type t in Serializer.GameAssembly.GetTypes())
                {
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
                    s_Types[t.FullName] = t;
                    Type had;
                    if (!s_Types.TryGetValue(t.Name, out had) || (had.Namespace != null && t.Namespace == null)) s_Types[t.Name] = t;
                }
            }
            Type found;
            return s_Types.TryGetValue(name, out found) ? found : null;
        }

        // Each key names a field (any visibility) or else a settable property.
        static void SetFields(object target, JsonElement fields, Context ctx, string[] map)
        {
            Type type = target.GetType();
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                try
                {
                    FieldInfo f = FindField(type, p.Name);
                    if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType, ctx, map)); continue; }
                    // Unity's serializer loads fields only, and it silently ignores data for
                    // fields a class lacks. Here a key that matches no field may instead set a
                    // writable, non-indexed property, so that property's setter runs while the
                    // layout is built. A key that matches neither is logged as a warning.
                    PropertyInfo prop = FindProperty(type, p.Name);
                    if (prop != null) prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx, map), BindingFlags.DoNotWrapExceptions, null, null, null);
                    else Warn(ctx, type.Name + " has no field " + p.Name);
                }
                catch (Exception e) { Warn(ctx, type.Name + "." + p.Name + ": " + e.Message); }
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            foreach (FieldInfo f in Serializer.AllFields(type))
                if (f.Name == name && !f.IsLiteral) return f;
            return null;
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (p.Name == name && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
            return null;
        }

        static object Convert(JsonElement v, Type t, Context ctx, string[] map)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, ctx, map);
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(LayerMask))
            {
                if (v.ValueKind == JsonValueKind.Number) return (LayerMask)v.GetInt32();
                var names = new List<string>();
                if (v.ValueKind == JsonValueKind.String) names.Add(v.GetString());
                else foreach (JsonElement n in v.EnumerateArray()) names.Add(n.GetString());
                return (LayerMask)LayerMask.GetMask(names.ToArray());
            }
            // A rotation is read as three Euler angles through Quaternion.Euler, whereas a Unity
            // scene file stores the quaternion's four components. Any numbers after the third are
            // not read.
            if (t == typeof(Quaternion)) { float[] e = Floats(v); return Quaternion.Euler(e[0], e[1], e[2]); }
            if (t == typeof(AnimationCurve))
            {
                var times = new List<float>();
                var values = new List<float>();
                // Each key gives only a time and a value. The tangents and weights that Unity
                // stores with each curve key are not read.
                foreach (JsonElement key in v.EnumerateArray()) { float[] k = Floats(key); times.Add(k[0]); values.Add(k[1]); }
                return AnimationCurve.FromKeys(times.ToArray(), values.ToArray());
            }
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = Array.CreateInstance(e, v.GetArrayLength());
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray()) a.SetValue(Convert(item, e, ctx, map), i++);
                return a;
            }
            if (Serializer.IsList(t))
            {
                var list = (IList)Serializer.Create(t);
                Type e = t.GetGenericArguments()[0];
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, e, ctx, map));
                return list;
            }
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType)
            {
                // Vector2/3, Color, Rect...: the constructor taking that many floats.
                float[] f = Floats(v);
                foreach (ConstructorInfo c in t.GetConstructors())
                {
                    ParameterInfo[] ps = c.GetParameters();
                    if (ps.Length == f.Length && Array.TrueForAll(ps, p => p.ParameterType == typeof(float)))
                        return c.Invoke(Array.ConvertAll(f, x => (object)x));
                }
                throw new FormatException(t.Name + " from " + f.Length + " numbers");
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                object obj = Serializer.Create(t);
                SetFields(obj, v, ctx, map);
                return obj;
            }
            throw new FormatException(t.Name + " from " + v.ValueKind);
        }

        static float[] Floats(JsonElement v)
        {
            var list = new List<float>();
            foreach (JsonElement n in v.EnumerateArray()) list.Add((float)n.GetDouble());
            return list.ToArray();
        }

        // "res:Path" through Resources; else a path in this layout: the GameObject or its component.
        static Object Reference(string s, Type t, Context ctx, string[] map)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (s.StartsWith("res:", StringComparison.Ordinal))
            {
                Object r = Resources.LoadAs(s.Substring(4), t == typeof(Object) ? typeof(GameObject) : t);
                if (r == null) Warn(ctx, "nothing at Resources/" + s.Substring(4) + " for a " + t.Name);
                return r;
            }
            if (map != null && (s == map[0] || s.StartsWith(map[0] + "/", StringComparison.Ordinal))) s = map[1] + s.Substring(map[0].Length);
            GameObject go;
            if (!ctx.paths.TryGetValue(s, out go)) { Warn(ctx, "no object " + s); return null; }
            if (t.IsAssignableFrom(typeof(GameObject))) return go;
            Component c = typeof(Component).IsAssignableFrom(t) ? go.GetComponent(t) : null;
            if (c == null) Warn(ctx, s + " has no " + t.Name);
            return c;
        }

        static void Warn(Context ctx, string message) { Debug.LogWarning("Layout " + ctx.source + ": " + message); }
    }
}
