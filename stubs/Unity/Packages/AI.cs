// Stand-in for UnityEngine.AI (navmesh): no navmesh is baked; paths are straight lines over open ground.
namespace UnityEngine.AI
{
    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Always returns true with the path set, unlike Unity, which returns false when no
            // path to the target can be found.
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Always returns true at the source point and ignores maxDistance, unlike Unity, which
            // returns false when no navmesh point lies within that distance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    // Keeps its values; after SetDestination it moves its transform straight toward the target at `speed` each frame.
    public class NavMeshAgent : MonoBehaviour
    {
        private Vector3 _destination;
        private bool _hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool isOnNavMesh => enabled && gameObject.activeInHierarchy;
        public Vector3 velocity { get; private set; }
        public float remainingDistance => _hasPath ? Vector3.Distance(transform.position, _destination) : 0f;
        public Vector3 desiredVelocity => _hasPath && !isStopped && remainingDistance > stoppingDistance
            ? (_destination - transform.position).normalized * speed
            : Vector3.zero;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                return false;
            }
            _destination = target;
            _hasPath = true;
            return true;
        }

        private void Update()
        {
            velocity = desiredVelocity;
            if (velocity != Vector3.zero)
            {
                transform.position = Vector3.MoveTowards(transform.position, _destination, speed * Time.deltaTime);
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
