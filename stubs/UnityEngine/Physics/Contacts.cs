// Stand-in for the game engine's contact messages (not the engine). After each fixed step's FixedUpdate, every pair of live colliders
// (3D with 3D, 2D with 2D) whose world bounds overlap, where at least one side has a rigidbody (or, in 3D, is a character controller), is
// told OnTriggerEnter/Stay/Exit when either side is a trigger, else OnCollisionEnter/Stay/Exit when a side's body is dynamic (the "2D" forms
// for 2D colliders): Enter on the first overlapping step, Stay while it lasts, Exit when it ends or a side goes away. Each side's object
// hears it, and its rigidbody's object. Ignored pairs and layer pairs (Physics/Physics2D.IgnoreCollision/IgnoreLayerCollision) are skipped.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Contacts
    {
        struct Side { public Component col, body; public bool flat, moving, dynamic; public Bounds bounds; }
        struct Touch { public Side a, b; public bool trigger; }

        static readonly List<Component> colliders = new List<Component>();
        static readonly List<Side> live = new List<Side>();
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
                    var touch = new Touch { a = a, b = b, trigger = trigger };
                    next[key] = touch;
                    Tell(touch, touching.ContainsKey(key) ? "Stay" : "Enter");
                }
            }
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
            Tell(t.a, t.b, name, t.trigger);
            Tell(t.b, t.a, name, t.trigger);
        }
        // `self` hears of `other`: the other collider for a trigger, else a collision whose contact lies in the middle of the overlap.
        static void Tell(Side self, Side other, string name, bool trigger)
        {
            object arg = other.col;
            if (!trigger)
            {
                Vector3 min = Vector3.Max(self.bounds.min, other.bounds.min), max = Vector3.Min(self.bounds.max, other.bounds.max);
                Vector3 point = (min + max) * 0.5f, normal = (self.bounds.center - other.bounds.center).normalized;
                if (self.flat)
                {
                    Collider2D me = (Collider2D)self.col, it = (Collider2D)other.col;
                    Vector2 v = Velocity2D(other.body) - Velocity2D(self.body);
                    arg = new Collision2D(it, me, v, new ContactPoint2D(point, normal, it, me));
                }
                else
                {
                    Collider me = (Collider)self.col, it = (Collider)other.col;
                    Vector3 v = Velocity(other) - Velocity(self);
                    arg = new Collision(it, v, new ContactPoint(point, normal, me, it));
                }
            }
            if (self.col.destroyed) return;
            GameObject go = self.col.gameObjectRef, bodyObject = self.body != null ? self.body.gameObjectRef : null;
            Messages.Send(go, name, arg);
            if (bodyObject != null && bodyObject != go) Messages.Send(bodyObject, name, arg);
        }
        static Vector3 Velocity(Side s) => s.body is Rigidbody rb ? rb.velocity : s.col is CharacterController cc ? cc.velocity : Vector3.zero;
        static Vector2 Velocity2D(Component body) => body is Rigidbody2D rb ? rb.velocity : Vector2.zero;
    }
}
