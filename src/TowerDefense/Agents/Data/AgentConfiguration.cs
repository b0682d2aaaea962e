using UnityEngine;

namespace TowerDefense.Agents.Data
{
    /// <summary>
    /// One kind of enemy a lane can spawn: the prefab its pool copies.
    /// </summary>
    public class AgentConfiguration : ScriptableObject
    {
        public Agent agentPrefab;
    }
}
