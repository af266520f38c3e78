// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, its components (the
// Transform first) and the Find functions over the loaded world.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal int m_Layer;
        [NonSerialized] internal string m_Tag = "Untagged";
        [NonSerialized] internal bool m_Template;    // a prefab held by Resources: no messages, not in the world
        [NonSerialized] internal bool m_Building;    // being built by a layout or Instantiate: messages wait
        [NonSerialized] internal bool m_Hidden;      // a placeholder: not found by Find, not in Host.All
        [NonSerialized] internal bool m_DontDestroy;

        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool template, bool building)
        {
            m_Name = name;
            m_Template = template;
            m_Building = building;
            World.Attach(this, World.Create<Transform>());
            if (!template) World.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            World.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        internal T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in m_Components)
                if (c is T) found.Add((T)(object)c);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            var found = new List<T>();
            Collect(found, false, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)World.AddComponent(this, typeof(T)); }

        // Components of type T here and below, depth first; inactive objects only when asked.
        internal void Collect<T>(List<T> into, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components)
            {
                if (!(c is T)) continue;
                into.Add((T)(object)c);
                if (firstOnly) return;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.Collect(into, includeInactive, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        // Found by Find: in the world, not a placeholder, not yet destroyed.
        internal bool Findable { get { return !m_Destroyed && !m_Hidden && !m_Template; } }

        // An active object by name, or by a path "Root/Child/..." whose first part is a root's name.
        public static GameObject Find(string name)
        {
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            foreach (GameObject go in World.Objects)
            {
                if (!go.Findable) continue;
                if (slash < 0)
                {
                    if (go.m_Name == path && go.activeInHierarchy) return go;
                }
                else if (go.m_Transform.m_Parent == null && go.m_Name == path.Substring(0, slash))
                {
                    Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in World.Objects)
                if (go.Findable && go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
    }
}
