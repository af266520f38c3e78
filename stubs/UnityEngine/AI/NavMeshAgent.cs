// Stand-in for UnityEngine.AI.NavMeshAgent: no navigation mesh; the agent walks straight toward its
// destination at speed (Time.deltaTime each frame, in the physics step), turning to face its way,
// and stops within stoppingDistance; reaching the destination itself ends the path. Its path's
// corners are its position and the destination. Stop/Resume pause and go on along the path.
using System;

namespace UnityEngine.AI
{
    /// <summary>
    /// Each physics step, MoveAll moves every active, enabled agent that has a path and isn't
    /// stopped; Move halts stoppingDistance short of the target and clears hasPath only on arrival.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        float m_Speed = 3.5f;
        float m_StoppingDistance;
        float m_Radius = 0.5f;
        int m_AreaMask = -1;
        [NonSerialized] Vector3 m_Destination;
        [NonSerialized] bool m_HasPath;
        [NonSerialized] internal bool isStopped;

        static NavMeshAgent() { PhysicsStepper.Hook(); }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        /// <summary>
        /// Unlike Unity, where stoppingDistance can be set, this stub gives it no setter, so it
        /// stays 0.
        /// </summary>
        public float stoppingDistance { get { return m_StoppingDistance; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public int areaMask { get { return m_AreaMask; } set { m_AreaMask = value; } }
        public bool hasPath { get { return m_HasPath; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance { get { return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (m_HasPath) p.corners = new[] { transform.position, m_Destination };
                return p;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }

        public void ResetPath() { m_HasPath = false; }

        [Obsolete("Set isStopped to true instead.")]
        public void Stop() { isStopped = true; }

        [Obsolete("Set isStopped to false instead.")]
        public void Resume() { isStopped = false; }

        internal static void MoveAll()
        {
            foreach (NavMeshAgent agent in Host.All<NavMeshAgent>())
                if (agent.isActiveAndEnabled && agent.m_HasPath && !agent.isStopped)
                    agent.Move(Time.deltaTime);
        }

        void Move(float dt)
        {
            Vector3 from = transform.position, to = m_Destination;
            float left = Vector3.Distance(from, to);
            if (left <= 1e-4f)
            {
                m_HasPath = false;
                return;
            }
            if (left <= m_StoppingDistance)
                return;
            Vector3 next = Vector3.MoveTowards(from, to, Math.Min(m_Speed * dt, left - m_StoppingDistance));
            Vector3 flat = new Vector3(to.x - from.x, 0f, to.z - from.z);
            if (flat.magnitude > 1e-4f)
                transform.LookAt(next + flat);
            transform.position = next;
            if (Vector3.Distance(next, to) <= 1e-4f)
                m_HasPath = false;
        }
    }
}
