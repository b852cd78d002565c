// Stand-in for Unity's NavMesh and NavMeshAgent: the walkable area is a set of rectangles at the
// heights the scene declares; a path is the straight line to the destination's nearest mesh point.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public enum ObstacleAvoidanceType { NoObstacleAvoidance, HighQualityObstacleAvoidance }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        internal static readonly List<(float minX, float minZ, float maxX, float maxZ, float height)> areas = new List<(float, float, float, float, float)>();

        /// <summary>Declares a walkable rectangle of the scene.</summary>
        public static void AddArea(float minX, float minZ, float maxX, float maxZ, float height) { areas.Add((minX, minZ, maxX, maxZ, height)); }

        // The nearest point of the walkable area within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default(NavMeshHit);
            bool found = false;
            foreach (var a in areas)
            {
                Vector3 p = new Vector3(Mathf.Clamp(sourcePosition.x, a.minX, a.maxX), a.height, Mathf.Clamp(sourcePosition.z, a.minZ, a.maxZ));
                if (Vector3.Distance(p, sourcePosition) > maxDistance) continue;
                maxDistance = Vector3.Distance(p, sourcePosition);
                hit.position = p;
                found = true;
            }
            return found;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public float radius = 0.5f;
        public float stoppingDistance;
        public ObstacleAvoidanceType obstacleAvoidanceType;
        public NavMeshPath path = new NavMeshPath();
        private bool moving;

        // Paths are made at once here.
        public bool pathPending { get { return false; } }

        public bool SetDestination(Vector3 target)
        {
            if (!NavMesh.SamplePosition(target, out NavMeshHit end, float.PositiveInfinity, NavMesh.AllAreas)) return false;
            path.corners = new[] { transform.position, end.position };
            return moving = true;
        }

        public void Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            moving = false;
        }

        public void Stop() { moving = false; }

        // Moves at speed along the path and halts within stoppingDistance of its end.
        void Update()
        {
            if (!moving) return;
            Vector3 toEnd = path.corners[path.corners.Length - 1] - transform.position;
            float left = toEnd.magnitude - stoppingDistance;
            if (left <= 0) moving = false;
            else transform.position = transform.position + toEnd.normalized * Mathf.Min(speed * Time.deltaTime, left);
        }
    }
}
