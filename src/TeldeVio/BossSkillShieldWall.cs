/*
 * Boss skill that gives every agent on the targeted tunnels a shield scaled to that agent's
 * current health.
 */
using TeldeVio;
using Core.Utilities;
using TowerDefense.Agents;
using TowerDefense.Level;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// 魔法护盾
    /// </summary>
    public class BossSkillShieldWall : EndlessBossSkill
    {
        public BossSkillShieldWall(boss_skill param) : base(param)
        {

        }

        #region Override
        public override void ReleaseSkill()
        {
            base.ReleaseSkill();

            // 目标轨道
            var tunelList = GetTunelList();

            // 为所有满足条件的对手施展魔法护盾
            if (tunelList.Count > 0)
            {
                // 寻找满足条件的目标
                for (int i = 0; i < tunelList.Count; i++)
                {
                    // A tunnel with no agent list is skipped, and an empty tunnel list shields no
                    // one.
                    var agents = Singleton<AgentInsManager>.instance.GetAgentsByTunel(tunelList[i]);
                    if (agents != null)
                    {
                        for (int j = 0; j < agents.Count; j++)
                        {
                            // Shield size is current health times effect[0], e.g. 400 health and
                            // 0.25 give a 100-point shield; effect[1] is passed through unchanged.
                            float shieldHP = agents[j].configuration.currentHealth * SkillData.effect[0];
                            agents[j].configuration.AddShieldWall(shieldHP, SkillData.effect[1]);
                        }
                    }

                }
            }

        }

        public override void Init()
        {
            base.Init();
            Debug.Log("--------------------- 魔法护盾技能初始化 ---------------------");
        }
        #endregion


    }
}
