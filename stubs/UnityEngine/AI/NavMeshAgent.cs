// Stand-in for Unity's UnityEngine.AI.NavMeshAgent and NavMeshPathStatus: path-finding settings held as values; nothing moves.
namespace UnityEngine.AI
{
    /// <summary>
    /// Whether the agent's path reaches its destination.
    /// </summary>
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1
    }

    /// <summary>
    /// A navigation agent; no path is ever searched, so the path is complete and nothing remains.
    /// </summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; }

        public float stoppingDistance { get; set; }

        public bool isStopped { get; set; }

        public int areaMask { get; set; }

        public Vector3 velocity { get; set; }

        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public float remainingDistance
        {
            get { return 0f; }
        }
    }
}
