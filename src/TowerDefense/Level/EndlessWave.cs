/*
 * Spawns one lane's enemies for an endless level on a repeating timer. StartWave takes the level's
 * port config and spawns the first enemy at once unless the lane is paused. Each tick then spawns
 * one more until Config.amount is reached, when the timer stops, the lane becomes SpawnCompleted
 * and WaveCompleted fires. Each spawn takes an agent from the object pool, places it at
 * StartingNode and scales the config's base hp, speed and coin by the enemy entry's rates.
 * StopWave ends the lane, while PauseWave and RestartWave suspend and resume it.
 */
using System;
using System.Collections.Generic;
using TowerDefense.Nodes;
using Core.Utilities;
using TeldeVio;
using TowerDefense.Agents.Data;
using TowerDefense.Agents;
using UnityEngine;


namespace TowerDefense.Level
{
    public class EndlessWave : TimedBehaviour
    {
        public event Action WaveCompleted;
        public event Action SpawnNewAgent;

        public List<AgentConfiguration> AgentConfigurationList;
        public int WaveLineId;

        protected RepeatingTimer spawnTimer;

        /// <summary>
        /// SpawnCurrent does nothing while either flag is set, whatever the timer does.
        /// </summary>
        protected bool isWaveStoped;
        protected bool isWavePaused;

        public Node StartingNode;

        private EndlessPortConfig waveData;
        /// <summary>
        /// Counts spawn events, not agents: the two-agent path still adds one.
        /// </summary>
        private int spawnedEnemies;
        protected float spawnTimeScale = 1;
        protected float monsterMoveScale = 1;

        public EndlessWaveLineState LineState { get; set; }

        


        public virtual void StartWave(EndlessPortConfig data)
        {
            LineState = EndlessWaveLineState.Spawning;
            waveData = data;
            isWaveStoped = false;
            spawnedEnemies = 0;
            // Config.interval is in milliseconds and is converted to seconds, so 1500 gives 1.5; a
            // new timer is built on every start.
            spawnTimer = new RepeatingTimer(data.Config.interval / 1000f, SpawnCurrent);
            // While paused, the first spawn is left to RestartWave, which performs it when the
            // count is still zero.
            if (!isWavePaused)
            {
                SpawnCurrent();
                StartTimer(spawnTimer);
            }
        }

        public void StopWave()
        {
            StopTimer(spawnTimer);
            isWaveStoped = true;
        }

        public void PauseWave()
        {
            PauseTimer(spawnTimer);
            isWavePaused = true;
        }

        /// <summary>
        /// A lane that is not spawning only leaves the pause. If the wave was started while paused,
        /// nothing has spawned yet, so the first enemy is spawned here.
        /// </summary>
        public void RestartWave()
        {
            isWavePaused = false;
            if (LineState != EndlessWaveLineState.Spawning) return;
            StartTimer(spawnTimer);
            if (spawnedEnemies == 0)
            {
                SpawnCurrent();
            }
        }

        protected virtual void SpawnCurrent()
        {

            if (isWaveStoped) return;
            if (isWavePaused) return;

            if (!TrySetupNextSpawn())
            {
                // Reached only when the count already met amount, as with amount 0, where the lane
                // completes on StartWave without any spawn.
                spawnedEnemies = waveData.Config.amount;
                StopWave();
                SafelyBroadcastWaveCompletedEvent();
                return;
            }
            else
            {
                spawnedEnemies++;
                if (SpawnNewAgent != null)
                {
                    SpawnNewAgent();
                }
                // Worked example: with amount 3, enemies spawn on StartWave and on the next two
                // ticks, and the third spawn completes the lane at once.
                if (spawnedEnemies >= waveData.Config.amount)
                {
                    StopWave();
                    SafelyBroadcastWaveCompletedEvent();
                }
            }
        }

        protected virtual void SpawnAgent()
        {
            // spawnedEnemies still holds the count before this spawn. With a positive enemy_id
            // every spawn uses entry 0; otherwise the n-th spawn, counting from 0, uses entry n,
            // so EnemyDataList needs at least amount entries.
            endless_enemy enemyData = waveData.EnemyDataList[waveData.Config.enemy_id > 0 ? 0 : spawnedEnemies];
            int index = GetIndexByResId(enemyData.resource);


            // Resource 103 takes the two-agent path, which does its own pooling and placement.
            if (enemyData.resource == 103)
            {
                SpawnTwoAlienAgent(enemyData, index);
            }
            else
            {
                Agent prefab = AgentConfigurationList[index].agentPrefab;
                Agent agent = Core.Utilities.Poolable.TryGetPoolable<Core.Utilities.Poolable>(prefab.gameObject).GetComponent<Agent>(); // Object pool!
                  
                agent.EnemyData = enemyData;
                agent.transform.position = StartingNode.transform.position;
                agent.transform.rotation = StartingNode.transform.rotation;
                // WaveLineId is one-based, while the agent takes a zero-based lane.
                agent.SetNode(StartingNode, WaveLineId - 1);
                agent.opponentAgent = false;
                agent.Initialize();
                // Example: b_hp 200 with hp_rate 1.5 gives 300 hp; coin is an integer product.
                float hp = waveData.Config.b_hp * enemyData.hp_rate;
                float speed = waveData.Config.b_speed * enemyData.speed_rate;
                int coin = waveData.Config.b_coin * enemyData.coin_rate;

                agent.SetAgentData(hp, speed, coin);
                agent.healthBar.SetHealthLevel(1);
                AgentInsManager.instance.addAgent(agent);
            }
        }

        private void SpawnTwoAlienAgent(endless_enemy enemyData, int index)
        {
            float hp = waveData.Config.b_hp * enemyData.hp_rate;
            float speed = waveData.Config.b_speed * enemyData.speed_rate;
            int coin = waveData.Config.b_coin * enemyData.coin_rate;

            Agent prefabLeft = AgentConfigurationList[index].agentPrefab;
            Agent agentInsLeft = Core.Utilities.Poolable.TryGetPoolable<Core.Utilities.Poolable>(prefabLeft.gameObject).GetComponent<Agent>();
            agentInsLeft.EnemyData = enemyData;
            agentInsLeft.transform.position = StartingNode.transform.position;
            Vector3 posLeft = agentInsLeft.transform.position;
            // Both agents get the same stats and are placed 2 units either side of the starting
            // node along x.
            posLeft.x -= 2f;
            agentInsLeft.transform.position = posLeft;
            agentInsLeft.transform.rotation = StartingNode.transform.rotation;
            agentInsLeft.SetNode(StartingNode, WaveLineId - 1);
            agentInsLeft.opponentAgent = false;
            agentInsLeft.Initialize();

            agentInsLeft.SetAgentData(hp, speed, coin);
            agentInsLeft.healthBar.SetHealthLevel(1);
            AgentInsManager.instance.addAgent(agentInsLeft);

            Agent prefabRight = AgentConfigurationList[index].agentPrefab;
            Agent agentInsRight = Core.Utilities.Poolable.TryGetPoolable<Core.Utilities.Poolable>(prefabRight.gameObject).GetComponent<Agent>();
            agentInsRight.EnemyData = enemyData;
            agentInsRight.transform.position = StartingNode.transform.position;
            Vector3 posRight = agentInsRight.transform.position;
            posRight.x += 2f;
            agentInsRight.transform.position = posRight;
            agentInsRight.transform.rotation = StartingNode.transform.rotation;
            agentInsRight.SetNode(StartingNode, WaveLineId - 1);
            agentInsRight.opponentAgent = false;
            agentInsRight.Initialize();

            agentInsRight.SetAgentData(hp, speed, coin);
            agentInsRight.healthBar.SetHealthLevel(1);
            AgentInsManager.instance.addAgent(agentInsRight);

        }

        /// <summary>
        /// Returns the summon list for a gem ID, or null after logging when JsonDataCenter has no
        /// such entry.
        /// </summary>
        protected List<int> GetMonsterDataFromAttributeId(int id)
        {
            geminfo gemdata = new geminfo();
            if (JsonDataCenter.gemInfoDic.TryGetValue(id, out gemdata))
            {
                return gemdata.summon;
            }
            else
            {
                Debug.Log("找不到对应ID的Gem:" + id);
                return null;

            }
        }

        protected bool TrySetupNextSpawn()
        {
            // Spawns only while below amount; false means nothing was spawned.
            if (spawnedEnemies >= waveData.Config.amount) return false;
            SpawnAgent();
            return true;
        }

        private int GetIndexByResId(int resId)
        {
            // Maps a resource ID to an AgentConfigurationList index: 101 gives 1 and 103 gives 3.
            return resId - 100;
        }

        protected void SafelyBroadcastWaveCompletedEvent()
        {
            // The state is set before the event, so handlers and any later RestartWave see the
            // lane as finished.
            LineState = EndlessWaveLineState.SpawnCompleted;
            if (WaveCompleted != null)
            {
                WaveCompleted();
            }
        }
    }
}
