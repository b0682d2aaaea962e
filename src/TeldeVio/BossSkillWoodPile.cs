/*
 * Spawns wood-pile agents on chosen tunnels when the boss releases this skill, and tracks them
 * until they are removed. ReleaseSkill first lets the base class restart the cooldown, then
 * SpawnOnTunel takes the tunnel list from the base class and places one pooled agent on each
 * tunnel in it. Every spawned agent is kept in agentList. The removal event drops agents by id,
 * and Reset or Clear remove whatever is still listed. Init must run before any release, because it
 * creates agentList.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utilities;
using TowerDefense.Level;
using TowerDefense.Agents;

namespace TeldeVio
{
    public class BossSkillWoodPile : EndlessBossSkill
    {
        /// <summary>
        /// Agents spawned by this skill that have not yet been reported removed. It is created in
        /// Init, so it is null until then.
        /// </summary>
        protected List<WoodPileAgent> agentList;

        // 木桩预制体路径
        protected string prefabPath = "Prefabs/Endless/WoodPile";


        public BossSkillWoodPile(boss_skill param) : base(param)
        {

        }


        public override void ReleaseSkill()
        {
            base.ReleaseSkill();
            SpawnOnTunel();
        }

        /// <summary>
        /// 在隧道上生成木桩
        /// </summary>
        protected void SpawnOnTunel()
        {
            var tunelList = GetTunelList();
            GameObject prefab = Resources.Load<GameObject>(prefabPath);
            for (int i = 0; i < tunelList.Count; i++)
            {
                GameObject go = Poolable.TryGetPoolable(prefab);
                WoodPileAgent agent = go.GetComponent<WoodPileAgent>();
                agent.Id = GameUtils.GetId();
                agent.waveLineID = tunelList[i] - 1;
                agent.AgentType = SpawnAgentType.WoodPile;
                agent.opponentAgent = false;
                agent.FireHurtRate = SkillData.effect[1];
                Vector3 pos = Singleton<EndlessLevelManager>.instance.GetTunelWorldPosition(tunelList[i], (EndlessBossSkillTunelType)SkillData.target[1]);
                go.transform.position = pos;

                agent.Initialize();

                // Agent HP is the wave's enemy HP for this level, wave and tunnel, multiplied by
                // effect[0]. For example, 200 HP with an effect[0] of 1.5 gives 300.
                float hp = EndlessPortData.GetWaveEnemiesHP(Singleton<EndlessLevelManager>.instance.CurrentLevel, Singleton<EndlessLevelManager>.instance. WaveManager.CurrentWaveIndex, tunelList[i]) * SkillData.effect[0];
                agent.SetAgentData(hp);

                Singleton<AgentInsManager>.instance.addAgent(agent);

                agentList.Add(agent);
            }
        }

        public override void Init()
        {
            base.Init();
            Debug.Log("--------------------- 召唤木桩技能初始化 ---------------------");

            agentList = new List<WoodPileAgent>();
        }

        protected override void AddEvent()
        {
            EventCenter.Ins.Add<int>(EventType.EndlessWoodPileAgentRemoved, OnWoodPileAgentRemoved);
        }

        protected override void RemoveEvent()
        {
            EventCenter.Ins.Remove<int>(EventType.EndlessWoodPileAgentRemoved, OnWoodPileAgentRemoved);
        }

        private void OnWoodPileAgentRemoved(int id)
        {
            // Agents are matched by the id given to them at spawn, and only the first match is
            // removed.
            for (int i = 0; i < agentList.Count; i ++)
            {
                if (agentList[i].Id == id)
                {
                    agentList.Remove(agentList[i]);
                    return;
                }
            }
        }

        public override void Reset()
        {
            base.Reset();

            ClearWoodPileAgents();
        }

        public override void Clear()
        {
            base.Clear();
            ClearWoodPileAgents();
        }

        private void ClearWoodPileAgents()
        {
            while (agentList.Count > 0)
            {
                agentList[0].Remove();
                agentList.Remove(agentList[0]);
            }
        }
    }
}
