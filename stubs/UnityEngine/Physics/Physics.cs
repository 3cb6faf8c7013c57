// Stand-in for the game engine's 3D physics queries (not the engine): rays, casts and overlaps are answered from the enabled colliders'
// bounds (spheres exactly), honouring layer masks and triggers, nearest hit first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Queries go through Candidates, which keeps the live colliders whose layer bit is in the mask
    /// and drops triggers unless asked. Query then asks each collider for its hit distance and
    /// sorts the hits nearest first. First, Fill and ToArray give the different overloads their
    /// shape of result. The ignored pairs and layers are only stored and read back; no query looks
    /// at them.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static int defaultSolverIterations { get; set; } = 6;
        public static bool queriesHitTriggers { get; set; } = true;

        static readonly HashSet<(int, int)> ignoredPairs = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        static (int, int) Key(int a, int b) => a < b ? (a, b) : (b, a);
        public static void IgnoreCollision(Collider collider1, Collider collider2) => IgnoreCollision(collider1, collider2, true);
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (collider1 == null || collider2 == null) return;
            var k = Key(collider1.GetInstanceID(), collider2.GetInstanceID());
            if (ignore) ignoredPairs.Add(k); else ignoredPairs.Remove(k);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => Ignored(collider1, collider2);
        internal static bool Ignored(Collider a, Collider b) => a != null && b != null && ignoredPairs.Contains(Key(a.GetInstanceID(), b.GetInstanceID()));
        public static void IgnoreLayerCollision(int layer1, int layer2) => IgnoreLayerCollision(layer1, layer2, true);
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { if (ignore) ignoredLayers.Add(Key(layer1, layer2)); else ignoredLayers.Remove(Key(layer1, layer2)); }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignoredLayers.Contains(Key(layer1, layer2));

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        internal static List<RaycastHit> Query(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q, float radius)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Candidates(layerMask, q))
                if (c.Intersect(ray, radius, out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit { col = c, distance = d, point = ray.GetPoint(d) - n * radius, normal = n });
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }
        static bool First(Ray ray, float maxDistance, int mask, QueryTriggerInteraction q, float radius, out RaycastHit hit)
        {
            var hits = Query(ray, maxDistance, mask, q, radius);
            hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
        static Ray R(Vector3 origin, Vector3 direction) => new Ray(origin, direction);

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(R(origin, direction), maxDistance, layerMask, queryTriggerInteraction, 0f, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(R(origin, direction), maxDistance, layerMask, queryTriggerInteraction, 0f, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray, maxDistance, layerMask, queryTriggerInteraction, 0f, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray, maxDistance, layerMask, queryTriggerInteraction, 0f, out hitInfo);

        /// <summary>
        /// Hits here always come nearest first, unlike Unity, where the order of RaycastAll and
        /// RaycastNonAlloc results is not guaranteed.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Query(ray, maxDistance, layerMask, queryTriggerInteraction, 0f).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(R(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        static int Fill(List<RaycastHit> hits, RaycastHit[] results) { int n = Math.Min(hits.Count, results.Length); hits.CopyTo(0, results, 0, n); return n; }
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Query(ray, maxDistance, layerMask, queryTriggerInteraction, 0f), results);
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastNonAlloc(R(origin, direction), results, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(R(origin, direction), maxDistance, layerMask, queryTriggerInteraction, radius, out hitInfo);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray, maxDistance, layerMask, queryTriggerInteraction, radius, out _);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(ray, maxDistance, layerMask, queryTriggerInteraction, radius, out hitInfo);
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Query(ray, maxDistance, layerMask, queryTriggerInteraction, radius).ToArray();
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastAll(R(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Linecast(start, end, out _, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => First(R(start, end - start), (end - start).magnitude, layerMask, queryTriggerInteraction, 0f, out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Candidates(layerMask, queryTriggerInteraction).Where(c => c.Overlaps(position, radius)).ToArray();
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The rotated box is replaced by the axis-aligned box around its eight corners, and
            // colliders are tested by their bounds. Unity tests the exact oriented box against
            // each collider's shape, so this can report colliders that Unity would not.
            var box = new Bounds(center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + orientation * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            return Candidates(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(box)).ToArray();
        }

    }
}
