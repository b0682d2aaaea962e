namespace TeldeVio
{
    /// <summary>
    /// Event ids (EventCenter). One event has one number under all its names: the value of each
    /// id holder member that means the same event is the same (the joins are noted).
    /// </summary>
    public static class EventType
    {
        /// <summary>The boss's summon is over (= EventDefine.SummonComplete, EventID.ENDLESS_SUMMON_END).</summary>
        public const int EndlessCompleteCollectHomebaseMonsterList = 1;
        /// <summary>The lanes start a round (= EventID.START_SPAWN_ALL_WAVE).</summary>
        public const int EndlessBeginWave = 2;
        /// <summary>&lt;int skill type&gt; show a boss skill's title (= EventDefine.ReleaseBossSkillView).</summary>
        public const int EndlessFloatWord = 3;
        /// <summary>The skill title has flashed (= EventDefine.CompleteBossSkillTitleGlint).</summary>
        public const int EndlessGlintTitelCompleted = 4;
        /// <summary>Tutorial: all monsters are killed (= GuideEventId.KillDone).</summary>
        public const int FireKillAll = 6;
        /// <summary>&lt;int hearts&gt; hearts lost (= EventDefine.DecreaseHome).</summary>
        public const int EndlessEnemyReachedEndOfPath = 9;
        /// <summary>Every heart is lost (= EventCenter.EventType.ALL_HEART_LOSE).</summary>
        public const int EndlessLose = 10;
        /// <summary>&lt;int energy&gt; a monster's energy (= EventCenterEnum.能量).</summary>
        public const int ENERGY_CHANGE = 14;
        /// <summary>Tutorial: add a card (= GuideEventId.AddCard, Event.soundPanel_backgroundSound).</summary>
        public const int AddCard = 16;
        /// <summary>Tutorial: level-2 fire tower (= GuideEventId.CreateFireLv2, EventCenterEnum.创建火3级建筑).</summary>
        public const int FireTowerLv2 = 18;
        /// <summary>Tutorial: first wave (= GuideEventId.StartCharge, EventCenterEnum.开始第一波).</summary>
        public const int FirstWave = 19;
        /// <summary>Tutorial: the fight may go on (= GuideEventId.ChargingEnd, EventCenterEnum.当战斗可以继续).</summary>
        public const int StopRestartWave = 20;
        /// <summary>Tutorial: monsters again (= GuideEventId.GenerateEnemy, EventCenterEnum.再来一波).</summary>
        public const int RestartWave = 21;
        /// <summary>&lt;int gold&gt; tutorial: add gold (= GuideEventId.AddEnemy, EventCenterEnum.增加金币).</summary>
        public const int AddGold = 22;
        /// <summary>Tutorial: a tower slot opened (= GuideEventId.GetOneTowerPos).</summary>
        public const int OneTowerPos = 23;
        /// <summary>Tutorial: level-1 water tower (= GuideEventId.CreateWaterLv1, EventCenterEnum.创建水1级建筑).</summary>
        public const int WaterTowerLv1 = 24;
        /// <summary>Tutorial: second wave (= GuideEventId.ShowAllTowerPos, EventCenterEnum.开始第2波).</summary>
        public const int SecondWave = 25;
        /// <summary>Tutorial done (= GuideEventId.New_BuyNewTower, EventCenterEnum.引导结束).</summary>
        public const int GuideFinish = 29;
        /// <summary>&lt;int id&gt; a wood pile is removed.</summary>
        public const int EndlessWoodPileAgentRemoved = 34;
        /// <summary>Gold gained: the HUD's gold sparkle.</summary>
        public const int playGetGoldNum = 35;
        /// <summary>Old tutorial: skill released.</summary>
        public const int SkillRelease = 36;
        /// <summary>Old tutorial: time stops for the skill.</summary>
        public const int UseDezhu = 37;
        /// <summary>&lt;int points&gt; a monster died.</summary>
        public const int AGENT_DIE = 38;
        /// <summary>Old tutorial: the skill is over.</summary>
        public const int StopUseDezhu = 40;
        /// <summary>The buff list changed (= EventDefine.UpdateEndlessLife).</summary>
        public const int EndlessRefreshBuffPreview = 41;
    }
}
