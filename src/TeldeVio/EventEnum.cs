namespace TeldeVio
{
    /// <summary>
    /// Event ids (values shared with the other id holders, see EventType).
    /// </summary>
    public enum EventEnum
    {
        /// <summary>&lt;int count&gt; several killed at once (= CTTEventId.MultipleKillAchievement).</summary>
        OneTimeKill = 11,
        /// <summary>&lt;int id&gt; a bubble bomb is frozen.</summary>
        AgentBubbling = 43,
        /// <summary>The run has ended with its results.</summary>
        EndlessGameSuccess = 44,
    }
}
