// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and Rigidbody. A collider's world
// shape: a box is the axis-aligned box around the transformed box (centre and size scaled by the
// transform chain, rotated); a sphere has its radius scaled by the largest scale component. A
// collider is a trigger when a layout sets its isTrigger. A Rigidbody (on the collider's object or
// a parent) is what makes trigger contacts count; it adds no motion (nothing falls here).
using System;

namespace UnityEngine
{
    public class Rigidbody : Component { }

    public abstract class Collider : Component
    {
        bool m_Enabled = true;
        internal bool isTrigger;

        static Collider() { PhysicsStepper.Hook(); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // The collider's shape in world space now.
        internal abstract Shape WorldShape { get; }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape WorldShape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 half = new Vector3(m_Size.x * s.x, m_Size.y * s.y, m_Size.z * s.z) * 0.5f;
                return Shape.Box(transform.TransformPoint(m_Center), Geometry.AxisAlignedExtents(transform.rotation, half));
            }
        }
    }

    public class SphereCollider : Collider
    {
        float m_Radius = 0.5f;
        internal Vector3 center;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Shape WorldShape
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Shape.Sphere(transform.TransformPoint(center), m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
            }
        }
    }
}
