using System;

namespace TeldeVio
{
    /// <summary>
    /// The speed and health an agent was given when it was set up.
    /// </summary>
    [Serializable]
    public struct AgentSetData
    {
        public float speed;
        public float hp;
    }
}
