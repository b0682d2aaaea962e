namespace TeldeVio
{
    /// <summary>
    /// Event ids of the boss, buffs and skills (values shared with the other id holders, see
    /// EventType).
    /// </summary>
    public static class EventDefine
    {
        /// <summary>The boss's summon animation ended (= EventID.ENDLESS_SUMMON_END).</summary>
        public const int SummonComplete = 1;
        /// <summary>&lt;int skill type&gt; (= EventType.EndlessFloatWord).</summary>
        public const int ReleaseBossSkillView = 3;
        /// <summary>(= EventType.EndlessGlintTitelCompleted).</summary>
        public const int CompleteBossSkillTitleGlint = 4;
        /// <summary>&lt;int id&gt; a bubble bomb is hit (= FlyObjectArrive, CTTEventId.BubbleBombExplodeHit).</summary>
        public const int GetHit = 5;
        /// <summary>&lt;int id&gt; a shot reaches a bubble bomb (= GetHit).</summary>
        public const int FlyObjectArrive = 5;
        /// <summary>&lt;int id&gt; the fire skill kills a bubble bomb (= CTTEventId.RemoveBubbleBombAgent).</summary>
        public const int FireSkillKillBubbleBomb = 7;
        /// <summary>&lt;int id, int ms&gt; a bubble bomb is stunned (= CTTEventId.BubbleBombAtkHit).</summary>
        public const int BubbleBombBeDizzinessed = 8;
        /// <summary>&lt;int hearts&gt; (= EventType.EndlessEnemyReachedEndOfPath).</summary>
        public const int DecreaseHome = 9;
        /// <summary>&lt;int count&gt; one explosion killed several (= EventEnum.OneTimeKill).</summary>
        public const int AddExplosionCount = 11;
        /// <summary>The skill level rises (= EventCenterEnum.技能升级).</summary>
        public const int SkillLevelUp = 15;
        /// <summary>The buff list changed (= EventType.EndlessRefreshBuffPreview).</summary>
        public const int UpdateEndlessLife = 41;
        /// <summary>The boss's death animation ended.</summary>
        public const int BossDeadComplete = 42;
    }
}
