namespace TeldeVio
{
    /// <summary>
    /// Event ids of the waves (values shared with the other id holders, see EventType).
    /// </summary>
    public static class EventID
    {
        /// <summary>(= EventDefine.SummonComplete).</summary>
        public const int ENDLESS_SUMMON_END = 1;
        /// <summary>(= EventType.EndlessBeginWave).</summary>
        public const int START_SPAWN_ALL_WAVE = 2;
        /// <summary>Tutorial: the third wave is made (= GuideEventId.CreateThirdWaveDone).</summary>
        public const int GUIDE_THIRD_WAVE_CREATE_DONE = 27;
        /// <summary>&lt;float damage&gt; damage dealt to the boss's monsters: lowers the boss bar.</summary>
        public const int COLLISION_HIT_BASE = 30;
        /// <summary>&lt;int level, int next round&gt; a round is over.</summary>
        public const int ROUND_SPAWN_END = 31;
        /// <summary>&lt;int lane&gt; a lane has spawned all.</summary>
        public const int SPAWN_FINISH = 32;
    }
}
