// Stand-in for Unity's Instantiate: a deep clone of a GameObject's tree (or of an asset). Each
// component is made new (its field initialisers run), then gets the original's fields: all but
// callbacks for the stand-ins' own components, the serialized ones for the game's scripts.
// References to objects inside the tree (also in arrays, lists and nested objects) point to their
// clones; a prefab's placeholder is cloned with it. Awake/OnEnable run before Instantiate returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        sealed class Job
        {
            internal readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            internal readonly List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            internal readonly List<GameObject> objects = new List<GameObject>();
            internal readonly List<GameObject> roots = new List<GameObject>();
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
        {
            return Instantiate(original, parent, false, worldSpace, Vector3.zero, Quaternion.identity);
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, parent, true, false, position, rotation);
        }

        static Object Instantiate(Object original, Transform parent, bool pose, bool worldSpace, Vector3 position, Quaternion rotation)
        {
            if ((object)original == null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var job = new Job();
            var comp = original as Component;
            GameObject src = original as GameObject ?? (comp != null ? comp.m_GameObject : null);
            if ((object)src == null)
            {
                var asset = (Object)Serializer.Create(original.GetType());
                job.map[original] = asset;
                CopyFields(original, asset, job);
                asset.m_Name = original.m_Name + "(Clone)";
                return asset;
            }
            GameObject root = CloneTree(src, job);
            job.roots.Add(root);
            for (int i = 0; i < job.pairs.Count; i++) CopyFields(job.pairs[i].Key, job.pairs[i].Value, job);
            root.m_Name = src.m_Name + "(Clone)";

            Transform t = root.m_Transform, from = src.m_Transform;
            if (pose)
            {
                t.Attach(parent);
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null || worldSpace)
            {
                t.position = from.position;
                t.rotation = from.rotation;
                if (parent != null) t.SetParent(parent, true);
            }
            else t.Attach(parent);

            foreach (GameObject go in job.objects) go.m_Building = false;
            foreach (GameObject go in job.roots) World.Refresh(go);
            return comp != null ? (Object)job.map[comp] : root;
        }

        // New objects and components for src's tree, mapped from the originals (fields not yet copied).
        static GameObject CloneTree(GameObject src, Job job)
        {
            var go = new GameObject(src.m_Name, false, true)
            {
                m_ActiveSelf = src.m_ActiveSelf, m_Layer = src.m_Layer, m_Tag = src.m_Tag, m_Hidden = src.m_Hidden
            };
            job.map[src] = go;
            job.objects.Add(go);
            if (src.m_Transform.GetType() != typeof(Transform)) World.ReplaceTransform(go, src.m_Transform.GetType());
            foreach (Component c in src.m_Components)
            {
                Component copy = c is Transform ? go.m_Transform : (Component)Serializer.Create(c.GetType());
                if (!(c is Transform)) World.Attach(go, copy);
                job.map[c] = copy;
                job.pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_Transform.m_Children)
                CloneTree(child.m_GameObject, job).m_Transform.Attach(go.m_Transform);
            return go;
        }

        static void CopyFields(object from, object to, Job job)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool stub = Serializer.IsStub(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (stub ? !Serializer.NotSerialized(f) && !HoldsDelegates(f.FieldType) : Serializer.IsSerialized(f))
                        f.SetValue(to, Copy(f.GetValue(from), job));
            }
        }

        // Runtime callbacks (a UnityEvent's listeners, say) are not serialized: the clone keeps its own.
        static bool HoldsDelegates(Type t)
        {
            if (t.IsArray) t = t.GetElementType();
            else if (Serializer.IsList(t)) t = t.GetGenericArguments()[0];
            return typeof(Delegate).IsAssignableFrom(t);
        }

        static object Copy(object v, Job job)
        {
            // Null stays null here, whereas Unity's serializer supports no null for a serializable
            // plain class field and gives the clone a new default instance.
            if (v == null) return null;
            object mapped;
            var o = v as Object;
            if ((object)o != null)
            {
                if (job.map.TryGetValue(o, out mapped)) return mapped;
                // A prefab's placeholder: each clone gets its own, in the world.
                GameObject go = o as GameObject ?? (o is Component ? ((Component)o).m_GameObject : null);
                if ((object)go == null || !go.m_Template || !go.m_Hidden) return o;
                job.roots.Add(CloneTree(go, job));
                return job.map[o];
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type || (t.IsValueType && Serializer.IsStub(t))) return v;
            if (t.IsValueType)
            {
                CopyFields(v, v, job);   // v is a fresh box
                return v;
            }
            // A plain object, array or list reached twice maps to one clone here, so shared
            // references stay shared; Unity's serializer copies such values by value (unless
            // marked SerializeReference), giving each field its own copy.
            if (job.map.TryGetValue(v, out mapped)) return mapped;
            if (t.IsArray)
            {
                var a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                job.map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), job), i);
                return copy;
            }
            if (Serializer.IsList(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object copy = Activator.CreateInstance(t);
                job.map[v] = copy;
                var dict = v as IDictionary;
                if (dict != null)
                    foreach (DictionaryEntry e in dict) ((IDictionary)copy)[Copy(e.Key, job)] = Copy(e.Value, job);
                else
                    foreach (object e in (IList)v) ((IList)copy).Add(Copy(e, job));
                return copy;
            }
            if (t.Assembly != Serializer.GameAssembly) return v;
            object obj = Serializer.Create(t);
            job.map[v] = obj;
            CopyFields(v, obj, job);
            return obj;
        }
    }
}
