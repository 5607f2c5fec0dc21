// Stand-in for UnityEngine (engine not available here): colliders, collisions and contact points.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // World box: center, rotation and half size. A plain Collider is a point at its transform.
        internal virtual void GetBox(out Vector3 c, out Quaternion r, out Vector3 h)
        {
            c = transform.position;
            r = Quaternion.identity;
            h = Vector3.zero;
        }

        public virtual Bounds bounds
        {
            get
            {
                Vector3 c, h;
                Quaternion r;
                GetBox(out c, out r, out h);
                Vector3 e = Abs(r * new Vector3(h.x, 0f, 0f)) + Abs(r * new Vector3(0f, h.y, 0f)) + Abs(r * new Vector3(0f, 0f, h.z));
                return new Bounds(c, e * 2f);
            }
        }

        public virtual Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c, h;
            Quaternion r;
            GetBox(out c, out r, out h);
            Vector3 l = Quaternion.Inverse(r) * (p - c);
            l = new Vector3(Math.Clamp(l.x, -h.x, h.x), Math.Clamp(l.y, -h.y, h.y), Math.Clamp(l.z, -h.z, h.z));
            return c + r * l;
        }

        // Ray against the box; a ray starting inside does not hit, as in Unity.
        internal virtual bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 c, h;
            Quaternion r;
            GetBox(out c, out r, out h);
            Quaternion inv = Quaternion.Inverse(r);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            n = Vector3.zero;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
                float di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z;
                float hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Math.Min(tMax, t2);
            }
            if (axis < 0 || tMin > tMax || tMin < 0f)
            {
                return false;
            }
            float s = -Math.Sign(axis == 0 ? ld.x : axis == 1 ? ld.y : ld.z);
            n = r * new Vector3(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f);
            t = tMin;
            return true;
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetBox(out Vector3 c, out Quaternion r, out Vector3 h)
        {
            c = transform.TransformPoint(center);
            r = transform.rotation;
            h = Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float WorldRadius()
        {
            Vector3 s = Abs(transform.lossyScale);
            return radius * Math.Max(s.x, Math.Max(s.y, s.z));
        }

        internal override void GetBox(out Vector3 c, out Quaternion r, out Vector3 h)
        {
            c = transform.TransformPoint(center);
            r = Quaternion.identity;
            h = Vector3.one * WorldRadius();
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = transform.TransformPoint(center), d = p - c;
            float rr = WorldRadius();
            return d.sqrMagnitude <= rr * rr ? p : c + d.normalized * rr;
        }

        internal override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            Vector3 c = transform.TransformPoint(center), m = o - c;
            float rr = WorldRadius(), b = Vector3.Dot(m, d), q = m.sqrMagnitude - rr * rr, disc = b * b - q;
            t = 0f;
            n = Vector3.zero;
            if (q <= 0f || b > 0f || disc < 0f)
            {
                return false;
            }
            t = -b - (float)Math.Sqrt(disc);
            n = (o + d * t - c).normalized;
            return true;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Rigidbody rigidbody { get; private set; }
        public Transform transform { get { return rigidbody != null ? rigidbody.transform : collider.transform; } }
        public ContactPoint[] contacts { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public Vector3 impulse { get; private set; }

        // The collision as "self" sees it: the other collider, one contact point in the middle of the
        // overlap, normal from other towards self along the axis of least overlap.
        internal static Collision Make(Collider self, Collider other)
        {
            // This works on world axis-aligned bounds only, so a rotated box or a sphere meets
            // others as its enclosing box, the normal always lies along a world axis, and there is
            // one contact; in Unity, contacts come from the actual shapes and may number several.
            Bounds a = self.bounds, b = other.bounds;
            Vector3 min = Vector3.Max(a.center - a.extents, b.center - b.extents);
            Vector3 max = Vector3.Min(a.center + a.extents, b.center + b.extents);
            Vector3 size = max - min, d = a.center - b.center;
            Vector3 n;
            if (size.x <= size.y && size.x <= size.z)
            {
                n = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f);
            }
            else if (size.y <= size.z)
            {
                n = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f);
            }
            else
            {
                n = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f);
            }
            Rigidbody ra = self.attachedRigidbody, rb = other.attachedRigidbody;
            Vector3 rel = (rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero);
            float ma = ra != null && !ra.isKinematic ? ra.mass : 0f, mb = rb != null && !rb.isKinematic ? rb.mass : 0f;
            // Unlike Unity, whose impulse is what the solver applied, this is only an estimate:
            // reduced mass times closing speed along the normal, with no restitution or friction;
            // a kinematic or missing body counts as mass zero, so the other mass is used alone.
            float m = ma > 0f && mb > 0f ? ma * mb / (ma + mb) : ma + mb;
            var c = new Collision
            {
                collider = other,
                rigidbody = rb,
                relativeVelocity = rel,
                impulse = n * (m * Math.Abs(Vector3.Dot(rel, n))),
            };
            c.contacts = new[]
            {
                new ContactPoint { point = (min + max) * 0.5f, normal = n },
            };
            return c;
        }
    }
}
