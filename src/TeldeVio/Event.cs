namespace TeldeVio
{
    /// <summary>
    /// Event ids of the tutorial panels (values shared with the other id holders, see EventType).
    /// </summary>
    public static class Event
    {
        /// <summary>The first merge is done (= GuideEventId.AddCard).</summary>
        public const int soundPanel_backgroundSound = 16;
        /// <summary>&lt;Vector3&gt; play the upgrade effect there (= EventCenterEnum.播放建筑升级动画).</summary>
        public const int helperEffect_Create = 17;
        /// <summary>The level-2 fire tower is dropped on its slot (= GuideEventId.CreateFireLv2).</summary>
        public const int guidePanel_step3CanDrag = 18;
        /// <summary>The warning is over: the last wave (= EventCenterEnum.开始最后一波).</summary>
        public const int storyEnd = 26;
        /// <summary>&lt;int energy&gt; set the tutorial's energy (= EventCenterEnum.新手引导的能量).</summary>
        public const int eventPanel_ChangeEnergy = 28;
    }
}
