// Stand-in for the physics step: each frame (Host.PhysicsStep) the navigation agents move, then the
// trigger contacts are found. A pair of enabled colliders of active objects counts when one is a
// trigger and one has a Rigidbody or a NavMeshAgent (on its object or a parent; an agent moves its
// body as a kinematic one), and not both on the same body. A pair that starts to overlap gets
// OnTriggerEnter, one that goes on overlapping OnTriggerStay the next frames, one that stops
// OnTriggerExit, each on both objects (and on the Rigidbody's object when that is another one),
// with the other collider. As in Unity, a collider that is disabled, deactivated or destroyed
// while it overlaps gets no OnTriggerExit.
using System.Collections.Generic;
using UnityEngine.AI;

namespace UnityEngine
{
    static class PhysicsStepper
    {
        static bool s_Hooked;
        static Dictionary<long, KeyValuePair<Collider, Collider>> s_Touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        internal static void Hook()
        {
            if (s_Hooked)
                return;
            s_Hooked = true;
            Host.PhysicsStep += Step;
            Host.Resetting += () => s_Touching.Clear();
        }

        static void Step()
        {
            NavMeshAgent.MoveAll();

            var colliders = new List<Collider>();
            var shapes = new List<Shape>();
            var bodies = new List<Component>();
            foreach (Collider c in Host.All<Collider>())
                if (c.enabled)
                {
                    colliders.Add(c);
                    shapes.Add(c.WorldShape);
                    bodies.Add(Body(c));
                }

            var live = new HashSet<int>();
            foreach (Collider c in colliders)
                live.Add(c.GetInstanceID());
            var now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (bodies[i] != null || bodies[j] != null) && a.gameObject != b.gameObject
                        && (bodies[i] == null || bodies[i] != bodies[j]) && shapes[i].Overlaps(shapes[j]))
                        now[Key(a, b)] = new KeyValuePair<Collider, Collider>(a, b);
                }

            var before = s_Touching;
            s_Touching = now;
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value.Key.GetInstanceID()) && live.Contains(pair.Value.Value.GetInstanceID()))
                    Send(pair.Value, "OnTriggerExit");
            foreach (var pair in now)
                Send(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        // The Rigidbody or NavMeshAgent that carries the collider, if any.
        static Component Body(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                Component body = t.GetComponent<Rigidbody>();
                if (body == null) body = t.GetComponent<NavMeshAgent>();
                if (body != null) return body;
            }
            return null;
        }

        static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            Send(pair.Key, pair.Value, message);
            Send(pair.Value, pair.Key, message);
        }

        static void Send(Collider to, Collider other, string message)
        {
            if (to == null || other == null || !to.gameObject.activeInHierarchy)
                return;
            Host.InvokeMessage(to.gameObject, message, other);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject && rb.gameObject.activeInHierarchy)
                Host.InvokeMessage(rb.gameObject, message, other);
        }
    }
}
