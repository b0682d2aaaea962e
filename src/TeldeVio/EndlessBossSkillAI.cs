/*
 * Base for the logic that decides when a boss skill may be released. Init subscribes to the
 * wave-begin event and Clear unsubscribes, so the two calls must be paired. Subclasses react in
 * OnEndlessBeginWave, drive the shared timer in Update and answer CanRelease. IsActived is what
 * the owning skill checks before it ticks its cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;

namespace TeldeVio
{
    /// <summary>
    /// Boss蓄力技能AI基类
    /// 负责技能释放条件的判断
    /// </summary>
    public abstract class EndlessBossSkillAI
    {
        /// <summary>
        /// AI类型
        /// </summary>
        public EndlessBossSkillAIType AIType { get; protected set; }
        public boss_skill SkillData { get; protected set; }

        protected Timer timer;
        /// <summary>
        /// 技能是否激活有效，进入下一波波次后为true
        /// </summary>
        public bool IsActived { get; set; }

        public EndlessBossSkillAI(boss_skill param)
        {
            SkillData = param;

            // Set here for every AI, so subclasses inherit the Normal type unless they overwrite
            // it.
            AIType = EndlessBossSkillAIType.Normal;
        }

        public virtual void Update(float deltaTime)
        {

        }

        public abstract void Reset();

        public abstract bool CanRelease();

        protected virtual void AddEvent()
        {
            EventCenter.Ins.Add(EventType.EndlessBeginWave, OnEndlessBeginWave);
        }

        protected virtual void RemoveEvent()
        {
            EventCenter.Ins.Remove(EventType.EndlessBeginWave, OnEndlessBeginWave);
        }

        protected virtual void OnEndlessBeginWave()
        {

        }

        public virtual void Init()
        {
            AddEvent();
        }

        public virtual void Clear()
        {
            RemoveEvent();
        }
    }
}
