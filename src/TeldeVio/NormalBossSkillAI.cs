/*
 * Activates a boss skill a fixed delay after a wave begins, and from then on allows release for as
 * long as it stays active. Each wave-begin event starts or resets a timer of SetupTime seconds.
 * When Update sees the timer finish, it sets IsActived and drops the timer. Reset and Clear set
 * IsActived back to false.
 */
using UnityEngine;
using Core.Utilities;

namespace TeldeVio
{
    public class NormalBossSkillAI : EndlessBossSkillAI
    {
        /// <summary>
        /// 等待生效的时间
        /// </summary>
        public float SetupTime { get; set; } = 15.0f;


        public NormalBossSkillAI(boss_skill param) : base(param)
        {

        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (timer != null)
            {
                if (timer.Tick(deltaTime))
                {
                    IsActived = true;
                    timer = null;
                    switch ((EndlessBossSkillType)SkillData.skill_class)
                    {
                        case EndlessBossSkillType.BubbleBomb:
                            {
                                Debug.Log("--------------------- 泡泡炸弹 技能准备完成 ---------------------");
                                break;
                            }
                        case EndlessBossSkillType.WoodPile:
                            Debug.Log("--------------------- 木桩墙壁 技能准备完成 ---------------------");
                            break;
                    }
                }
            }
        }

        public override bool CanRelease()
        {
            return IsActived;
        }

        protected override void OnEndlessBeginWave()
        {
            base.OnEndlessBeginWave();
            if (timer == null)
            {
                timer = new Timer(SetupTime, null);
            }
            else
            {
                // Reuses a timer that is still running from an earlier wave.
                timer.SetTime(SetupTime);
            }
        }

        public override void Reset()
        {
            IsActived = false;
            if (timer != null)
            {
                timer.SetTime(SetupTime);
                timer.Reset();
            }
        }

        public override void Clear()
        {
            base.Clear();
            IsActived = false;
            timer = null;
        }
    }
}
