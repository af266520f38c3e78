// Stand-in for Unity's object lifecycle: the loaded world (GameObjects and MonoBehaviours in creation
// order), Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy called by reflection (private
// ones too, declared in the class or a base class), messages by name (SendMessage), Destroy at the
// end of the frame and unloading a scene. An exception from a script is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the world in static lists shared by all callers: Register and Attach add objects and
    /// scripts (scripts on objects flagged m_Template stay out), Refresh and RefreshBehaviour send
    /// Awake, OnEnable and OnDisable as active state changes, and RunStart then RunUpdate drive
    /// each frame's messages. Destroy only queues an object; DestroyPending later sends OnDisable
    /// and OnDestroy, marks the objects (and a GameObject's children) destroyed and compacts the
    /// lists, so a destroyed object stays listed until then. Message lookups go through FindMethod,
    /// whose results, misses included, are cached by type, name and argument count.
    /// </summary>
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static T Create<T>() { return (T)Serializer.Create(typeof(T)); }

        // Puts c on go; a MonoBehaviour joins the world (its messages come once go is built and active).
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            var t = c as Transform;
            if (t != null) go.m_Transform = t;
            var mb = c as MonoBehaviour;
            if (mb != null && !go.m_Template) s_Behaviours.Add(mb);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : ReplaceTransform(go, type);
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: " + type.Name + " can't be added.");
                return null;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in r.m_Types)
                    if (need != null && !need.IsAbstract && go.GetComponent(need) == null) AddComponent(go, need);
            var c = (Component)Serializer.Create(type);
            Attach(go, c);
            var mb = c as MonoBehaviour;
            if (mb != null) RefreshBehaviour(mb);
            return c;
        }

        // A RectTransform (or other Transform kind) in place of the plain one, same place and children.
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform, t = (Transform)Serializer.Create(type);
            t.m_GameObject = go;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            t.m_Children = old.m_Children;
            foreach (Transform child in t.m_Children) child.m_Parent = t;
            go.m_Components[go.m_Components.IndexOf(old)] = t;
            go.m_Transform = t;
            old.m_Destroyed = true;
            return t;
        }

        // Brings go and everything below it up to date after a change of active state or parent:
        // Awake on first activation, OnEnable/OnDisable as each script comes alive or goes.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Building || go.m_Template || go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null) RefreshBehaviour(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || go.m_Building || go.m_Template) return;
            if (!mb.m_Awoken && go.activeInHierarchy)
            {
                mb.m_Awoken = true;
                Message(mb, "Awake");
            }
            bool active = !mb.m_Destroyed && go.activeInHierarchy;
            bool live = active && mb.m_Enabled;
            if (live && !mb.m_Live) { mb.m_Live = true; Message(mb, "OnEnable"); }
            else if (!live && mb.m_Live) { mb.m_Live = false; Message(mb, "OnDisable"); }
            if (!active) Coroutines.StopAll(mb);
        }

        // Start for every live script not yet started (also those made by a Start), before Update.
        internal static void RunStart()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Destroyed || !mb.m_Live || mb.m_Started) continue;
                    mb.m_Started = true;
                    any = true;
                    Message(mb, "Start");
                }
                if (!any) return;
            }
        }

        // Update or LateUpdate of every live, started script.
        internal static void RunUpdate(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Live && mb.m_Started) Message(mb, message);
        }

        internal static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is Transform) { Debug.LogError("Can't destroy Transform component of '" + obj.name + "'."); return; }
            GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
            if ((object)go != null && go.m_Template) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (!s_ToDestroy.Contains(obj)) s_ToDestroy.Add(obj);
        }

        // End of frame: what Destroy was called on (and what their OnDestroy destroys).
        internal static void DestroyPending()
        {
            for (int i = 0; i < s_ToDestroy.Count; i++)
            {
                Object o = s_ToDestroy[i];
                if (o is GameObject) DestroyNow((GameObject)o);
                else if (o is Component) DestroyNow((Component)o);
                else o.m_Destroyed = true;
            }
            s_ToDestroy.Clear();
            Compact();
        }

        static void Compact()
        {
            Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.m_Destroyed) return;
            if (!go.m_Template)
            {
                List<MonoBehaviour> scripts = Scripts(go);
                foreach (MonoBehaviour mb in scripts)
                    if (mb.m_Live && !mb.m_Destroyed) { mb.m_Live = false; Message(mb, "OnDisable"); }
                foreach (MonoBehaviour mb in scripts)
                    if (mb.m_Awoken && !mb.m_Destroyed) Message(mb, "OnDestroy");
            }
            go.m_Transform.Attach(null);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                var mb = c as MonoBehaviour;
                if ((object)mb != null) Coroutines.StopAll(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        static List<MonoBehaviour> Scripts(GameObject go)
        {
            var list = new List<MonoBehaviour>();
            go.Collect(list, true, false);
            return list;
        }

        internal static void DestroyNow(Component c)
        {
            if (c.m_Destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null && !c.m_GameObject.m_Template)
            {
                if (mb.m_Live) { mb.m_Live = false; Message(mb, "OnDisable"); }
                if (mb.m_Awoken) Message(mb, "OnDestroy");
                Coroutines.StopAll(mb);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
            if ((object)go == null) return;
            if (go.m_Transform.m_Parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.m_DontDestroy = true;
        }

        // Destroys every root object (all of them, or those not kept by DontDestroyOnLoad) now.
        internal static void UnloadScene(bool all)
        {
            foreach (GameObject go in Objects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && (all || !go.m_DontDestroy)) DestroyNow(go);
            if (all) s_ToDestroy.Clear();
            Compact();
        }

        // The instance method name with argCount parameters, private too, in type or a base below
        // MonoBehaviour; with orFewer, else one without parameters.
        internal static MethodInfo FindMethod(Type type, string name, int argCount, bool orFewer)
        {
            string key = type.FullName + "." + name + "/" + argCount + orFewer;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (int n = argCount; n >= 0 && found == null; n = orFewer ? n - 1 : -1)
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == n) { found = m; break; }
            s_Methods[key] = found;
            return found;
        }

        static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0, false);
            if (m != null) Call(mb, m, null);
        }

        // Calls m on mb; an IEnumerator it returns runs as a coroutine (returned instead).
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                var routine = r as IEnumerator;
                return routine != null ? Coroutines.Start(mb, routine, m.Name) : r;
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
        }

        // Calls method on every MonoBehaviour of go that has it; the number called.
        internal static int SendMessage(GameObject go, string method, object[] args, bool orFewer, out object result)
        {
            result = null;
            int count = 0;
            foreach (Component c in go.m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), method, args.Length, orFewer);
                if (m == null) continue;
                count++;
                result = Call(mb, m, m.GetParameters().Length == 0 ? null : args);
            }
            return count;
        }

        internal static int SendMessage(GameObject go, string method, object[] args, bool orFewer)
        {
            object result;
            return SendMessage(go, method, args, orFewer, out result);
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
