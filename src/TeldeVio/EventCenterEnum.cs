namespace TeldeVio
{
    /// <summary>
    /// Event ids of the battle screen, named in Chinese (values shared with the other id holders,
    /// see EventType).
    /// </summary>
    public enum EventCenterEnum
    {
        /// <summary>&lt;int&gt; energy.</summary>
        能量 = 14,
        /// <summary>Skill level up.</summary>
        技能升级 = 15,
        /// <summary>&lt;Vector3&gt; play the upgrade effect.</summary>
        播放建筑升级动画 = 17,
        /// <summary>Make the level-2 fire tower.</summary>
        创建火3级建筑 = 18,
        开始第一波 = 19,
        当战斗可以继续 = 20,
        再来一波 = 21,
        /// <summary>&lt;int&gt; add gold.</summary>
        增加金币 = 22,
        创建水1级建筑 = 24,
        开始第2波 = 25,
        开始最后一波 = 26,
        最后一波完成 = 27,
        /// <summary>&lt;int&gt; set the tutorial's energy.</summary>
        新手引导的能量 = 28,
        引导结束 = 29,
        可以点BOSS = 45,
        /// <summary>The tutorial's fire tower is fully charged.</summary>
        火塔充能满了 = 46,
    }
}
