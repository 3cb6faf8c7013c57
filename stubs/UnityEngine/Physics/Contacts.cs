// Stand-in for the game engine's contact messages (not the engine). After each fixed step's FixedUpdate, every pair of live colliders
// (3D with 3D, 2D with 2D) whose world bounds overlap, where at least one side has a rigidbody (or, in 3D, is a character controller), is
// told OnTriggerEnter/Stay/Exit when either side is a trigger, else OnCollisionEnter/Stay/Exit when a side's body is dynamic (the "2D" forms
// for 2D colliders): Enter on the first overlapping step, Stay while it lasts, Exit when it ends or a side goes away. Each side's object
// hears it, and its rigidbody's object. Ignored pairs and layer pairs (Physics/Physics2D.IgnoreCollision/IgnoreLayerCollision) are skipped.
// Before the messages, each non-trigger pair with a dynamic body responds: the bodies are pushed apart along the least-penetration normal
// (spheres and circles by their centres) and the approaching velocity along it is removed, or reflected by the sides' material bounciness
// (the average in 3D, the larger in 2D), shared by the bodies' masses; an off-centre hit spins a 3D body.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Contacts
    {
        struct Side { public Component col, body; public bool flat, moving, dynamic; public Bounds bounds; }
        struct Touch { public Side a, b; public bool trigger; public Vector3 rel; }

        static readonly List<Component> colliders = new List<Component>();
        static readonly List<Side> live = new List<Side>();
        static readonly List<(int, int)> order = new List<(int, int)>();
        static Dictionary<(int, int), Touch> touching = new Dictionary<(int, int), Touch>(), next = new Dictionary<(int, int), Touch>();

        internal static void Added(Component c) { if (c is Collider || c is Collider2D) colliders.Add(c); }
        internal static void Clear() { colliders.Clear(); live.Clear(); touching.Clear(); next.Clear(); }

        static T Body<T>(Component c) where T : Component
        {
            for (var t = c.transform; t != null; t = t.parentRef)
                foreach (var x in t.gameObjectRef.components) if (x is T b && !b.destroyed) return b;
            return null;
        }

        internal static void Step()
        {
            if (colliders.Count == 0 && touching.Count == 0) return;
            colliders.RemoveAll(c => c.destroyed);
            live.Clear();
            foreach (var c in colliders)
            {
                if (c is Collider c3)
                {
                    if (!c3.Live) continue;
                    var rb = Body<Rigidbody>(c);
                    if (rb != null && !rb.detectCollisions) continue;
                    live.Add(new Side { col = c, body = rb, moving = rb != null || c is CharacterController, dynamic = rb != null && !rb.isKinematic, bounds = c3.bounds });
                }
                else if (c is Collider2D c2 && c2.Live)
                {
                    var rb = Body<Rigidbody2D>(c);
                    if (rb != null && !rb.simulated) continue;
                    live.Add(new Side { col = c, body = rb, flat = true, moving = rb != null, dynamic = rb != null && rb.bodyType == RigidbodyType2D.Dynamic, bounds = c2.Flat });
                }
            }
            for (int i = 0; i < live.Count; i++)
            {
                Side a = live[i];
                if (!a.moving) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Side b = live[j];
                    if (j == i || (b.moving && j < i) || a.flat != b.flat || (a.body != null && a.body == b.body) || !a.bounds.Intersects(b.bounds) || Ignored(a, b)) continue;
                    bool trigger = IsTrigger(a) || IsTrigger(b);
                    if (!trigger && !a.dynamic && !b.dynamic) continue;
                    int ia = a.col.GetInstanceID(), ib = b.col.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    next[key] = new Touch { a = a, b = b, trigger = trigger, rel = Velocity(b) - Velocity(a) };
                    order.Add(key);
                }
            }
            foreach (var key in order)
                if (!next[key].trigger) Respond(next[key].a, next[key].b);
            foreach (var key in order)
                Tell(next[key], touching.ContainsKey(key) ? "Stay" : "Enter");
            order.Clear();
            foreach (var kv in touching)
                if (!next.ContainsKey(kv.Key)) Tell(kv.Value, "Exit");
            var old = touching; touching = next; next = old; next.Clear();
        }

        static bool IsTrigger(Side s) => s.flat ? ((Collider2D)s.col).isTrigger : ((Collider)s.col).isTrigger;
        static bool Ignored(Side a, Side b)
        {
            int la = a.col.gameObjectRef.layer, lb = b.col.gameObjectRef.layer;
            return a.flat ? Physics2D.GetIgnoreLayerCollision(la, lb) || Physics2D.GetIgnoreCollision((Collider2D)a.col, (Collider2D)b.col)
                          : Physics.GetIgnoreLayerCollision(la, lb) || Physics.Ignored((Collider)a.col, (Collider)b.col);
        }

        static void Tell(Touch t, string phase)
        {
            string name = (t.trigger ? "OnTrigger" : "OnCollision") + phase + (t.a.flat ? "2D" : "");
            Tell(t.a, t.b, name, t.trigger, t.rel);
            Tell(t.b, t.a, name, t.trigger, -t.rel);
        }
        // `self` hears of `other`: the other collider for a trigger, else a collision whose contact lies in the middle of the overlap.
        static void Tell(Side self, Side other, string name, bool trigger, Vector3 v)
        {
            object arg = other.col;
            if (!trigger)
            {
                Vector3 min = Vector3.Max(self.bounds.min, other.bounds.min), max = Vector3.Min(self.bounds.max, other.bounds.max);
                Vector3 point = (min + max) * 0.5f, normal = (self.bounds.center - other.bounds.center).normalized;
                if (self.flat)
                {
                    Collider2D me = (Collider2D)self.col, it = (Collider2D)other.col;
                    arg = new Collision2D(it, me, v, new ContactPoint2D(point, normal, it, me));
                }
                else
                {
                    Collider me = (Collider)self.col, it = (Collider)other.col;
                    arg = new Collision(it, v, new ContactPoint(point, normal, me, it));
                }
            }
            if (self.col.destroyed) return;
            GameObject go = self.col.gameObjectRef, bodyObject = self.body != null ? self.body.gameObjectRef : null;
            Messages.Send(go, name, arg);
            if (bodyObject != null && bodyObject != go) Messages.Send(bodyObject, name, arg);
        }
        static Vector3 Velocity(Side s) => s.body is Rigidbody rb ? rb.velocity : s.body is Rigidbody2D r2 ? (Vector3)r2.velocity : s.col is CharacterController cc ? cc.velocity : Vector3.zero;
        static float InverseMass(Side s) => !s.dynamic ? 0f : 1f / Mathf.Max(s.flat ? ((Rigidbody2D)s.body).mass : ((Rigidbody)s.body).mass, 1e-7f);
        static Bounds Now(Side s) => s.flat ? ((Collider2D)s.col).Flat : ((Collider)s.col).bounds;
        static float Bounce(Component c) => c is Collider c3 ? (c3.sharedMaterial != null ? c3.sharedMaterial.bounciness : 0f)
                                           : ((Collider2D)c).sharedMaterial != null ? ((Collider2D)c).sharedMaterial.bounciness : 0f;

        static void Respond(Side a, Side b)
        {
            float wa = InverseMass(a), wb = InverseMass(b);
            if (wa + wb <= 0f || !Penetration(a, b, out Vector3 n, out float depth, out Vector3 point)) return;
            Move(a, n * (depth * wa / (wa + wb)));
            Move(b, -n * (depth * wb / (wa + wb)));
            float vn = Vector3.Dot(Velocity(a) - Velocity(b), n);
            if (vn >= 0f) return;
            float e = a.flat ? Mathf.Max(Bounce(a.col), Bounce(b.col)) : (Bounce(a.col) + Bounce(b.col)) * 0.5f;
            float j = -(1f + e) * vn / (wa + wb);
            Push(a, n * (j * wa), point);
            Push(b, -n * (j * wb), point);
        }

        // The normal (from b towards a), depth and point of the overlap: between the centres for two spheres or circles, from the box's
        // closest point for one against a box whose inside its centre is not in, else along the bounds' axis of least overlap.
        static bool Penetration(Side a, Side b, out Vector3 n, out float depth, out Vector3 point)
        {
            Bounds ba = Now(a), bb = Now(b);
            bool ra = Round(a.col, out Vector3 ca, out float rA), rb = Round(b.col, out Vector3 cb, out float rB);
            n = Vector3.zero; depth = 0f; point = Vector3.zero;
            if (ra && rb)
            {
                Vector3 d = ca - cb;
                float dist = d.magnitude;
                depth = rA + rB - dist;
                n = dist > 1e-6f ? d / dist : Vector3.up;
                point = cb + n * rB;
                return depth > 0f;
            }
            if (ra != rb)
            {
                Vector3 c = ra ? ca : cb, q = (ra ? bb : ba).ClosestPoint(c), d = c - q;
                float dist = d.magnitude;
                if (dist > 1e-6f)
                {
                    depth = (ra ? rA : rB) - dist;
                    n = ra ? d / dist : -d / dist;
                    point = q;
                    return depth > 0f;
                }
            }
            int axis = -1;
            for (int i = 0; i < (a.flat ? 2 : 3); i++)
            {
                float o = Mathf.Min(ba.max[i], bb.max[i]) - Mathf.Max(ba.min[i], bb.min[i]);
                if (o <= 0f) return false;
                if (axis < 0 || o < depth) { axis = i; depth = o; }
            }
            n[axis] = ba.center[axis] >= bb.center[axis] ? 1f : -1f;
            point = (Vector3.Max(ba.min, bb.min) + Vector3.Min(ba.max, bb.max)) * 0.5f;
            return true;
        }
        static bool Round(Component c, out Vector3 center, out float radius)
        {
            center = Vector3.zero; radius = 0f;
            if (c is SphereCollider s) { center = s.WorldCenter; radius = s.WorldRadius; return true; }
            if (c is CircleCollider2D k) { center = k.WorldCenter; radius = k.WorldRadius; return true; }
            return false;
        }

        static void Move(Side s, Vector3 d)
        {
            if (!s.dynamic || d == Vector3.zero) return;
            if (s.flat) s.body.transform.position += (Vector3)((Rigidbody2D)s.body).Free(d);
            else s.body.transform.position += ((Rigidbody)s.body).Free(d, 0);
        }
        static void Push(Side s, Vector3 dv, Vector3 point)
        {
            if (!s.dynamic) return;
            if (s.flat) { var r2 = (Rigidbody2D)s.body; r2.velocity += r2.Free(dv); return; }
            var rb = (Rigidbody)s.body;
            rb.velocity += rb.Free(dv, 0);
            // The spin of an impulse at the point, for a body whose inertia is that of a solid box of its collider's size.
            Vector3 size = Now(s).size;
            float k2 = Mathf.Max((size.x * size.x + size.y * size.y + size.z * size.z) / 12f, 1e-4f);
            rb.angularVelocity += rb.Free(Vector3.Cross(point - rb.worldCenterOfMass, dv) / k2, 3);
        }
    }
}
