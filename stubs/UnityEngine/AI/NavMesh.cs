// Stand-in for the game engine's navigation API (not the engine): there is no baked mesh; every point is on it (a sampled point
// drops onto the solid collider below it), paths are straight
// lines and agents walk straight toward their destination at their speed each frame.
using System;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        Vector3[] points = new Vector3[0];
        public NavMeshPath() { }
        public Vector3[] corners => (Vector3[])points.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { points = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
        internal void Set(Vector3 from, Vector3 to) { points = new[] { from, to }; status = NavMeshPathStatus.PathComplete; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly string[] areaNames = { "Walkable", "Not Walkable", "Jump" };

        public static int GetAreaFromName(string areaName) => Array.IndexOf(areaNames, areaName);
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // The walkable surface is what lies below: a point above a solid collider (within maxDistance) drops onto it.
            Vector3 onSurface = sourcePosition;
            if (Physics.Raycast(sourcePosition, Vector3.down, out RaycastHit below, maxDistance, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                onSurface = below.point;
            hit = new NavMeshHit { position = onSurface, normal = Vector3.up, distance = sourcePosition.y - onSurface.y, hit = true };
            return true;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.Set(sourcePosition, targetPosition);
            return true;
        }
        /// <summary>
        /// Never blocked and always returns false with hit false, unlike the engine, where a mesh
        /// edge between the two points stops the ray and the call returns true.
        /// </summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = (targetPosition - sourcePosition).magnitude, hit = false };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 target, vel;
        bool hasTarget, stopped;
        NavMeshPath currentPath = new NavMeshPath();

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        /// <summary>
        /// True whenever the component is active and enabled, unlike the engine, which also needs
        /// the agent to have been placed on a navigation mesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        /// <summary>
        /// Always false because paths are set at once, unlike the engine, where this stays true
        /// while a requested path is still being worked out.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => hasTarget;
        public Vector3 velocity { get => vel; set => vel = value; }
        public Vector3 nextPosition { get => Position; set { if (updatePosition) transform.position = value; } }
        public float remainingDistance => hasTarget ? Vector3.Distance(Position, target) : 0f;
        public bool isStopped { get => stopped; set => stopped = value; }
        public NavMeshPath path
        {
            get { if (hasTarget) currentPath.Set(Position, target); else currentPath.ClearCorners(); return currentPath; }
            set => SetPath(value);
        }
        public Vector3 destination { get => hasTarget ? target : Position; set => SetDestination(value); }
        Vector3 Position => transform.position;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            this.target = target; hasTarget = true;
            return true;
        }
        public bool SetPath(NavMeshPath p)
        {
            Vector3[] c = p != null ? p.corners : new Vector3[0];
            if (c.Length == 0) { ResetPath(); return false; }
            return SetDestination(c[c.Length - 1]);
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p) => NavMesh.CalculatePath(Position, targetPosition, areaMask, p);
        public void ResetPath() { hasTarget = false; vel = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasTarget = false; vel = Vector3.zero; return true; }
        public void Move(Vector3 offset) { if (updatePosition) transform.position += offset; }
        public void Stop() { stopped = true; vel = Vector3.zero; }
        public void Resume() { stopped = false; }
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(Position, targetPosition, out hit, areaMask);

        void Update()
        {
            if (!hasTarget || stopped) { vel = Vector3.zero; return; }
            Vector3 to = target - Position;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 1e-4f)) { vel = Vector3.zero; return; }
            // The agent moves at full speed from the first frame because acceleration is never
            // read, unlike the engine, where it speeds up and slows down by acceleration.
            float step = Mathf.Min(speed * Time.deltaTime, dist);
            Vector3 dir = to / dist;
            vel = Time.deltaTime > 0f ? dir * (step / Time.deltaTime) : Vector3.zero;
            if (updatePosition) transform.position += dir * step;
            Vector3 flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
