using UnityEngine;

namespace TowerDefense.Nodes
{
    /// <summary>
    /// A point of a lane's path. A node without a FixedNodeSelector (or with no linked node) is
    /// the end of its path.
    /// </summary>
    public class Node : MonoBehaviour
    {
        public Node GetNextNode()
        {
            FixedNodeSelector selector = GetComponent<FixedNodeSelector>();
            if (selector == null || selector.linkedNodes.Count == 0)
            {
                return null;
            }
            return selector.linkedNodes[0];
        }

        /// <summary>
        /// A random point on the ground of the node's collider, or the node itself without one.
        /// </summary>
        public Vector3 GetRandomPointInNodeArea()
        {
            Vector3 point = transform.position;
            Collider area = GetComponent<Collider>();
            if (area != null)
            {
                Bounds bounds = area.bounds;
                point.x = Random.Range(bounds.min.x, bounds.max.x);
                point.z = Random.Range(bounds.min.z, bounds.max.z);
            }
            return point;
        }
    }
}
