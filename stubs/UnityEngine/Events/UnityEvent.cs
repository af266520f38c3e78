// Stand-in for UnityEngine.Events (UnityAction, UnityEventBase, UnityEvent, UnityEvent<T0>): runtime
// listeners called in the order they were added; a listener added while the event is being invoked
// is first called on the next Invoke.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract void Clear();

        public void RemoveAllListeners() { Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        internal override void Clear() { m_Calls.Clear(); }

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray())
                call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        internal override void Clear() { m_Calls.Clear(); }

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray())
                call(arg0);
        }
    }
}
