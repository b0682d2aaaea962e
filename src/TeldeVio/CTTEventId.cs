namespace TeldeVio
{
    /// <summary>
    /// Event ids of the skills on monsters (values shared with the other id holders, see
    /// EventType).
    /// </summary>
    public enum CTTEventId
    {
        /// <summary>&lt;int id&gt; (= EventDefine.GetHit).</summary>
        BubbleBombExplodeHit = 5,
        /// <summary>&lt;int id&gt; (= EventDefine.FireSkillKillBubbleBomb).</summary>
        RemoveBubbleBombAgent = 7,
        /// <summary>&lt;int id, int ms&gt; (= EventDefine.BubbleBombBeDizzinessed).</summary>
        BubbleBombAtkHit = 8,
        /// <summary>&lt;int count&gt; (= EventEnum.OneTimeKill).</summary>
        MultipleKillAchievement = 11,
    }
}
