// Stands in for Unity's 3D/2D physics queries and contact messages (UnityEngine.Physics, RaycastHit, Collision):
// plain geometry against the world bounds of enabled colliders on active objects (spheres as spheres),
// trigger/collision messages from overlaps each fixed step. No dynamics, no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// IgnoreCollision has an empty body in this stub, so the pair keeps getting overlap messages;
    /// in Unity it stops that pair from colliding.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point, m_Normal; internal Collider m_This, m_Other;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public Collider thisCollider => m_This;
        public Collider otherCollider => m_Other;
        /// <summary>
        /// Always 0 in this stub; Unity reports how far apart or how deep the two shapes are at
        /// this contact.
        /// </summary>
        public float separation => 0f;
    }

    /// <summary>Passed to OnCollisionEnter/Stay/Exit: describes the other side.</summary>
    public class Collision
    {
        internal Collider m_Other; internal ContactPoint[] m_Contacts; internal Vector3 m_RelVel;
        public Collider collider => m_Other;
        public GameObject gameObject => m_Other != null ? m_Other.gameObject : null;
        public Transform transform => m_Other != null ? m_Other.transform : null;
        public Rigidbody rigidbody => m_Other != null ? m_Other.attachedRigidbody : null;
        public ContactPoint[] contacts => m_Contacts;
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
        public Vector3 relativeVelocity => m_RelVel;
        /// <summary>
        /// Always zero in this stub; Unity gives the total impulse applied to resolve the contact.
        /// </summary>
        public Vector3 impulse => Vector3.zero;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;
        /// <summary>
        /// Does nothing here, so ignored pairs still reach StandInFixedStep and send Enter, Stay
        /// and Exit messages.
        /// </summary>
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }

        // ---- the colliders a query sees ----
        internal static List<Collider> Live(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.IsLive && ((1 << c.gameObject.layer) & layerMask) != 0 && (triggers || !c.isTrigger)) list.Add(c);
            return list;
        }

        // ---- rays and casts ----
        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 d = direction.normalized;
            foreach (var c in Live(layerMask, q))
                if (c.CastAgainst(origin, d, radius, maxDistance, out var hit)) hits.Add(hit);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, (end - start).magnitude, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, queryTriggerInteraction);

        // ---- overlaps ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var r = new List<Collider>();
            foreach (var c in Live(layerMask, queryTriggerInteraction))
                if (c.OverlapsSphere(position, radius)) r.Add(c);
            return r.ToArray();
        }
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var all = OverlapSphere(position, radius, layerMask, queryTriggerInteraction);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // A rotated box is replaced by the axis-aligned box around it, so colliders near its
            // corners also match; Unity tests the oriented box itself.
            Bounds box = Shapes.OrientedAabb(center, halfExtents, orientation);
            var r = new List<Collider>();
            foreach (var c in Live(layerMask, queryTriggerInteraction))
                if (Shapes.Overlap(c, box)) r.Add(c);
            return r.ToArray();
        }

        // ---- contact messages, run by the stand-in frame loop each fixed step ----
        sealed class Pair { public Object a, b; public bool trigger; public bool is2D; }
        static readonly Dictionary<(int, int), Pair> s_Touching = new Dictionary<(int, int), Pair>();

        internal static void StandInReset() => s_Touching.Clear();

        internal static void StandInFixedStep()
        {
            var now = new Dictionary<(int, int), Pair>();
            var colliders = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>()) if (c.IsLive) colliders.Add(c);
            int n = colliders.Count;
            var bodies = new Rigidbody[n];
            var boxes = new Bounds[n];
            for (int i = 0; i < n; i++) { bodies[i] = colliders[i].attachedRigidbody; boxes[i] = colliders[i].WorldBounds(); }
            // Layers are not checked for pairs, unlike Unity, whose layer collision matrix can
            // keep two layers from ever touching.
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    if (!Shapes.AabbOverlap(boxes[i], boxes[j])) continue;
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || (ra is object && ReferenceEquals(ra, rb))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = trigger
                        ? (ra is object || rb is object || a is CharacterController || b is CharacterController)
                        : ((ra is object && !ra.isKinematic) || (rb is object && !rb.isKinematic));
                    if (!moving || !Shapes.Overlap(a, b)) continue;
                    now[Key(a, b)] = new Pair { a = a, b = b, trigger = trigger };
                }
            var colliders2D = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>()) if (c.IsLive) colliders2D.Add(c);
            for (int i = 0; i < colliders2D.Count; i++)
                for (int j = i + 1; j < colliders2D.Count; j++)
                {
                    Collider2D a = colliders2D[i], b = colliders2D[j];
                    if (a.gameObject == b.gameObject) continue;
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    // Only 2D trigger pairs are kept, so OnCollisionEnter2D, Stay2D and Exit2D are
                    // never sent; Unity sends them when a non-trigger pair touches and one of them
                    // has a dynamic body.
                    if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || !a.Overlaps2D(b)) continue;
                    now[Key(a, b)] = new Pair { a = a, b = b, trigger = true, is2D = true };
                }

            foreach (var kv in now)
                Dispatch(kv.Value, Same(s_Touching, kv.Key, kv.Value) ? "Stay" : "Enter");
            foreach (var kv in s_Touching)
                if (!Same(now, kv.Key, kv.Value) && Live(kv.Value.a) && Live(kv.Value.b)) Dispatch(kv.Value, "Exit"); // as in Unity, a collider switched off or destroyed sends no exit
            s_Touching.Clear();
            foreach (var kv in now) s_Touching[kv.Key] = kv.Value;
        }

        static bool Live(Object o) => o is Collider c ? c.IsLive : o is Collider2D d && d.IsLive;
        static (int, int) Key(Object a, Object b) => (a.GetInstanceID(), b.GetInstanceID());
        static bool Same(Dictionary<(int, int), Pair> set, (int, int) key, Pair p)
            => set.TryGetValue(key, out var q) && ReferenceEquals(q.a, p.a) && ReferenceEquals(q.b, p.b) && q.trigger == p.trigger;

        static void Dispatch(Pair p, string phase)
        {
            string msg = (p.trigger ? "OnTrigger" : "OnCollision") + phase + (p.is2D ? "2D" : "");
            Deliver(p.a, p.b, msg, p);
            Deliver(p.b, p.a, msg, p);
        }

        static void Deliver(Object self, Object other, string msg, Pair p)
        {
            if (self == null) return; // destroyed: nothing left to tell
            object arg = p.trigger ? other : MakeCollision((Collider)self, (Collider)other);
            var go = ((Component)self).gameObject;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Component body = self is Collider collider ? collider.attachedRigidbody : ((Collider2D)self).attachedRigidbody;
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            var col = new Collision { m_Other = other };
            Vector3 point = self.transform.position, normal = Vector3.up;
            if (other != null)
            {
                Bounds a = self.bounds, b = other.bounds;
                Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
                point = (lo + hi) * 0.5f;
                normal = (a.center - b.center).normalized;
            }
            // Gives one contact, at the middle of the overlap of the two bounds, with its normal
            // along the line between their centres; Unity reports the actual contact points.
            col.m_Contacts = new[] { new ContactPoint { m_Point = point, m_Normal = normal, m_This = self, m_Other = other } };
            Rigidbody rs = self.attachedRigidbody, ro = other != null ? other.attachedRigidbody : null;
            col.m_RelVel = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
            return col;
        }
    }

    /// <summary>Geometry shared by the physics stand-in: AABBs, spheres, slab tests.</summary>
    internal static class Shapes
    {
        public static Bounds OrientedAabb(Vector3 center, Vector3 half, Quaternion q)
        {
            if (q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0) q = Quaternion.identity;
            Vector3 ax = q * new Vector3(half.x, 0, 0), ay = q * new Vector3(0, half.y, 0), az = q * new Vector3(0, 0, half.z);
            var ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                                  Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                                  Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(center, ext * 2f);
        }

        /// <summary>World AABB of a local box (center, size) under a transform.</summary>
        public static Bounds LocalBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            Vector3 half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
            return OrientedAabb(t.TransformPoint(center), half, t.rotation);
        }

        public static bool AabbOverlap(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        public static bool Overlap(Collider c, Bounds box)
        {
            if (c.GetSphere(out Vector3 sc, out float sr)) return box.SqrDistance(sc) <= sr * sr;
            // Any collider that is not a sphere is tested by its world bounds, so rotated boxes
            // and capsules can match where Unity's exact shape test does not.
            return AabbOverlap(c.bounds, box);
        }

        public static bool Overlap(Collider a, Collider b)
        {
            bool sa = a.GetSphere(out Vector3 ca, out float ra), sb = b.GetSphere(out Vector3 cb, out float rb);
            if (sa && sb) return (ca - cb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (sa) return b.bounds.SqrDistance(ca) <= ra * ra;
            if (sb) return a.bounds.SqrDistance(cb) <= rb * rb;
            return AabbOverlap(a.bounds, b.bounds);
        }

        /// <summary>Slab test; false when the origin starts inside the box (as Unity's queries).</summary>
        public static bool RayAabb(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i];
                if (Mathf.Abs(di) < 1e-9f) { if (oi < min[i] || oi > max[i]) return false; continue; }
                float t1 = (min[i] - oi) / di, t2 = (max[i] - oi) / di, s = -1f;
                if (t1 > t2) { float k = t1; t1 = t2; t2 = k; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            t = tmin; n[axis] = sign;
            return true;
        }

        public static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f || b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            n = (o + d * t - c).normalized;
            return true;
        }
    }
}
