using System.Collections.Generic;
using UnityEngine;

namespace TowerDefense.Nodes
{
    /// <summary>
    /// Links a node to the node after it: always the first of linkedNodes. Switching the home
    /// base replaces that entry.
    /// </summary>
    public class FixedNodeSelector : MonoBehaviour
    {
        public List<Node> linkedNodes = new List<Node>();
    }
}
