// Stand-in for UnityEngine (engine not available here): physics queries and the plain fixed-step simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        // The project's layer collision matrix: pairs of layers that never collide.
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        static Physics()
        {
            Engine.OnReset += () =>
            {
                ignored.Clear();
                ignoredLayers.Clear();
                contacts.Clear();
                gravity = new Vector3(0f, -9.81f, 0f);
            };
        }

        static (int, int) Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (a == null || b == null)
            {
                return;
            }
            if (ignore)
            {
                ignored.Add(Key(a, b));
            }
            else
            {
                ignored.Remove(Key(a, b));
            }
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignoredLayers.Add(layer1 < layer2 ? (layer1, layer2) : (layer2, layer1));
        }

        internal static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c != null && c.enabled)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }

        static bool Passes(Collider c, int mask, QueryTriggerInteraction q)
        {
            if ((mask & (1 << c.gameObject.layer)) == 0)
            {
                return false;
            }
            // UseGlobal always counts as Collide here; Unity reads Physics.queriesHitTriggers for
            // it, which is true by default.
            return !c.isTrigger || q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f)
            {
                return hits.ToArray();
            }
            Vector3 dir = direction.normalized;
            foreach (Collider c in Colliders())
            {
                float t;
                Vector3 n;
                if (Passes(c, layerMask, queryTriggerInteraction) && c.Ray(origin, dir, out t, out n) && t <= maxDistance)
                {
                    hits.Add(new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c });
                }
            }
            // Hits come back nearest first, whereas Unity gives no order for RaycastAll results,
            // so code relying on this order may not match the engine.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (Collider c in Colliders())
            {
                if (Passes(c, layerMask, queryTriggerInteraction) && (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        }

        // One fixed step: move bodies, hold jointed bodies together, tick animators, then send trigger and collision messages.
        public static void Simulate(float step)
        {
            var bodies = new List<Rigidbody>();
            var joints = new List<Joint>();
            var animators = new List<Animator>();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                bodies.AddRange(go.GetComponents<Rigidbody>());
                joints.AddRange(go.GetComponents<Joint>());
                animators.AddRange(go.GetComponents<Animator>());
            }
            foreach (Rigidbody rb in bodies)
            {
                rb.Integrate(step);
            }
            for (int pass = 0; pass < 4; pass++)
            {
                foreach (Joint j in joints)
                {
                    j.Solve();
                }
            }
            foreach (Animator an in animators)
            {
                an.Tick(step);
            }

            var jointPairs = new HashSet<(Rigidbody, Rigidbody)>();
            foreach (Joint j in joints)
            {
                Rigidbody a = j.GetComponent<Rigidbody>();
                if (a != null && j.connectedBody != null)
                {
                    jointPairs.Add((a, j.connectedBody));
                    jointPairs.Add((j.connectedBody, a));
                }
            }

            List<Collider> cols = Colliders();
            int count = cols.Count;
            var bs = new Bounds[count];
            var rbs = new Rigidbody[count];
            for (int i = 0; i < count; i++)
            {
                bs[i] = cols[i].bounds;
                rbs[i] = cols[i].attachedRigidbody;
            }
            var now = new Dictionary<(Collider, Collider), bool>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < count; i++)
            {
                Collider a = cols[i];
                Rigidbody ra = rbs[i];
                for (int k = i + 1; k < count; k++)
                {
                    Collider b = cols[k];
                    Rigidbody rbB = rbs[k];
                    // Contact here is decided by axis-aligned bounding boxes alone, so colliders
                    // whose boxes touch but whose shapes do not still get Enter, Stay and Exit
                    // messages, unlike Unity, which tests the actual shapes.
                    if ((ra == null && rbB == null) || ra == rbB || !Overlap(bs[i], bs[k]) || ignored.Contains(Key(a, b)) || jointPairs.Contains((ra, rbB)))
                    {
                        continue;
                    }
                    bool trigger = a.isTrigger || b.isTrigger;
                    int la = a.gameObject.layer, lb = b.gameObject.layer;
                    // Layer pairs marked as ignored still exchange trigger messages here, whereas
                    // in Unity the layer collision matrix also stops trigger events between those
                    // layers.
                    if (!trigger && ignoredLayers.Contains(la < lb ? (la, lb) : (lb, la)))
                    {
                        continue;
                    }
                    if (!trigger && (ra == null || ra.isKinematic) && (rbB == null || rbB.isKinematic))
                    {
                        continue;
                    }
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    now[key] = trigger;
                    if (!contacts.ContainsKey(key))
                    {
                        entered.Add(key);
                    }
                }
            }

            var old = contacts;
            contacts = now;
            foreach (var p in entered)
            {
                Send(p.Item1, p.Item2, now[p], "Enter", step);
            }
            foreach (var kv in now)
            {
                if (old.ContainsKey(kv.Key))
                {
                    Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Stay", step);
                }
            }
            foreach (var kv in old)
            {
                if (!now.ContainsKey(kv.Key) && Live(kv.Key.Item1) && Live(kv.Key.Item2))
                {
                    Send(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit", step);
                }
            }

            foreach (Joint j in joints)
            {
                j.CheckBreak(step);
            }
            foreach (Rigidbody rb in bodies)
            {
                rb.appliedForce = Vector3.zero;
                rb.appliedTorque = Vector3.zero;
            }
        }

        // Unity sends no Exit for a collider that was destroyed, disabled or deactivated.
        static bool Live(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        static bool Overlap(Bounds a, Bounds b)
        {
            Vector3 d = a.center - b.center, e = a.extents + b.extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        static void Send(Collider a, Collider b, bool trigger, string phase, float step)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase, b);
                Deliver(b, "OnTrigger" + phase, a);
                return;
            }
            Collision ca = Collision.Make(a, b), cb = Collision.Make(b, a);
            if (phase == "Enter")
            {
                AddImpact(a.attachedRigidbody, ca.impulse, step);
                AddImpact(b.attachedRigidbody, cb.impulse, step);
            }
            Deliver(a, "OnCollision" + phase, ca);
            Deliver(b, "OnCollision" + phase, cb);
        }

        static void AddImpact(Rigidbody rb, Vector3 impulse, float step)
        {
            if (rb != null && !rb.isKinematic)
            {
                rb.appliedForce += impulse / step;
            }
        }

        static void Deliver(Collider c, string message, object arg)
        {
            if (c == null)
            {
                return;
            }
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
