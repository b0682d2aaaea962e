/*
 * Boss skill that drops bubble bombs, one per targeted tunnel, which drift toward the home base
 * and explode. Each bomb is a pooled GameObject with a BubbleBombAgent, registered with
 * AgentInsManager and tracked by a BubbleBombConfig holding its hit count, timers and state flags.
 * Event handlers for hits, instant kills from a fire skill and stuns find the bomb by agent id and
 * change its config. Update moves the bombs, counts down the stun, attack and destroy timers, and
 * recycles bombs whose explosion has finished. Init has to run before any other method, since it
 * creates the bomb and pool lists.
 */
using UnityEngine;
using TeldeVio;
using Core.Utilities;
using System.Collections.Generic;
using TowerDefense.Agents;
using TowerDefense.Level;

namespace TeldeVio
{
    /// <summary>
    /// 泡泡炸弹配置
    /// </summary>
    public class BubbleBombConfig
    {
        /// <summary>
        /// 泡泡炸弹代理
        /// </summary>
        public BubbleBombAgent Agent { get; set; }

        /// <summary>
        /// 泡泡炸弹对象
        /// </summary>
        public GameObject obj { get; set; }

        /// <summary>
        /// 需要攻击次数
        /// </summary>
        public int NeedAttackCount { get; set; }

        /// <summary>
        /// 在攻击次数
        /// </summary>
        public int AttackCount { get; set; }

        /// <summary>
        /// 是否已到达底部
        /// </summary>
        public bool IsArrived { get; set; }

        /// <summary>
        /// 起始位置
        /// </summary>
        public Vector3 StartPosition { get; set; }
        /// <summary>
        /// 目标为止，Z值
        /// </summary>
        public Vector3 TargetPosition { get; set; }

        /// <summary>
        /// 是否被攻击至死亡
        /// </summary>
        public bool IsAttackDeath { get; set; }

        /// <summary>
        /// t 多少时间之后销毁，统一Agent看到的爆炸效果是爆炸前的时间
        /// </summary>
        public float DestroyTime { get; set; }

        /// <summary>
        /// 移动速度
        /// </summary>
        public float MoveSpeed { get; set; }

        /// <summary>
        /// 是否被晕眩
        /// </summary>
        public bool IsDizzinessed { get; set; }

        /// <summary>
        /// 晕眩时间
        /// </summary>
        public float DizzinessTime { get; set; }

        /// <summary>
        /// 是否开始攻击
        /// </summary>
        public bool IsAttack { get; set; }

        /// <summary>
        /// 攻击间隔
        /// </summary>
        public float AttackTime { get; set; }
    }

    /// <summary>
    /// 泡泡炸弹技能
    /// </summary>
    public class BossSkillBubbleBomb : EndlessBossSkill
    {
        /// <summary>
        /// 被攻击次数
        /// </summary>
        protected int beAttackedCount;

        /// <summary>
        /// 炸弹预设体路径
        /// </summary>
        protected string prefabPath = "Prefabs/Endless/BubbleBomb";
        /// <summary>
        /// 炸弹实例列表
        /// </summary>
        protected List<BubbleBombConfig> bubbleBombList;

        /// <summary>
        /// 炸弹对象池
        /// </summary>
        protected List<GameObject> bubbleBombPool;

        // 获取数量
        int getCount;
        // 回收数量
        int recycleCount;

        public BossSkillBubbleBomb(boss_skill param) : base(param)
        {
        }

        public override void ReleaseSkill()
        {
            base.ReleaseSkill();
            Debug.Log("--------------------- 泡泡炸弹释放 ---------------------");

            // 生成紫气泡
            SpawnBubbleBomb();
        }

        /// <summary>
        /// 生成炸弹
        /// </summary>
        protected void SpawnBubbleBomb()
        {
            // Only a Tunel target spawns bombs; Tower and Agent targets just log, and any other
            // value does nothing. target[0] picks the kind of target and target[1] the position
            // kind within the tunnel.
            switch ((EndlessBossSkillUseTarget)SkillData.target[0])
            {
                case EndlessBossSkillUseTarget.Tower:
                    Debug.Log("--------------------- WTF 不支持哦~ ---------------------");
                    break;
                case EndlessBossSkillUseTarget.Agent:
                    Debug.Log("--------------------- WTF 不支持哦~ ---------------------");
                    break;
                case EndlessBossSkillUseTarget.Tunel:
                    SpawnOnTunel();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 随机轨道生成炸弹
        /// </summary>
        protected void SpawnOnTunel()
        {
            // One bomb per tunnel returned by GetTunelList; an empty list spawns nothing.
            var tunelList = GetTunelList();

            for (int i = 0; i < tunelList.Count; i++)
            {
                GameObject go = GetBubbleBomb();
                BubbleBombAgent agent = go.GetComponent<BubbleBombAgent>();
                // A fresh id per bomb, because every event handler finds its bomb by matching this
                // id.
                agent.Id = GameUtils.GetId();
                // waveLineID is one lower than the tunnel number handed to the level manager, e.g.
                // tunnel 3 gives 2.
                agent.waveLineID = tunelList[i] - 1;
                agent.AgentType = SpawnAgentType.BubbleBomb;
                // 障碍敌人
                agent.opponentAgent = false;
                // Reset runs before Initialize on every spawn, whether the object is new or came
                // from the pool.
                agent.Reset();
                agent.Initialize();
                var worldPos = Singleton<EndlessLevelManager>.instance.GetTunelWorldPosition(tunelList[i], (EndlessBossSkillTunelType)SkillData.target[1]);
                go.transform.position = worldPos;

                agent.PlayNormalEffect();
                // 添加进代理管理类中
                Singleton<AgentInsManager>.instance.addAgent(agent);

                BubbleBombConfig config = new BubbleBombConfig();
                config.Agent = agent;
                config.obj = go;
                // effect[0] is truncated to the hit count, e.g. 3.0 means the third hit explodes
                // the bomb; 0 or less makes the first hit enough.
                config.NeedAttackCount = (int)SkillData.effect[0];
                config.StartPosition = worldPos;
                // Only the z of this home-base position is used, as the line Update checks for
                // arrival.
                config.TargetPosition = Singleton<EndlessLevelManager>.instance.GetHomeBasePosition(tunelList[i]);
                // DestroyTime starts at the agent's explosion time, so a finished bomb is recycled
                // only after its explosion has had that long to play.
                config.DestroyTime = agent.GetExplodeTime();
                // effect[1] is the speed in world units per second along -z.
                config.MoveSpeed = SkillData.effect[1];
                bubbleBombList.Add(config);
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Reset returns live bombs to the pool but keeps the pool itself.
            beAttackedCount = 0;
            ClearBubbleBomb();
        }

        public override void Clear()
        {
            base.Clear();
            // Live bombs are moved into the pool first, so ClearBubbleBombPool then destroys them
            // along with the ones already pooled.
            ClearBubbleBomb();
            ClearBubbleBombPool();
        }

        private void ClearBubbleBomb()
        {
            // Every tracked bomb, whatever its state, is stopped, unregistered and pooled, and the
            // list is emptied afterwards in one step.
            for (int i = 0; i < bubbleBombList.Count; i++)
            {
                bubbleBombList[i].Agent.Reset();
                bubbleBombList[i].Agent.StopNormalEffect();
                bubbleBombList[i].Agent.StopExplodeEffect();
                // 从代理管理类中删除
                Singleton<AgentInsManager>.instance.removeAgent(bubbleBombList[i].Agent);
                RecycleBubbleBomb(bubbleBombList[i].obj);
            }
            bubbleBombList.Clear();
        }

        public override void Init()
        {
            base.Init();
            Debug.Log("---- 泡泡炸弹技能初始化 ----");
            // Reset, Clear, ReleaseSkill and Update all use these lists, so they need Init to have
            // run.
            bubbleBombList = new List<BubbleBombConfig>();
            bubbleBombPool = new List<GameObject>();
        }

        protected GameObject GetBubbleBomb()
        {
            GameObject go;

            // Reuses the first pooled object if there is one, otherwise instantiates the prefab
            // loaded from prefabPath.
            if (bubbleBombPool.Count > 0)
            {
                go = bubbleBombPool[0];
                bubbleBombPool.Remove(bubbleBombPool[0]);
            }
            else
            {
                go = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>(prefabPath));
            }

            // Pooled objects were deactivated on recycle, so activation is needed on both paths.
            go.SetActive(true);

            return go;
        }

        protected void RecycleBubbleBomb(GameObject obj)
        {
            // A null object is ignored rather than pooled.
            if (obj != null)
            {
                obj.SetActive(false);
                bubbleBombPool.Add(obj);
            }
        }

        protected void ClearBubbleBombPool()
        {
            // Removes and destroys the first pooled object until the pool is empty.
            while (bubbleBombPool.Count > 0)
            {
                GameObject go = bubbleBombPool[0];
                bubbleBombPool.Remove(go);
                GameObject.Destroy(go);
            }
        }

        protected override void AddEvent()
        {
            // Each handler here has a matching Remove in RemoveEvent with the same type arguments.
            EventCenter.Ins.Add<int>(EventDefine.GetHit, OnGetHit);
            EventCenter.Ins.Add<int>(EventDefine.FireSkillKillBubbleBomb, OnFireSkillKillBubbleBomb);
            EventCenter.Ins.Add<int, int>(EventDefine.BubbleBombBeDizzinessed, OnBubbleBombBeDizzinessed);
        }

        protected override void RemoveEvent()
        {
            EventCenter.Ins.Remove<int>(EventDefine.GetHit, OnGetHit);
            EventCenter.Ins.Remove<int>(EventDefine.FireSkillKillBubbleBomb, OnFireSkillKillBubbleBomb);
            EventCenter.Ins.Remove<int, int>(EventDefine.BubbleBombBeDizzinessed, OnBubbleBombBeDizzinessed);
        }

        /// <summary>
        /// Counts one hit and explodes the bomb when the count reaches NeedAttackCount. An id that
        /// matches no bomb is ignored, and so are hits on bombs already dead or arrived.
        /// </summary>
        private void OnGetHit(int id)
        {
            for (int i = 0; i < bubbleBombList.Count; i++)
            {
                // 找到对应的气泡
                if (bubbleBombList[i].Agent.Id == id)
                {
                    var config = bubbleBombList[i];

                    // 攻击过死亡和到达底部后不处理
                    if (config.IsAttackDeath || config.IsArrived)
                    {
                        return;
                    }

                    // 更新被攻击次数
                    bubbleBombList[i].AttackCount++;

                    Debug.Log($"---- BubbleBombAgent Id: {id}, AttackCount: {bubbleBombList[i].AttackCount} ----");

                    if (bubbleBombList[i].AttackCount >= bubbleBombList[i].NeedAttackCount)
                    {
                        AgentDead(config);
                    }

                    // Ids are unique per bomb, so the search stops at the first match.
                    break;
                }
            }
        }

        /// <summary>
        /// 炮塔技能可以秒杀泡泡炸弹
        /// </summary>
        /// <param name="id"></param>
        private void OnFireSkillKillBubbleBomb(int id)
        {
            for (int i = 0; i < bubbleBombList.Count; i++)
            {
                // 找到对应的气泡
                if (bubbleBombList[i].Agent.Id == id)
                {
                    var config = bubbleBombList[i];

                    // 攻击过死亡和到达底部后不处理
                    if (config.IsAttackDeath || config.IsArrived)
                    {
                        return;
                    }

                    // Skips the hit count and explodes the bomb at once, still ignoring bombs
                    // already dead or arrived.
                    AgentDead(config);

                    break;
                }
            }
        }

        /// <summary>
        /// 泡泡被震晕
        /// </summary>
        /// <param name="id"></param>
        private void OnBubbleBombBeDizzinessed(int id, int duration)
        {
            for (int i = 0; i < bubbleBombList.Count; i++)
            {
                // 找到对应的气泡
                if (bubbleBombList[i].Agent.Id == id)
                {
                    var config = bubbleBombList[i];

                    // 攻击过死亡和到达底部后不处理
                    if (config.IsAttackDeath || config.IsArrived)
                    {
                        return;
                    }

                    // 设置不移动，记时
                    config.IsDizzinessed = true;
                    config.Agent.CanMove = false;
                    // duration arrives in milliseconds, e.g. 1500 becomes 1.5 seconds. A second
                    // stun on the same bomb replaces the remaining time rather than adding to it.
                    config.DizzinessTime = duration / 1000f;

                    break;
                }
            }
        }

        /// <summary>
        /// 泡泡死亡
        /// </summary>
        /// <param name="config"></param>
        private void AgentDead(BubbleBombConfig config)
        {
            // IsAttackDeath makes hit and stun events ignore the bomb and limits Update to
            // counting down DestroyTime. The agent is unregistered at once, while the object stays
            // visible for the explosion.
            config.IsAttackDeath = true;
            // 移除掉
            Singleton<AgentInsManager>.instance.removeAgent(config.Agent);
            // 停止漂浮效果
            config.Agent.StopNormalEffect();
            // 爆炸
            config.Agent.PlayExplodeEffect();
        }

        /// <summary>
        /// 泡泡到达底部
        /// </summary>
        /// <param name="config"></param>
        private void AgentArrived(BubbleBombConfig config)
        {
            // Same teardown as AgentDead but marked through IsArrived; Update then also starts the
            // attack timer.
            config.IsArrived = true;
            // 移除掉
            Singleton<AgentInsManager>.instance.removeAgent(config.Agent);
            // 停止漂浮效果
            config.Agent.StopNormalEffect();
            // 爆炸
            config.Agent.PlayExplodeEffect();
        }
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            // 处理气泡移动
            for (int i = 0; i < bubbleBombList.Count; i++)
            {
                var config = bubbleBombList[i];

                // Skips entries whose agent or object has been lost.
                if (config.Agent == null || config.obj == null)
                {
                    continue;
                }

                // 正在朝港口攻击
                if (config.IsAttack)
                {
                    // After arrival, the attack timer and the destroy timer count down side by
                    // side; when the 0.65 s attack timer runs out, DecreaseHome is broadcast once
                    // with 3.
                    config.AttackTime -= deltaTime;
                    if (config.AttackTime <= 0)
                    {
                        EventCenter.Ins.BroadCast(EventDefine.DecreaseHome, 3);
                        config.IsAttack = false;
                    }
                }

                // 如果是死亡和到达港口都会等待过完爆炸效果后销毁
                if (config.IsAttackDeath || config.IsArrived)
                {
                    config.DestroyTime -= deltaTime;
                    // 还可过滤死亡后的其他逻辑处理
                    if (config.DestroyTime <= 0)
                    {
                        // 重置状态
                        bubbleBombList[i].Agent.Reset();
                        // 回收对象池
                        RecycleBubbleBomb(bubbleBombList[i].obj);
                        // 从代理管理类中删除
                        Singleton<AgentInsManager>.instance.removeAgent(bubbleBombList[i].Agent);

                        // The entry is removed mid-loop, so i-- keeps the bomb that shifts into
                        // this slot from being skipped.
                        bubbleBombList.Remove(bubbleBombList[i]);
                        i--;
                    }
                    // Finished bombs neither move nor count down a stun while their explosion
                    // plays.
                    continue;
                }



                if (config.IsDizzinessed)
                {
                    // A stunned bomb stays still until the timer runs out; on the frame it
                    // expires, CanMove is restored and the bomb moves in that same frame.
                    config.DizzinessTime -= deltaTime;

                    if(config.DizzinessTime <= 0)
                    {
                        config.IsDizzinessed = false;
                        config.Agent.CanMove = true;
                    }
                    else
                    {
                        continue;
                    }
                }

                // 直线移动
                if (config.Agent != null)
                {
                    if (config.Agent.CanMove)
                    {
                        Vector3 position = config.obj.transform.position;
                        // Straight-line drift along -z, e.g. speed 2 with a 0.02 s frame moves
                        // 0.04 units.
                        position.z -= deltaTime * config.MoveSpeed;
                        config.obj.transform.position = position;
                        // 到达底部
                        if (position.z <= config.TargetPosition.z)
                        {
                            AgentArrived(config);

                            // Set after AgentArrived, so the attack countdown starts on the next
                            // Update.
                            config.IsAttack = true;
                            config.AttackTime = 0.65f;
                        }
                    }
                }
            }
        }
    }
}
