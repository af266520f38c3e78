// Stand-in for Unity's serializer rules, shared by the layout loader and Instantiate: which fields
// are serialized, the values Unity gives serialized fields a layout leaves empty ("" for strings,
// empty arrays and lists, new [Serializable] objects) and blank placeholders for empty references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        internal static readonly Assembly GameAssembly = typeof(Object).Assembly;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly string[] s_StubNamespaces = { "UnityEngine", "DG", "Spine", "HighlightingSystem", "CaronteFX" };
        static readonly Dictionary<Type, List<FieldInfo>> s_Serialized = new Dictionary<Type, List<FieldInfo>>();

        // A type of the stand-ins (not the game's own): its components copy all their fields.
        internal static bool IsStub(Type t)
        {
            string ns = t.Namespace;
            if (ns == null) return false;
            foreach (string s in s_StubNamespaces)
                if (ns == s || ns.StartsWith(s + ".", StringComparison.Ordinal)) return true;
            return false;
        }

        // A new instance, its field initialisers run (constructor without parameters, any visibility).
        internal static object Create(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared)) yield return f;
        }

        internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        // Fields Unity serializes: public or [SerializeField], not static, readonly, const or
        // [NonSerialized], of a type it can hold.
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> list;
            if (s_Serialized.TryGetValue(type, out list)) return list;
            list = new List<FieldInfo>();
            foreach (FieldInfo f in AllFields(type))
                if (IsSerialized(f)) list.Add(f);
            s_Serialized[type] = list;
            return list;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && !NotSerialized(f)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true);
        }

        // [NonSerialized]: engine bookkeeping, never copied.
        internal static bool NotSerialized(FieldInfo f) { return f.IsDefined(typeof(NonSerializedAttribute), false); }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && IsList(t)) return IsSerializable(t.GetGenericArguments()[0], false);
            if (t.Assembly != GameAssembly || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return (t.IsValueType && IsStub(t)) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Unity's values for serialized fields left empty, all the way down; placeholders for
        // references (template: inert, for prefabs and assets).
        internal static void FillDefaults(object obj, bool template, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Create(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) v = f.IsDefined(typeof(HideInInspector), true) ? null : Placeholder(ft, f.Name, template);
                    // A curve is art the layout leaves out: a straight 0→1 line stands in for it.
                    else if (ft == typeof(AnimationCurve)) v = AnimationCurve.FromKeys(new[] { 0f, 1f }, new[] { 0f, 1f });
                    else if (!ft.IsValueType && depth < 7) v = Create(ft);
                    f.SetValue(obj, v);
                }
                if (v == null || depth >= 7) continue;
                var items = v as IList;
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        object item = items[i];
                        if (item == null || !Nested(item.GetType())) continue;
                        FillDefaults(item, template, depth + 1);
                        if (item.GetType().IsValueType) items[i] = item;
                    }
                }
                else if (Nested(v.GetType()))
                {
                    FillDefaults(v, template, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, v);
                }
            }
        }

        // A [Serializable] object of the game's, whose own fields may need defaults.
        static bool Nested(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !IsStub(t);
        }

        // A blank stand-in of type t, named after the field: a hidden GameObject (with the component)
        // that Find does not see, or a blank asset; null for types that can't be made (abstract ones,
        // the game's own scripts).
        internal static Object Placeholder(Type t, string name, bool template)
        {
            if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || (typeof(MonoBehaviour).IsAssignableFrom(t) && !IsStub(t)))
                return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var go = new GameObject(name, template, false) { m_Hidden = true };
                return t == typeof(GameObject) ? (Object)go : World.AddComponent(go, t);
            }
            var asset = (Object)Create(t);
            asset.m_Name = name;
            if (asset is ScriptableObject) FillDefaults(asset, true, 6);
            return asset;
        }
    }
}
