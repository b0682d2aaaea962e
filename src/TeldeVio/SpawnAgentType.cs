namespace TeldeVio
{
    /// <summary>
    /// What a spawned agent is. The ordinary monster has three names that the callers use
    /// alike; it is the default, so lanes' monsters need not set it.
    /// </summary>
    public enum SpawnAgentType
    {
        MonsterAgent = 0,
        Normal = MonsterAgent,
        NormalMoveNoBomb = MonsterAgent,
        BubbleBomb = 1,
        WoodPile = 2
    }
}
