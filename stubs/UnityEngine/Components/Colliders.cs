// Stands in for Unity's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider,
// CharacterController, Collider2D/BoxCollider2D/CircleCollider2D): shapes as world bounds (spheres as spheres);
// CharacterController.Move moves the transform, sliding along and stopping on the bounds of solid colliders,
// and sliding round the upright capsule of another character controller.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public float contactOffset { get; set; } = 0.01f;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>World AABB; empty when the collider is disabled or its object inactive, as in Unity.</summary>
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds();

        internal bool IsLive => this != null && m_Enabled && gameObject.activeInHierarchy;
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);
        internal virtual bool GetSphere(out Vector3 center, out float radius) { center = default; radius = 0f; return false; }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPoint(Vector3 position)
        {
            // Every shape but a sphere answers with its axis-aligned world bounds, so a rotated
            // box, a capsule or a mesh gives the nearest point on that box, unlike Unity, which
            // measures against the collider's true shape.
            if (!GetSphere(out Vector3 c, out float r)) return ClosestPointOnBounds(position);
            Vector3 d = position - c;
            return d.magnitude <= r ? position : c + d.normalized * r;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
            => CastAgainst(ray.origin, ray.direction, 0f, maxDistance, out hitInfo);

        internal bool OverlapsSphere(Vector3 p, float r)
        {
            if (GetSphere(out Vector3 c, out float cr)) return (p - c).sqrMagnitude <= (r + cr) * (r + cr);
            return WorldBounds().SqrDistance(p) <= r * r;
        }

        internal bool CastAgainst(Vector3 o, Vector3 d, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            float t; Vector3 n; bool ok;
            if (GetSphere(out Vector3 c, out float r)) ok = Shapes.RaySphere(o, d, c, r + radius, out t, out n);
            else
            {
                // A non-sphere collider is cast against its world AABB grown by the cast radius,
                // unlike Unity, which casts against the oriented box, the capsule or the mesh
                // itself.
                Bounds b = WorldBounds();
                Vector3 grow = new Vector3(radius, radius, radius);
                ok = Shapes.RayAabb(o, d, b.min - grow, b.max + grow, out t, out n);
            }
            if (!ok || t > maxDistance) return false;
            hit = new RaycastHit { m_Collider = this, point = o + d * t - n * radius, normal = n, distance = t };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        internal override Bounds WorldBounds() => Shapes.LocalBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        internal override Bounds WorldBounds()
        {
            GetSphere(out Vector3 c, out float r);
            return new Bounds(c, Vector3.one * (2f * r));
        }
        internal override bool GetSphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(center);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z (local axis).</summary>
        public int direction = 1;
        /// <summary>
        /// This stub has no sphere or capsule test for capsules, so ClosestPoint, casts and
        /// overlaps treat a capsule as this box, unlike Unity, which uses its rounded shape.
        /// </summary>
        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            int a = Mathf.Clamp(direction, 0, 2), o1 = (a + 1) % 3, o2 = (a + 2) % 3;
            float r = radius * Mathf.Max(Mathf.Abs(s[o1]), Mathf.Abs(s[o2]));
            float halfSeg = Mathf.Max(height * 0.5f * Mathf.Abs(s[a]), r) - r;
            Vector3 axis = Vector3.zero; axis[a] = 1f;
            Vector3 c = transform.TransformPoint(center), ext = transform.rotation * axis * halfSeg;
            var b = new Bounds(c + ext, Vector3.one * (2f * r));
            b.Encapsulate(new Bounds(c - ext, Vector3.one * (2f * r)));
            return b;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        /// <summary>
        /// The mesh stands as the box of its bounds, convex or not, unlike Unity, where a
        /// non-convex MeshCollider collides with the mesh's triangles.
        /// </summary>
        internal override Bounds WorldBounds()
            => sharedMesh != null ? Shapes.LocalBox(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.WorldBounds();
    }

    /// <summary>An upright capsule moved by Move: slides along the bounds of solid (non-trigger) colliders and round
    /// other controllers' capsules, steps onto ledges up to stepOffset, and records what it touched (collisionFlags,
    /// isGrounded).</summary>
    public class CharacterController : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;
        public float minMoveDistance = 0.001f;
        public bool detectCollisions = true;
        public bool enableOverlapRecovery = true;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        float m_FallSpeed;
        const float Eps = 1e-4f;

        internal override Bounds WorldBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            float hh = Mathf.Max(height * 0.5f * Mathf.Abs(s.y), r);
            return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, 2f * hh, 2f * r));
        }

        public bool SimpleMove(Vector3 speed)
        {
            m_FallSpeed = isGrounded ? 0f : m_FallSpeed + Physics.gravity.y * Time.deltaTime;
            Move(new Vector3(speed.x, m_FallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }

        static bool Across(Bounds a, Bounds b, int axis) => a.min[axis] < b.max[axis] - Eps && a.max[axis] > b.min[axis] + Eps;

        /// <summary>
        /// The stub pushes the controller out against other colliders' world boxes one axis at a
        /// time, in the order Y, X, Z, and never reads slopeLimit, skinWidth or minMoveDistance or
        /// sends OnControllerColliderHit. Unity sweeps the capsule against real shapes and applies
        /// all of these.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!IsLive) { Debug.LogWarning("CharacterController.Move called on inactive controller"); return CollisionFlags.None; }
            Bounds b = WorldBounds();
            Vector3 startCenter = b.center;
            var solids = new List<Bounds>();
            var controllers = new List<CharacterController>();
            foreach (var c in Physics.Live(Physics.AllLayers, QueryTriggerInteraction.Ignore))
            {
                if (c == this || c.transform == transform || c.transform.IsChildOf(transform)) continue;
                if (c is CharacterController cc) { controllers.Add(cc); continue; }
                Bounds cb = c.WorldBounds();
                if (Across(b, cb, 0) && Across(b, cb, 1) && Across(b, cb, 2)) continue; // already inside: let it out
                solids.Add(cb);
            }
            var flags = CollisionFlags.None;

            float dy = motion.y;
            foreach (var s in solids)
            {
                if (!Across(b, s, 0) || !Across(b, s, 2)) continue;
                if (dy < 0f && s.max.y <= b.min.y + Eps && s.max.y - b.min.y >= dy) { dy = Mathf.Min(0f, s.max.y - b.min.y); flags |= CollisionFlags.Below; }
                else if (dy > 0f && s.min.y >= b.max.y - Eps && s.min.y - b.max.y <= dy) { dy = Mathf.Max(0f, s.min.y - b.max.y); flags |= CollisionFlags.Above; }
            }
            b.center += new Vector3(0f, dy, 0f);

            float lift = 0f;
            foreach (int axis in new[] { 0, 2 })
            {
                float d = motion[axis];
                if (d == 0f) continue;
                int other = 2 - axis;
                foreach (var s in solids)
                {
                    if (!Across(b, s, other) || !Across(b, s, 1)) continue;
                    float rise = s.max.y - b.min.y;
                    bool step = rise <= stepOffset;
                    if (d > 0f && s.min[axis] >= b.max[axis] - Eps && s.min[axis] - b.max[axis] < d)
                    {
                        if (step) lift = Mathf.Max(lift, rise); else { d = Mathf.Max(0f, s.min[axis] - b.max[axis]); flags |= CollisionFlags.Sides; }
                    }
                    else if (d < 0f && s.max[axis] <= b.min[axis] + Eps && s.max[axis] - b.min[axis] > d)
                    {
                        if (step) lift = Mathf.Max(lift, rise); else { d = Mathf.Min(0f, s.max[axis] - b.min[axis]); flags |= CollisionFlags.Sides; }
                    }
                }
                Vector3 c = b.center; c[axis] += d; b.center = c;
            }
            if (lift > 0f) { b.center += new Vector3(0f, lift, 0f); flags |= CollisionFlags.Below; }
            // Against another controller: out of its round body along the contact normal (no deeper than it started).
            foreach (var o in controllers)
            {
                Bounds ob = o.WorldBounds();
                if (!Across(b, ob, 1)) continue;
                Vector3 from = startCenter - ob.center, to = b.center - ob.center;
                from.y = to.y = 0f;
                float limit = Mathf.Min(b.extents.x + ob.extents.x, from.magnitude);
                if (to.magnitude >= limit || to.magnitude < Eps) continue;
                b.center += to.normalized * limit - to;
                flags |= CollisionFlags.Sides;
            }

            Vector3 delta = b.center - startCenter;
            transform.position += delta;
            collisionFlags = flags;
            isGrounded = (flags & CollisionFlags.Below) != 0;
            velocity = Time.deltaTime > 0f ? delta / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }

    // ---- 2D (the handheld mini-game): shapes in the world XY plane ----
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated = true;
        public float gravityScale = 1f;
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        public Bounds bounds => IsLive ? WorldBounds() : new Bounds();
        internal bool IsLive => this != null && isActiveAndEnabled;
        internal virtual Bounds WorldBounds() => new Bounds(transform.TransformPoint(offset), Vector3.zero);
        internal virtual bool GetCircle(out Vector2 c, out float r) { c = default; r = 0f; return false; }

        internal bool Overlaps2D(Collider2D o)
        {
            bool ca = GetCircle(out Vector2 pa, out float ra), cb = o.GetCircle(out Vector2 pb, out float rb);
            if (ca && cb) return (pa - pb).sqrMagnitude <= (ra + rb) * (ra + rb);
            if (ca || cb)
            {
                Vector2 p = ca ? pa : pb; float r = ca ? ra : rb; Bounds box = ca ? o.WorldBounds() : WorldBounds();
                Vector2 q = new Vector2(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y));
                return (q - p).sqrMagnitude <= r * r;
            }
            Bounds a = WorldBounds(), b = o.WorldBounds();
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Bounds WorldBounds() => Shapes.LocalBox(transform, offset, new Vector3(size.x, size.y, 0f));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Bounds WorldBounds()
        {
            GetCircle(out Vector2 c, out float r);
            return new Bounds(c, new Vector3(2f * r, 2f * r, 0f));
        }
        internal override bool GetCircle(out Vector2 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.TransformPoint(offset);
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return true;
        }
    }
}
