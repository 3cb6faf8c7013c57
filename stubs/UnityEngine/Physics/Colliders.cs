// Stand-in for the game engine's 3D colliders, rigidbodies, joints and character controller (not the engine): they hold their settings;
// bounds come from the transform and the collider's shape; collision response is in Contacts.cs. A dynamic body with useGravity falls by
// Physics.gravity; one at rest falls asleep (IsSleeping) until a velocity, force or move wakes it. A joint other than a spring holds its
// anchor and the connected body's together each physics step (the leading body carries the other, and they move on at one velocity; it turns freely).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Box, capsule and mesh colliders are tested as world bounds, and sphere colliders as spheres,
    /// in ray and overlap checks. The character controller moves by direct offsets, with a ground
    /// probe through Physics.Query. Rigidbodies and joints advance in their own FixedUpdate: forces
    /// change velocity at once, and each step applies gravity, drag and constraints to the
    /// transform.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float bounciness { get; set; }
    }

    public struct RaycastHit
    {
        internal Collider col;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => col;
        public Transform transform => col != null ? col.transform : null;
        public Rigidbody rigidbody => col != null ? col.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        internal Vector3 p, n; internal Collider self, other; internal float sep;
        // For the start and tests, which raise collision messages themselves.
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) { p = point; n = normal; self = thisCollider; other = otherCollider; sep = 0f; }
        public Vector3 point => p;
        public Vector3 normal => n;
        public Collider thisCollider => self;
        public Collider otherCollider => other;
        public float separation => sep;
    }

    public class Collision
    {
        internal ContactPoint[] contactList = new ContactPoint[0];
        public Collision() { }
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider; this.relativeVelocity = relativeVelocity; contactList = contacts ?? new ContactPoint[0];
        }
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts => (ContactPoint[])contactList.Clone();
        public int contactCount => contactList.Length;
        public ContactPoint GetContact(int index) => contactList[index];
    }

    public class Collider : Component
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// Unlike the engine, which gives a collider its own copy of a shared material here, this
        /// getter returns the shared one (creating it when null), so edits reach every collider
        /// using it.
        /// </summary>
        public PhysicMaterial material { get => sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Live => this != null && enabledFlag && gameObject.activeInHierarchy;

        internal static Vector3 AbsScale(Transform t) { Vector3 s = t.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        internal static float MaxScale(Transform t) { Vector3 s = AbsScale(t); return Mathf.Max(s.x, Mathf.Max(s.y, s.z)); }

        // Ray against the collider's shape (its world bounds, or the sphere for sphere colliders) grown by `radius`.
        internal virtual bool Intersect(Ray ray, float radius, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            b.Expand(radius * 2f);
            return RayBox(ray, b, out distance, out normal);
        }
        internal static bool RayBox(Ray ray, Bounds b, out float distance, out Vector3 normal)
        {
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i];
                if (Mathf.Abs(di) < 1e-9f) { if (oi < min[i] || oi > max[i]) { distance = 0f; normal = Vector3.zero; return false; } continue; }
                float t1 = (min[i] - oi) / di, t2 = (max[i] - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) { distance = 0f; normal = Vector3.zero; return false; }
            }
            if (tmax < 0f) { distance = 0f; normal = Vector3.zero; return false; }
            normal = Vector3.zero;
            // A ray that starts inside the box hits at distance 0 with a normal against the ray,
            // whereas the engine's raycasts miss colliders that contain the ray's origin.
            if (tmin < 0f) { distance = 0f; normal = -d; return true; }
            distance = tmin;
            if (axis >= 0) { Vector3 n = Vector3.zero; n[axis] = sign; normal = n; }
            return true;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!Live || !Intersect(ray, 0f, out float dist, out Vector3 n) || dist > maxDistance) return false;
            hitInfo = new RaycastHit { col = this, distance = dist, point = ray.GetPoint(dist), normal = n };
            return true;
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public virtual Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        internal virtual bool Overlaps(Vector3 center, float radius) => (bounds.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => Renderer.TransformBounds(new Bounds(center, size), transform);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius => radius * MaxScale(transform);
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (WorldRadius * 2f));
        internal override bool Intersect(Ray ray, float extra, out float distance, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius + extra;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            distance = 0f; normal = Vector3.zero;
            if (q > 0f && b > 0f) return false;
            float disc = b * b - q;
            if (disc < 0f) return false;
            // An origin inside the sphere likewise gives a hit at distance 0 here, where the
            // engine reports no hit.
            distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            normal = (ray.GetPoint(distance) - c).normalized;
            return true;
        }
        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 c = transform.TransformPoint(center), d = position - c;
            return d.magnitude <= WorldRadius ? position : c + d.normalized * WorldRadius;
        }
        internal override bool Overlaps(Vector3 p, float r) => (transform.TransformPoint(center) - p).magnitude <= WorldRadius + r;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.one * (radius * 2f);
                size[direction] = Mathf.Max(height, radius * 2f);
                return Renderer.TransformBounds(new Bounds(center, size), transform);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds
        {
            get
            {
                Mesh m = sharedMesh;
                if (m == null) { var mf = GetComponent<MeshFilter>(); m = mf != null ? mf.sharedMesh : null; }
                return m != null ? Renderer.TransformBounds(m.bounds, transform) : new Bounds(transform.position, Vector3.zero);
            }
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = AbsScale(transform);
                float r = radius * Mathf.Max(s.x, s.z);
                return new Bounds(transform.TransformPoint(center), new Vector3(r * 2f, Mathf.Max(height * s.y, r * 2f), r * 2f));
            }
        }

        // Moves the transform by `motion` (the only collision response: a downward move stops on what lies below) and checks for ground just below the capsule.
        public CollisionFlags Move(Vector3 motion)
        {
            if (motion.y < 0f)
            {
                Bounds b0 = bounds;
                var down = new Ray(new Vector3(b0.center.x + motion.x, b0.min.y + 0.01f, b0.center.z + motion.z), Vector3.down);
                foreach (var h in Physics.Query(down, 0.01f - motion.y, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, 0f))
                    if (h.collider != this && !Physics.Ignored(this, h.collider)) { motion.y = Mathf.Min(0f, 0.01f - h.distance); break; }
            }
            if (motion.magnitude >= minMoveDistance) transform.position += motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            Bounds b = bounds;
            var ray = new Ray(new Vector3(b.center.x, b.min.y + 0.01f, b.center.z), Vector3.down);
            isGrounded = false;
            foreach (var h in Physics.Query(ray, skinWidth + 0.02f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore, 0f))
                if (h.collider != this && !Physics.Ignored(this, h.collider)) { isGrounded = motion.y <= 0f; break; }
            // Only Below is ever reported; the engine also sets Sides and Above when the move is
            // blocked that way.
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
        public bool SimpleMove(Vector3 speed)
        {
            // The vertical part is dropped and, unlike the engine's SimpleMove, no gravity is
            // added, so a controller moved only this way never falls.
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 vel, angVel;
        bool sleeping;
        public Vector3 velocity { get => vel; set { vel = value; sleeping = false; } }
        public Vector3 angularVelocity { get => angVel; set { angVel = value; sleeping = false; } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public Vector3 position { get => transform.position; set { transform.position = value; sleeping = false; } }
        public float sleepThreshold { get; set; } = 0.005f;
        int restingSteps;
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        Vector3 DeltaV(Vector3 force, ForceMode mode)
        {
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// Forces change the velocity at once here, while the engine applies them at the next
        /// physics step, so reading velocity right after AddForce differs.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity = vel + DeltaV(force, mode); }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 torque) => AddTorque(torque, ForceMode.Force);
        /// <summary>
        /// The change in spin is divided by mass, not by an inertia tensor as in the engine.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity = angVel + DeltaV(torque, mode); }
        public void AddTorque(float x, float y, float z) => AddTorque(new Vector3(x, y, z));
        public void AddTorque(float x, float y, float z, ForceMode mode) => AddTorque(new Vector3(x, y, z), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForceAtPosition(force, position, ForceMode.Force);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) => AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) => AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = worldCenterOfMass - from;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-6f ? d / dist : Vector3.up) * (explosionForce * scale), mode);
        }
        /// <summary>
        /// The body is placed at once, whereas the engine moves it there during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; sleeping = false; }
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void Sleep() { sleeping = true; vel = Vector3.zero; angVel = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;

        // The part of a move (shift 0) or turn (shift 3) that the constraints leave free.
        internal Vector3 Free(Vector3 d, int shift)
        {
            for (int i = 0; i < 3; i++) if (((int)constraints & (2 << (i + shift))) != 0) d[i] = 0f;
            return d;
        }

        // Each physics step pulls the body by the gravity (with useGravity) and moves and turns it by its velocities.
        void FixedUpdate()
        {
            // A body whose energy (per unit of mass) stays under the sleep threshold for a few steps falls asleep; a new
            // velocity, a force or a move wakes it.
            if (!sleeping && (vel.sqrMagnitude + angVel.sqrMagnitude) * 0.5f < sleepThreshold) { if (++restingSteps >= 5) Sleep(); }
            else restingSteps = 0;
            if (isKinematic || sleeping) return;
            float dt = Time.fixedDeltaTime;
            if (useGravity) vel += Physics.gravity * dt;
            if (drag > 0f) vel *= Mathf.Clamp01(1f - drag * dt);
            if (angularDrag > 0f) angVel *= Mathf.Clamp01(1f - angularDrag * dt);
            if (angVel.magnitude > maxAngularVelocity) angVel = angVel.normalized * maxAngularVelocity;
            Vector3 v = vel;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if (v != Vector3.zero) transform.position += v * dt;
            Vector3 w = angVel;
            if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
        }
    }

    [Serializable]
    public struct JointSpring { public float spring, damper, targetPosition; }
    [Serializable]
    public struct SoftJointLimit { public float limit, bounciness, contactDistance; }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;

        // The body that leads (kinematic, else the faster) carries the other: the connected body to this joint's anchor, or this object's body to the connected anchor.
        // Their velocities then become one, as a held pair moves on together (shared by their masses; a kinematic body, or none, keeps its own), so a carried
        // body's gravity does not build up a speed of its own.
        void FixedUpdate()
        {
            Rigidbody other = connectedBody, own = GetComponent<Rigidbody>();
            // A joint with no connected body does nothing here, while the engine ties it to the
            // world. A SpringJoint is skipped entirely, so its spring, damper and distances never
            // pull the bodies.
            if (this is SpringJoint || other == null || !other.gameObject.activeInHierarchy) return;
            Vector3 gap = transform.TransformPoint(anchor) - other.transform.TransformPoint(connectedAnchor);
            if (!other.isKinematic && (own == null || own.isKinematic || own.velocity.sqrMagnitude >= other.velocity.sqrMagnitude)) other.transform.position += gap;
            else if (own != null && !own.isKinematic) own.transform.position -= gap;
            Vector3 v = own == null ? Vector3.zero : own.isKinematic ? own.velocity : other.isKinematic ? other.velocity
                : (own.velocity * own.mass + other.velocity * other.mass) / Mathf.Max(own.mass + other.mass, 1e-7f);
            if (own != null && !own.isKinematic && own.velocity != v) own.velocity = v;
            if (!other.isKinematic && other.velocity != v) other.velocity = v;
        }
    }

    /// <summary>
    /// useSpring and spring are stored but never read by the joint step, unlike the engine, where
    /// the hinge spring drives the angle.
    /// </summary>
    public class HingeJoint : Joint
    {
        public bool useSpring { get; set; }
        public JointSpring spring { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }

    public class ConfigurableJoint : Joint { }
    public class FixedJoint : Joint { }
}
