// Stand-in for UnityEngine.Physics, Ray and RaycastHit: queries against the enabled box and sphere
// colliders of active objects (triggers included, as Unity's default) on the layers of the mask. A
// ray does not find a collider it starts inside. A sphere or box cast finds what the shape touches
// on its way, also what it overlaps at the start (that hit has distance 0 and point zero, as in
// Unity); a cast box is axis-aligned around the given orientation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = Vector3.Normalize(direction); }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = Vector3.Normalize(value); } }
    }

    public struct RaycastHit
    {
        internal Collider collider;
        internal Rigidbody rigidbody;
        internal float distance;
        Vector3 m_Point, m_Normal;

        internal RaycastHit(Collider collider, float distance, Vector3 point, Vector3 normal)
        {
            this.collider = collider;
            rigidbody = collider.attachedRigidbody;
            this.distance = distance;
            m_Point = point;
            m_Normal = normal;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }

        public Transform transform
        {
            get
            {
                if (rigidbody != null) return rigidbody.transform;
                return collider != null ? collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in RaycastAll(ray, maxDistance, layerMask))
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero)
                return hits.ToArray();
            foreach (Collider c in Colliders(layerMask))
            {
                float distance;
                Vector3 normal;
                if (c.WorldShape.RayEnter(ray.origin, ray.direction, out distance, out normal) && distance <= maxDistance)
                    hits.Add(new RaycastHit(c, distance, ray.origin + ray.direction * distance, normal));
            }
            return hits.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 dir = Vector3.Normalize(direction);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                Shape shape = c.WorldShape;
                float t;
                if (Geometry.Sweep(shape.Distance, shape.center, shape.BoundingRadius, origin, dir, maxDistance, radius, out t))
                    hits.Add(CastHit(c, shape, t, origin + dir * t, dir));
            }
            return hits.ToArray();
        }

        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 dir = Vector3.Normalize(direction);
            Shape cast = Shape.Box(center, Geometry.AxisAlignedExtents(orientation, halfExtents));
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                Shape shape = c.WorldShape;
                float t;
                bool hit;
                if (!shape.isSphere)
                {
                    // The cast box touches the collider box while its centre is in the box grown by its half sizes.
                    Shape grown = Shape.Box(shape.center, shape.extents + cast.extents);
                    Vector3 normal;
                    t = 0f;
                    hit = grown.Distance(center) == 0f || (grown.RayEnter(center, dir, out t, out normal) && t <= maxDistance);
                }
                else
                {
                    // Seen from the box, the sphere's centre comes toward it.
                    hit = Geometry.Sweep(cast.Distance, center, cast.BoundingRadius, shape.center, -dir, maxDistance, shape.radius, out t);
                }
                if (hit)
                    hits.Add(CastHit(c, shape, t, center + dir * t, dir));
            }
            return hits.ToArray();
        }

        static RaycastHit CastHit(Collider c, Shape shape, float t, Vector3 at, Vector3 dir)
        {
            if (t == 0f)
                return new RaycastHit(c, 0f, Vector3.zero, -dir);
            Vector3 point = shape.Closest(at);
            return new RaycastHit(c, t, point, Vector3.Normalize(at - point));
        }

        // Enabled colliders of active objects on the mask's layers.
        internal static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Host.All<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                    yield return c;
        }
    }

    // A collider's world shape: an axis-aligned box (centre, half sizes) or a sphere.
    struct Shape
    {
        internal Vector3 center, extents;
        internal float radius;
        internal bool isSphere;

        internal static Shape Box(Vector3 center, Vector3 extents) { return new Shape { center = center, extents = extents }; }
        internal static Shape Sphere(Vector3 center, float radius) { return new Shape { center = center, radius = radius, isSphere = true }; }

        internal float BoundingRadius { get { return isSphere ? radius : extents.magnitude; } }

        internal Vector3 Closest(Vector3 p)
        {
            if (isSphere)
            {
                Vector3 d = p - center;
                float m = d.magnitude;
                return m <= radius ? p : center + d * (radius / m);
            }
            return new Vector3(Mathf.Clamp(p.x, center.x - extents.x, center.x + extents.x), Mathf.Clamp(p.y, center.y - extents.y, center.y + extents.y), Mathf.Clamp(p.z, center.z - extents.z, center.z + extents.z));
        }

        // Shortest distance from p to the shape (0 inside).
        internal float Distance(Vector3 p) { return (p - Closest(p)).magnitude; }

        internal bool Overlaps(Shape other)
        {
            if (isSphere) return other.Distance(center) <= radius;
            if (other.isSphere) return Distance(other.center) <= other.radius;
            return Math.Abs(center.x - other.center.x) <= extents.x + other.extents.x
                && Math.Abs(center.y - other.center.y) <= extents.y + other.extents.y
                && Math.Abs(center.z - other.center.z) <= extents.z + other.extents.z;
        }

        // Where a ray (unit direction) enters the shape; false when it starts inside or misses.
        internal bool RayEnter(Vector3 o, Vector3 d, out float enter, out Vector3 normal)
        {
            enter = 0f;
            normal = Vector3.zero;
            if (isSphere)
            {
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, d), q = Vector3.Dot(oc, oc) - radius * radius;
                if (q <= 0f || b > 0f || b * b - q < 0f)
                    return false;
                enter = -b - (float)Math.Sqrt(b * b - q);
                normal = Vector3.Normalize(o + d * enter - center);
                return true;
            }
            // Slab test.
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, c = { center.x, center.y, center.z }, e = { extents.x, extents.y, extents.z };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) < 1e-9f)
                {
                    if (Math.Abs(oa[i] - c[i]) > e[i]) return false;
                    continue;
                }
                float t1 = (c[i] - e[i] - oa[i]) / da[i], t2 = (c[i] + e[i] - oa[i]) / da[i];
                if (Math.Min(t1, t2) > tmin)
                {
                    tmin = Math.Min(t1, t2);
                    normal = new Vector3(i == 0 ? -Math.Sign(da[i]) : 0f, i == 1 ? -Math.Sign(da[i]) : 0f, i == 2 ? -Math.Sign(da[i]) : 0f);
                }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            enter = tmin;
            return tmin > 0f && tmin <= tmax;
        }
    }

    static class Geometry
    {
        // Half sizes of the axis-aligned box around a box of half sizes half turned by rotation.
        internal static Vector3 AxisAlignedExtents(Quaternion rotation, Vector3 half)
        {
            Vector3 x = rotation * new Vector3(half.x, 0f, 0f), y = rotation * new Vector3(0f, half.y, 0f), z = rotation * new Vector3(0f, 0f, half.z);
            return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
        }

        // A sphere of radius r moving from o along the unit dir for up to length, against a shape
        // given by its distance function (and a centre and radius bounding it): the first distance
        // where they touch. The distance is convex along the line, so its minimum is found by
        // ternary search and the first contact by bisection before it.
        internal static bool Sweep(Func<Vector3, float> distanceTo, Vector3 center, float bound, Vector3 o, Vector3 dir, float length, float r, out float t)
        {
            t = 0f;
            if (distanceTo(o) <= r)
                return true;
            float a = 0f, b = Math.Min(length, 1e6f);
            float along = Mathf.Clamp(Vector3.Dot(center - o, dir), a, b);
            if ((o + dir * along - center).magnitude > bound + r)
                return false;
            for (int i = 0; i < 100; i++)
            {
                float m1 = a + (b - a) / 3f, m2 = b - (b - a) / 3f;
                if (distanceTo(o + dir * m1) <= distanceTo(o + dir * m2)) b = m2; else a = m1;
            }
            float best = (a + b) / 2f;
            if (distanceTo(o + dir * best) > r + 1e-4f)
                return false;
            a = 0f;
            b = best;
            for (int i = 0; i < 60; i++)
            {
                float m = (a + b) / 2f;
                if (distanceTo(o + dir * m) <= r + 1e-4f) b = m; else a = m;
            }
            t = b;
            return true;
        }
    }
}
