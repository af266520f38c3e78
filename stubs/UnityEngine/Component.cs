// Stand-in for UnityEngine.Component: a part of a GameObject, with the lookups and SendMessage that
// pass through to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.m_Tag; } }

        public bool CompareTag(string tag) { return m_GameObject.m_Tag == tag; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        // By the type's name (or full name).
        public Component GetComponent(string type)
        {
            foreach (Component c in m_GameObject.m_Components)
                if (c.GetType().Name == type || c.GetType().FullName == type) return c;
            return null;
        }

        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            m_GameObject.Collect(found, includeInactive, false);
            return found.ToArray();
        }

        // Calls methodName on every MonoBehaviour of this active GameObject (a method without
        // parameters is called without the value); no receiver is an error, as in Unity.
        public void SendMessage(string methodName, object value)
        {
            if (!m_GameObject.activeInHierarchy) return;
            if (World.SendMessage(m_GameObject, methodName, new[] { value }, true) == 0)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
