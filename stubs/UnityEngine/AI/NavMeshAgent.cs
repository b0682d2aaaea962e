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
    /// A navigation agent with Unity's defaults; no path is ever searched, so the path is complete and
    /// nothing remains.
    /// </summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;

        public float stoppingDistance { get; set; }

        public bool isStopped { get; set; }

        public int areaMask { get; set; } = -1;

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
