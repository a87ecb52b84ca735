// A stand-in for the Unity engine: navigation on a flat walkable ground, the plane y = 0.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// The point dropped onto the ground, when that is within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (Mathf.Abs(sourcePosition.y) > maxDistance) return false;
            hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool isStopped;

        Vector3 destination;
        bool hasDestination;

        /// <summary>
        /// The movement of the last frame, per second; zero once arrived or stopped.
        /// </summary>
        public Vector3 velocity { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, 0f, target.z);
            hasDestination = true;
            return true;
        }

        /// <summary>
        /// Walks toward the destination at speed, for one frame.
        /// </summary>
        internal void Step()
        {
            float dt = Time.deltaTime;
            velocity = Vector3.zero;
            if (!hasDestination || isStopped || dt <= 0f) return;

            Vector3 to = destination - transform.position;
            float stepLength = speed * dt;
            Vector3 move = to.magnitude <= stepLength ? to : to.normalized * stepLength;
            hasDestination = to.magnitude > stepLength;
            transform.position += move;
            velocity = move / dt;
        }
    }
}
