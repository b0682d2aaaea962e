/*
 * Base for boss charge skills: it holds a skill's data, its cooldown timer and its release AI, and
 * it sets two flags that the skill manager reads each frame. Update ticks the AI first; once the
 * AI is active, the cooldown ticks until it completes and IsConditionOK mirrors the AI's
 * CanRelease. ReleaseSkill clears the cooldown flag and restarts the timer, and subclasses add
 * their effect after calling it. Init must run before Update because it creates the timer, and
 * Clear drops the timer again.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;
using TowerDefense.Level;

namespace TeldeVio
{
    /// <summary>
    /// Boss蓄力技能基类
    /// </summary>
    public abstract class EndlessBossSkill
    {
        /// <summary>
        /// 技能类型
        /// </summary>
        public EndlessBossSkillType SkillType { get; set; }

        /// <summary>
        /// 技能数据
        /// </summary>
        public boss_skill SkillData { get; protected set; }

        /// <summary>
        /// 技能AI
        /// </summary>
        public EndlessBossSkillAI SkillAI { get; protected set; }

        /// <summary>
        /// CD计时器
        /// </summary>
        protected Timer cdTimer;

        /// <summary>
        /// 冷却时间是否完成
        /// </summary>
        public bool IsCDCompleted { get; set; }

        /// <summary>
        /// 释放技能的条件是否满足
        /// </summary>
        public bool IsConditionOK { get; set; }

        protected System.Random random;

        public EndlessBossSkill(boss_skill param)
        {
            SkillData = param;
            SkillType = (EndlessBossSkillType)param.skill_class;
            SkillAI = GetSkillAI(param);
            random = new System.Random();
        }

        public virtual void Update(float deltaTime)
        {
            // The AI ticks before the checks below, so if it activates in this frame, the cooldown
            // can already tick in the same frame.
            SkillAI.Update(deltaTime);

            if (SkillAI.IsActived)
            {
                if (!IsCDCompleted)
                {
                    if (cdTimer.Tick(deltaTime))
                    {
                        IsCDCompleted = true;
                    }
                }
                IsConditionOK = SkillAI.CanRelease();
            }
        }

        private EndlessBossSkillAI GetSkillAI(boss_skill param)
        {
            // Every skill gets a NormalBossSkillAI, whatever its data.
            return new NormalBossSkillAI(param);
        }

        public virtual void ReleaseSkill()
        {
            IsCDCompleted = false;
            ResetCD();
        }

        public virtual void Init()
        {
            AddEvent();
            SkillAI.Init();
            // The first cooldown has length 0, so it can complete on the first tick after the AI
            // activates.
            cdTimer = new Timer(0, null);
        }

        protected void ResetCD()
        {
            // cool_down is divided by 1000, so a value of 3000 gives a 3 second cooldown.
            cdTimer.SetTime(SkillData.cool_down / 1000.0f);
            cdTimer.Reset();
        }

        public virtual void Reset()
        {
            if (cdTimer != null)
            {
                // Reset zeroes the cooldown length rather than restoring cool_down.
                cdTimer.SetTime(0);
                cdTimer.Reset();
            }
            SkillAI.Reset();
        }

        public virtual void Clear()
        {
            RemoveEvent();
            IsCDCompleted = false;
            cdTimer = null;
            SkillAI.Clear();
        }

        protected virtual void AddEvent()
        {

        }

        protected virtual void RemoveEvent()
        {

        }

        /// <summary>
        /// 获取技能释放的隧道列表
        /// </summary>
        /// <returns></returns>
        protected List<int> GetTunelList()
        {
            List<int> list = new List<int>();

            int randomCount = 0;
            List<int> tunelToGo = new List<int>() { 1, 2, 3, 4, 5 };
            for (int i = 0; i < SkillData.tunnel.Count; i ++)
            {
                // A tunnel entry of 6 is not placed directly. Each one adds one random pick from
                // the tunnels 1 to 5 that are not already listed.
                if (SkillData.tunnel[i] == 6)
                {
                    randomCount++;
                    continue;
                }

                list.Add(SkillData.tunnel[i]);
                tunelToGo.Remove(SkillData.tunnel[i]);
            }

            // Each random pick is removed from the pool, so picks never repeat. Example: tunnel
            // [2, 6, 6] keeps 2, then draws two different tunnels from 1, 3, 4 and 5, giving
            // something like [2, 4, 1].
            for (int i = 0; i < randomCount; i ++)
            {
                int index = random.Next(tunelToGo.Count);
                list.Add(tunelToGo[index]);
                tunelToGo.Remove(tunelToGo[index]);
            }

            return list;
        }
    }
}
