namespace TeldeVio
{
    /// <summary>
    /// An agent's animation state; the value is the Animator integer "AgentActionState".
    /// </summary>
    public enum AgentActionState
    {
        Move = 0,
        GetHit = 1,
        Attack = 2,
        Death = 3
    }
}
