// Stand-in for the game engine's 2D physics (not the engine): 2D colliders and bodies hold their settings; queries are answered from
// the enabled colliders' bounds in the XY plane (circles exactly), honouring layer masks, nearest hit first; collision response is in Contacts.cs;
// a spring joint pulls its body towards its connected anchor.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries pass through All, which keeps the live colliders that match the layer mask, the
    /// trigger setting and the z-depth range. Cast asks each collider's Intersect for a distance
    /// and normal, then sorts the hits nearest first. Rigidbody2D integrates gravity, drag and
    /// velocity itself in FixedUpdate. SpringJoint2D changes that velocity before the body moves.
    /// </summary>
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
        public float friction { get; set; } = 0.4f;
        public float bounciness { get; set; }
    }

    public struct RaycastHit2D
    {
        internal Collider2D col;
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public Vector2 centroid { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider => col;
        public Transform transform => col != null ? col.transform : null;
        public Rigidbody2D rigidbody => col != null ? col.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.col != null;
    }

    public struct ContactPoint2D
    {
        internal Vector2 p, n; internal Collider2D self, other; internal float sep;
        // For the start and tests, which raise collision messages themselves.
        public ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider) { p = point; n = normal; other = collider; self = otherCollider; sep = 0f; }
        public Vector2 point => p;
        public Vector2 normal => n;
        public Collider2D collider => other;
        public Collider2D otherCollider => self;
        public float separation => sep;
    }

    public class Collision2D
    {
        internal ContactPoint2D[] contactList = new ContactPoint2D[0];
        public Collision2D() { }
        public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider; this.otherCollider = otherCollider; this.relativeVelocity = relativeVelocity; contactList = contacts ?? new ContactPoint2D[0];
        }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint2D[] contacts => (ContactPoint2D[])contactList.Clone();
        public int contactCount => contactList.Length;
        public ContactPoint2D GetContact(int index) => contactList[index];
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        internal bool Live => this != null && isActiveAndEnabled;
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
        internal Bounds Flat { get { Bounds b = bounds; b.center = new Vector3(b.center.x, b.center.y, 0f); b.size = new Vector3(b.size.x, b.size.y, 0f); return b; } }

        public bool OverlapPoint(Vector2 point) => Live && Contains(point);
        internal virtual bool Contains(Vector2 p) { Bounds b = Flat; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
        internal virtual bool Overlaps(Vector2 c, float r) { Bounds b = Flat; Vector3 q = b.ClosestPoint(new Vector3(c.x, c.y, 0f)); return (new Vector2(q.x, q.y) - c).sqrMagnitude <= r * r; }
        internal virtual bool Intersect(Vector2 origin, Vector2 dir, float radius, out float distance, out Vector2 normal)
        {
            Bounds b = Flat;
            // Growing each side by the radius gives square corners, unlike Unity, where a circle
            // swept past a box corner follows a rounded outline.
            b.Expand(new Vector3(radius * 2f, radius * 2f, 0f));
            bool hit = Collider.RayBox(new Ray(new Vector3(origin.x, origin.y, 0f), new Vector3(dir.x, dir.y, 0f)), b, out distance, out Vector3 n);
            normal = new Vector2(n.x, n.y);
            return hit;
        }
        /// <summary>
        /// Unity answers IsTouching from the contacts of the last physics step. This version tests
        /// the current bounds overlap at once.
        /// </summary>
        public bool IsTouching(Collider2D collider) => collider != null && Live && collider.Live && Flat.Intersects(collider.Flat);
        public Vector2 ClosestPoint(Vector2 position) { Vector3 q = Flat.ClosestPoint(new Vector3(position.x, position.y, 0f)); return new Vector2(q.x, q.y); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>
        /// A rotated box becomes its axis-aligned bounds, so point, overlap and cast tests cover
        /// the corners of that larger box, unlike Unity, which tests the rotated box itself.
        /// </summary>
        public override Bounds bounds => Renderer.TransformBounds(new Bounds(new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f)), transform);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        internal Vector2 WorldCenter { get { Vector3 c = transform.TransformPoint(offset); return new Vector2(c.x, c.y); } }
        public override Bounds bounds { get { Vector3 c = transform.TransformPoint(offset); float r = WorldRadius; return new Bounds(c, new Vector3(r * 2f, r * 2f, 0f)); } }
        internal override bool Contains(Vector2 p) => (p - WorldCenter).magnitude <= WorldRadius;
        internal override bool Overlaps(Vector2 c, float r) => (c - WorldCenter).magnitude <= WorldRadius + r;
        internal override bool Intersect(Vector2 origin, Vector2 dir, float radius, out float distance, out Vector2 normal)
        {
            Vector2 c = WorldCenter, oc = origin - c;
            float r = WorldRadius + radius, b = Vector2.Dot(oc, dir), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = 0f; normal = Vector2.zero;
            if ((q > 0f && b > 0f) || disc < 0f) return false;
            distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] pts = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get => (Vector2[])pts.Clone(); set => pts = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        public override Bounds bounds => Edges.BoundsOf(pts, offset, transform);
    }

    internal static class Edges
    {
        internal static Bounds BoundsOf(Vector2[] pts, Vector2 offset, Transform t)
        {
            if (pts.Length == 0) return new Bounds(t.position, Vector3.zero);
            var b = new Bounds(t.TransformPoint(pts[0] + offset), Vector3.zero);
            foreach (var p in pts) b.Encapsulate(t.TransformPoint(p + offset));
            return b;
        }
    }

    public class Rigidbody2D : Component
    {
        Vector2 vel; float angVel; bool sleeping;
        public Vector2 velocity { get => vel; set { vel = value; sleeping = false; } }
        public float angularVelocity { get => angVel; set { angVel = value; sleeping = false; } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public bool useFullKinematicContacts { get; set; }
        public bool freezeRotation { get => (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; set => constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation : constraints & ~RigidbodyConstraints2D.FreezeRotation; }
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get { Vector3 p = transform.position; return new Vector2(p.x, p.y); } set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        /// <summary>
        /// The value comes from eulerAngles.z, so it is wrapped to 0–360. Unity's
        /// Rigidbody2D.rotation keeps whole turns, for example 370 rather than 10.
        /// </summary>
        public float rotation { get => transform.eulerAngles.z; set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); } }

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            float m = Mathf.Max(mass, 1e-7f);
            velocity = vel + (mode == ForceMode2D.Impulse ? force / m : force * (Time.fixedDeltaTime / m));
        }
        /// <summary>
        /// The position is ignored, so an off-centre force adds no torque, unlike Unity.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
        public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            float m = Mathf.Max(mass, 1e-7f);
            // The torque is divided by mass, unlike Unity, which divides by the body's rotational
            // inertia.
            angularVelocity = angVel + (mode == ForceMode2D.Impulse ? torque / m : torque * (Time.fixedDeltaTime / m)) * Mathf.Rad2Deg;
        }
        // The part of a move that the constraints leave free.
        internal Vector2 Free(Vector2 d) => new Vector2((constraints & RigidbodyConstraints2D.FreezePositionX) != 0 ? 0f : d.x, (constraints & RigidbodyConstraints2D.FreezePositionY) != 0 ? 0f : d.y);
        /// <summary>
        /// The body jumps to the position at once, unlike Unity, which moves it during the next
        /// physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;
        public void MoveRotation(float angle) => rotation = angle;
        public void MoveRotation(Quaternion rot) => rotation = rot.eulerAngles.z;
        public void Sleep() { sleeping = true; vel = Vector2.zero; angVel = 0f; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        // Each physics step pulls a dynamic body by the gravity (times its scale) and moves the body by its velocity.
        void FixedUpdate()
        {
            if (!simulated || sleeping || bodyType == RigidbodyType2D.Static) return;
            float dt = Time.fixedDeltaTime;
            if (bodyType == RigidbodyType2D.Dynamic) vel += Physics2D.gravity * (gravityScale * dt);
            // Unity scales velocity by 1/(1+drag·dt). This linear factor reaches zero once drag·dt
            // is 1, for example drag 50 at dt 0.02.
            if (drag > 0f) vel *= Mathf.Clamp01(1f - drag * dt);
            if (angularDrag > 0f) angVel *= Mathf.Clamp01(1f - angularDrag * dt);
            Vector2 v = vel;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
            if (v != Vector2.zero) transform.position += new Vector3(v.x, v.y, 0f) * dt;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0 && angVel != 0f) rotation = rotation + angVel * dt;
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
        public bool enableCollision { get; set; }
    }
    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }
    public class SpringJoint2D : AnchoredJoint2D
    {
        /// <summary>
        /// The flag is never read, so distance stays 1 unless set, unlike Unity, which sets it from
        /// the bodies' starting separation.
        /// </summary>
        public bool autoConfigureDistance { get; set; } = true;
        public float distance { get; set; } = 1f;
        public float dampingRatio { get; set; }
        public float frequency { get; set; } = 1f;

        // Each physics step a damped spring of the joint's frequency and damping ratio pulls this object's dynamic body so that its
        // anchor lies `distance` from the connected anchor (on the connected body, else in the world).
        void FixedUpdate()
        {
            Rigidbody2D own = GetComponent<Rigidbody2D>();
            if (own == null || own.bodyType != RigidbodyType2D.Dynamic || !own.simulated) return;
            Vector2 target = connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor;
            Vector2 d = (Vector2)transform.TransformPoint(anchor) - target;
            float length = d.magnitude, w = 2f * Mathf.PI * frequency;
            if (length < 1e-6f) return;
            Vector2 dir = d / length, v = own.velocity - (connectedBody != null ? connectedBody.velocity : Vector2.zero);
            // Only this body is pushed; unlike Unity, the connected body gets no opposite pull.
            // With frequency 0, w is 0 and there is no force, whereas Unity treats 0 as the
            // stiffest spring.
            own.velocity += -dir * ((length - distance) * w * w + Vector2.Dot(v, dir) * 2f * dampingRatio * w) * Time.fixedDeltaTime;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static int velocityIterations { get; set; } = 8;
        public static int positionIterations { get; set; } = 3;
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        static (int, int) Key(int a, int b) => a < b ? (a, b) : (b, a);
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            var k = Key(collider1.GetInstanceID(), collider2.GetInstanceID());
            if (ignore) ignoredPairs.Add(k); else ignoredPairs.Remove(k);
        }
        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) => collider1 != null && collider2 != null && ignoredPairs.Contains(Key(collider1.GetInstanceID(), collider2.GetInstanceID()));
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { if (ignore) ignoredLayers.Add(Key(layer1, layer2)); else ignoredLayers.Remove(Key(layer1, layer2)); }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains(Key(layer1, layer2));

        internal static IEnumerable<Collider2D> All(int layerMask, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                float z = c.transform.position.z;
                if (z >= minDepth && z <= maxDepth) yield return c;
            }
        }

        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float radius, float distance, int layerMask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return hits;
            foreach (var c in All(layerMask, minDepth, maxDepth))
            {
                if (c.Intersect(origin, dir, radius, out float d, out Vector2 n) && d <= distance)
                {
                    Vector2 centroid = origin + dir * d;
                    hits.Add(new RaycastHit2D { col = c, distance = d, centroid = centroid, point = centroid - n * radius, normal = n, fraction = float.IsInfinity(distance) ? 0f : d / Mathf.Max(distance, 1e-6f) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, 0f, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(origin, direction, radius, distance, layerMask, minDepth, maxDepth).FirstOrDefault();
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => Cast(start, end - start, 0f, (end - start).magnitude, layerMask, minDepth, maxDepth).FirstOrDefault();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => All(layerMask, minDepth, maxDepth).FirstOrDefault(c => c.Contains(point));
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => All(layerMask, minDepth, maxDepth).FirstOrDefault(c => c.Overlaps(point, radius));
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
            => All(layerMask, minDepth, maxDepth).Where(c => c.Overlaps(point, radius)).ToArray();
    }
}
