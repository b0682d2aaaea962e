/*
 * Base behaviour for enemies that walk a chain of nodes. Each LateUpdate it moves the transform
 * along one axis toward the next node, and the NavMeshAgent is kept disabled so it never steers.
 * SetNode and MoveToNode choose the current segment and its axis, updateAgentPos advances and
 * clamps the position, and MoveToNextNode chains segments until the last node raises
 * destinationReached. Status values (stop timer, slow rate, poison, shield wall, knockback tween)
 * pause, scale or interrupt that movement. Initialize and Remove bracket each pooled life: one
 * raises the enemy count and starts a short invincible spawn, the other lowers the count, resets
 * status and returns the object to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.AI;

using TeldeVio;
using TowerDefense.Affectors;

using ActionGameFramework.Health;
using Core.Utilities;
using Core.Health;

using TowerDefense.Nodes;
using TowerDefense.Level;
using DG.Tweening;
using TowerDefense.UI.HUD;

namespace TowerDefense.Agents
{
    /// <summary>
    /// This is the basic class for all the agent that are currently exist in the tower defense.
    /// </summary>
    [RequireComponent (typeof(NavMeshAgent))]
    [RequireComponent (typeof(TowerDefense.Affectors.AttackAffector))]
    public abstract class Agent : Targetable
    {
        /// <summary>
        /// Initialize sets OnCompletePath or OnPartialPath from the NavMeshAgent's path status,
        /// OnCompletePathUpdate can move it to OnPartialPath, and HandleDestinationReached sets
        /// PathComplete.
        /// </summary>
        public State state { get; protected set; }

        /// <summary>
        /// Lane index. SetNode changes it only for a non-negative line id, and AgentBeRepelled uses
        /// it to look up the lane's starting node.
        /// </summary>
        public int waveLineID { get; set; }

        public NavMeshAgent navMeshAgent
        {
            get { return m_NavMeshAgent; }
        }

        public SpawnAgentType AgentType { get; set; }
        
        public endless_enemy EnemyData { get; set; }
        
        protected virtual bool isPathBlocked
        {
            // True when the NavMeshAgent's current path only partly reaches its target; Initialize
            // and OnCompletePathUpdate read it to pick the path state.
            get { return m_NavMeshAgent.pathStatus == NavMeshPathStatus.PathPartial; }
        }

        protected virtual bool isAtDestination
        {
            // Based on the NavMeshAgent's remaining distance, not on the node-to-node movement in
            // updateAgentPos.
            get { return navMeshNavMeshAgent.remainingDistance <= navMeshNavMeshAgent.stoppingDistance; }
        }

        public NavMeshAgent navMeshNavMeshAgent {
            get { return m_NavMeshAgent; }
            set { m_NavMeshAgent = value; }
        }

        /// <summary>
        /// Recomputed by GetDisToDestination on every LateUpdate in which the agent is allowed to
        /// move.
        /// </summary>
        public float distanceToDest { get { return m_DisToDestination; } }

        public int navMeshMask
        {
            get { return m_NavMeshAgent.areaMask; }
        }

        public float originalMovementSpeed { get; protected set; }

        public AgentActionState ActionState { get; protected set; }

        public int Id { get; set; }
        public bool IsEnhancedBulletAttack { get; set; }

        public int WoodAimCount { get; set; }

        /// <summary>
        /// The scale multiplies the current speed, so repeated calls compound: 4 scaled by 0.5
        /// twice gives 1. Initialize later resets the speed to half the NavMeshAgent speed.
        /// </summary>
        public void SetMoveSpeedScale(float fscale)
        {
            fMoveSpeed *= fscale;
        }

        /// <summary>
        /// Applies per-spawn stats and clears every status value, then lets the agent move again.
        /// Health is written to the configuration both as fields and through its setters.
        /// </summary>
        public void SetAgentData(float health, float moveSpeed = -1, int coinDrop = 0)
        {
            configuration.maxHealth = health;
            configuration.startingHealth = health;
            configuration.SetMaxHealth(health);
            configuration.Init();
            configuration.SetHealth(health);
            // The default of -1, and any value of 0 or less, keeps the speed already in
            // fMoveSpeed.
            if (moveSpeed > 0){
                fMoveSpeed = moveSpeed;
            }

            mLootDrop.lootDropped = coinDrop;
            mAgentData.speed = fMoveSpeed;
            mAgentData.hp = configuration.maxHealth;
            
            // The spawn height recorded here pins the agent's Y while it walks and is used when
            // measuring the distance to the destination.
            mStartYVal = transform.position.y;
            mStartZVal = transform.position.z;
            
            SetTargetableMatColor(Color.white, true);
            speedSlowRate = 0;
            poisonHurt = 0;
            poisonAttid = 0;
            poisonTimes = 0;
            timeToPoisonHurt = 0;
            bShieldBreak = false;
            
            CanMove = true;
        }

        public HealthVisualizer healthBar;

        public ParticleSystem spawnParticle;
        
        public AgentSetData mAgentData;
        
        protected NavMeshAgent m_NavMeshAgent;

        protected Nodes.Node m_CurrentNode;
        protected Nodes.Node m_NextNode;
        protected Nodes.Node initNode;
        protected Vector3 initPos;
        
        protected LevelManager m_LevelManager;
        protected EndlessLevelManager endlessLevelManager;
        
        protected Nodes.Node m_Destination;
        protected Vector3 m_SrcPosition;
        
        /// <summary>
        /// The axis and sign of the current segment. MoveToNode sets it and updateAgentPos moves
        /// along it only.
        /// </summary>
        protected EAgentMovDir moveDir = EAgentMovDir.None;

        /// <summary>
        /// Units per second before slowing. Zero makes updateAgentPos skip movement entirely.
        /// </summary>
        protected float fMoveSpeed = 0;
        /// <summary>
        /// Seconds left in a stop buff. While it is positive, updateAgentPos counts it down and
        /// leaves the position unchanged.
        /// </summary>
        protected float MoveStopTime = 0;
        protected ParticleSystem MoveStopEffect;
        
        protected float m_DisToDestination = 0;

        protected Vector3 mDefaultScale;
        protected Economy.LootDrop mLootDrop;

        protected float mStartYVal;
        protected float mStartZVal;

        public event Action<Node> destinationReached;

        public Animator ActionAnimator;

        private string actionStateParam = "AgentActionState";
        protected AnimationClip[] clips;

        protected bool bInDeathAct = false; //是否开始播放死亡动画

        public override Vector3 velocity
        {
            get { return m_NavMeshAgent.velocity; }
        }

        public bool bInDeathState
        {
            get { return bInDeathAct; }
            set { bInDeathAct = value; }
        }

        public bool bRespawn { get; set; }

        public bool CanMove { get; set; } = true;

        public bool bShowDebugNode = false;

        /// <summary>
        /// Fixed weight added for each remaining node hop in GetDisToDestination, so the hop count
        /// dominates the straight-line part.
        /// </summary>
        protected readonly float NODE_DIS = 1000;

        protected bool nodeMoveUpdate = false;

        /// <summary>
        /// World units a knockback pushes the agent along +Z, applied over repelTime seconds.
        /// </summary>
        protected float repelDistance { get; set; } = 7;
        protected float repelTime { get; set; } = 0.5f;
        private Tween repelTween;

        public Vector3 appliedEffectOffset = Vector3.zero;
        public float appliedEffectScale = 1f;

        public ParticleSystem WoodAimEffect;

        protected ChangeMat changeMat;

        protected abstract void PathUpdate();

        protected abstract void OnPartialPathUpdate();
        
        public void ChangeNextNode(Node node)
        {
            m_NextNode = node;
        }

        /// <summary>
        /// Makes the node the current node, takes its successor as the next target and recomputes
        /// the movement axis. MoveToNextNode and ResetAgentToInitialPos pass -1 so the lane stays
        /// as it is.
        /// </summary>
        public virtual void SetNode(Node node, int lineid)
        {
            if (lineid >= 0)
            {
                waveLineID = lineid;
            }
            
            // A null node clears both targets and returns before MoveToNode, so updateAgentPos
            // stops moving the agent.
            if (node == null)
            {
                m_CurrentNode = null;
                m_NextNode = null;
                return;
            }

            // The start node is recorded only when no node is current, as after spawning or after
            // Remove cleared it; ResetAgentToInitialPos returns the agent there.
            if (m_CurrentNode == null)
            {
                initNode = node;
            }

            m_CurrentNode = node;
            m_NextNode = m_CurrentNode.GetNextNode();

            MoveToNode();
        }

        /// <summary>
        /// 停止移动的buff
        /// </summary>
        protected virtual void SetAgentStopBuff(buffinfo binfo)
        {
            // updateAgentPos counts this value down in seconds, so a buff whose last value is 2000
            // stops the agent for 2 seconds. A repeated stop buff replaces the remaining time
            // instead of adding to it.
            MoveStopTime = (binfo.last / 1000);
            // The frost particle is started only when the frost flag is not already set.
            if (!isFrost)
            {
                isFrost = true;
                if (FrostParticle != null)
                {
                    FrostParticle.Play();
                }
            }
        }

        public void SetAgentBuffEffect(int buffid)
        {
            buffinfo oBuff = JsonDataCenter.GetBuffFromId(buffid);
            if (oBuff == null)
            {
                return;
            }
            // Only the first entry of buff_func is checked, and only operation 3, the stop buff,
            // has an effect here.
            int operationID = oBuff.buff_func[0];
            if (operationID == 3)
            {
                SetAgentStopBuff(oBuff);
            }
        }

        public override bool isAgent()
        {
            return true;
        }

        /// <summary>
        /// Blocks node movement and tweens Z back toward the lane's starting node. A running
        /// knockback is killed first, so the new one starts from the current position.
        /// </summary>
        public void AgentBeRepelled()
        {
            CanMove = false;
            if (repelTween != null)
            {
                repelTween.Kill();
            }
            Node firstNode = EndlessLevelManager.instance.StartingNodeList[waveLineID];
            // The target is capped at the starting node's Z. At z 20 with a start node at z 25 and
            // a distance of 7, the target is min(25, 27) = 25.
            repelTween = transform.DOMoveZ(Mathf.Min(firstNode.transform.position.z, transform.position.z + repelDistance), repelTime);
            repelTween.onComplete = RepelCompleted;
        }

        private void RepelCompleted()
        {
            CanMove = true;
            repelTween = null;
        }

        #region 木桩的特效
        public void PlayWoodAimEffect()
        {
            if (WoodAimEffect == null)
            {
                return;
            }
            WoodAimEffect.Play();
        }

        public void StopWoodAimEffect()
        {
            if (WoodAimEffect == null)
            {
                return;
            }
            WoodAimEffect.Stop();
            WoodAimEffect.Clear();
        }
        #endregion
        
        public override void Remove()
        {
            //敌人死亡时的动画播放
            GameObject deathGo = Resources.Load<GameObject>("Prefabs/Endless/AgentDeathEffect");
            // The death effect is taken from the pool at the agent's position, and its first
            // child's particle system is played when it has one.
            if (deathGo != null)
            {
                GameObject go = Poolable.TryGetPoolable(deathGo);
                go.transform.position = transform.position;
                ParticleSystem effect = go.transform.GetChild(0).GetComponent<ParticleSystem>();
                if (effect != null)
                {
                   effect.Play();
                }
            }
            
            // Each level manager's count is lowered here, matching the increment in Initialize.
            // The steps below return every status but the death flag (Initialize clears it) to its
            // spawn default before the object goes back to the pool, which is the last step.
            AgentInsManager.instance.removeAgent(this);
            if (EnemyData != null)
            {
                EventCenter.Ins.BroadCast<int>(EventType.AGENT_DIE, EnemyData.point);
            }
            base.Remove();

            if (m_LevelManager)
            {
                m_LevelManager.DecrementNumberOfEnemies();
            }
            else
            {
                endlessLevelManager.DecrementNumberOfEnemies();
            }

            if (m_NavMeshAgent.enabled)
            {
                m_NavMeshAgent.isStopped = true;
            }
            
            m_NavMeshAgent.enabled = false;

            m_CurrentNode = null;
            m_NextNode = null;

            // Raised once per removal, so its value differs between pooled lives of the same
            // object.
            liveID += 1;
            speedSlowRate = 0;
            poisonHurt = 0;
            poisonAttid = 0;
            poisonTimes = 0;
            timeToPoisonHurt = 0;
            isFrost = false;
            bShieldBreak = false;
            
            // Sets the animator back to Move so that a reused agent starts in its walking state.
            ChangeState(AgentActionState.Move);
            configuration.ClearShieldWall();
            StopFrostParticle();

            if (WoodAimCount > 0)
            {
                WoodAimCount = 0;
            }
            StopWoodAimEffect();

            if (MoveStopTime > 0)
            {
                MoveStopTime = 0;
            }

            if (repelTween != null)
            {
                repelTween.Kill();
                repelTween = null;
            }

            // Kills any other tweens on the transform, such as scale tweens, before the object is
            // pooled.
            transform.DOKill();
            
            Poolable.TryPool(gameObject);
        }

        private void StopFrostParticle()
        {
            if (FrostParticle != null)
            {
                FrostParticle.Stop();
            }
        }
        
        /// <summary>
        /// Prepares a spawned or reused agent. The death flag is cleared, health is refilled, the
        /// enemy count is raised, and damage is blocked until the spawn scale tween finishes.
        /// </summary>
        public virtual void Initialize()
        {
            Id = GameUtils.GetId();
            bInDeathAct = false;
            
            ResetPositionData();
            LazyLoad();
            configuration.SetHealth(configuration.maxHealth);
            // Read while the NavMeshAgent is still enabled from Awake or the last Remove; it is
            // disabled on the next line.
            state = isPathBlocked ? State.OnPartialPath : State.OnCompletePath;
            m_NavMeshAgent.enabled = false;
            
            // The LevelManager is used when one exists, otherwise the endless manager. Remove
            // lowers the same counter.
            if (m_LevelManager)
            {
                m_LevelManager.IncrementNumberOfEnemies();
            }
            else
            {
                endlessLevelManager.IncrementNumberOfEnemies();
            }

            // beDamageStart clears this when the spawn sequence ends, and execAgentPosResetAction
            // does nothing until then.
            configuration.bInvincible = true;

            mDefaultScale = transform.localScale;
            // The agent grows from 30% of its current scale back to full size over 0.3 seconds,
            // then beDamageStart runs.
            Sequence seq = DOTween.Sequence();
            float scale = 0.3f;
            transform.localScale = new Vector3(mDefaultScale.x * scale, mDefaultScale.y * scale, mDefaultScale.z * scale);
            Tweener scaleTween = transform.DOScale(mDefaultScale, 0.3f);

            seq.Append(scaleTween);
            seq.AppendCallback(beDamageStart);
            nodeMoveUpdate = false;

            // The walking speed starts at half the NavMeshAgent's configured speed; SetAgentData
            // can override it with a positive value.
            fMoveSpeed = m_NavMeshAgent.speed / 2;
        }

        protected void beDamageStart()
        {
            configuration.bInvincible = false;
        }

        /// <summary>
        /// 设置敌人的位置信息
        /// </summary>
        public void ResetAgentToInitialPos()
        {
            // Does nothing when no start node was recorded. Otherwise it places the agent at a
            // random point in that node's area and restarts the path from there.
            if (!initNode)
            {
                return;
            }
            Vector3 newPos = initNode.GetRandomPointInNodeArea();
            transform.position = newPos;
            ResetPositionData();
            SetNode(initNode, -1);
            AgentInsManager.instance.updateInsMgrPos(opponentAgent);
        }

        /// <summary>
        /// 当出现了偏离，出现了敌人的位置没有被重置
        /// </summary>
        public void execAgentPosResetAction()
        {
            // Agents still in their invincible spawn phase are never reset.
            if (configuration.bInvincible){
                return;
            }

            // Only one AgentResetPosEffect exists at a time, so calls while one is active do
            // nothing.
            if (GetComponent<AgentResetPosEffect>() == null)
            {
                AgentResetPosEffect agentResetPosEffect = gameObject.AddComponent<AgentResetPosEffect>();
                agentResetPosEffect.Initialize(3f, AgentInsManager.instance.posResetFx);
            }
        }
        
        protected void PreProcessZValue()
        {
            if (!m_CurrentNode)
            {
                return;
            }
            Nodes.Node nextNode = m_CurrentNode.GetNextNode();
            if (!nextNode)
            {
                return;
            }
        }

        /// <summary>
        /// Called by updateAgentPos on arrival. Calls naming any node other than the current target
        /// are ignored.
        /// </summary>
        public virtual void MoveToNextNode(Node currentlyEnteredNode)
        {
            if (m_NextNode != currentlyEnteredNode)
            {
                return;
            }
            if (m_NextNode == null)
            {
                Debug.LogError("Cannot find current node");
                return;
            }

            // The entered node is the last in the chain. The current node is cleared before the
            // event and the next node only after it, because HandleDestinationReached passes
            // m_NextNode to the listeners.
            if (m_NextNode.GetNextNode() == null)
            {
                if (m_NavMeshAgent.enabled)
                {
                    m_NavMeshAgent.isStopped = true;
                }
                m_CurrentNode = null;
                
                HandleDestinationReached();

                m_NextNode = null;
            }
            else
            {
                SetNode(m_NextNode, -1);
            }
        }

        /// <summary>
        /// Chooses the movement axis from the source and destination node positions. Both nodes
        /// must be set; otherwise it only logs which one is missing.
        /// </summary>
        public virtual void MoveToNode()
        {
            if (!m_CurrentNode || !m_NextNode){
                if (!m_CurrentNode){
                    Debug.Log("当前的Node值为空.");
                }else{
                    Debug.Log("NextNode的值为空.");
                }
                return;
            }

            m_Destination = m_NextNode;
            m_SrcPosition = m_CurrentNode.transform.position;

            // Equal X means the segment runs along Z. From (0, 5) to (0, 12) in X and Z gives
            // ZPositive, and from (0, 5) to (-3, 5) gives XNegative.
            if (m_Destination.transform.position.x == m_SrcPosition.x)
            {
                if (m_Destination.transform.position.z > m_SrcPosition.z)
                {
                    moveDir = EAgentMovDir.ZPositive;
                }
                else
                {
                    moveDir = EAgentMovDir.ZNegative;
                }
            }
            else
            {
                // When X and Z both differ, the mismatch is logged and the agent moves only along
                // X, reaching the node once its X is passed.
                if (m_Destination.transform.position.z != m_SrcPosition.z)
                {
                    Debug.Log("目标位置和开始位置的Z值不相等:" + m_Destination.transform.position.x + "," + m_Destination.transform.position.z + "," + m_SrcPosition.x + "," + m_SrcPosition.z);
                }

                if (m_Destination.transform.position.x > m_SrcPosition.x)
                {
                    moveDir = EAgentMovDir.XPositive;
                }
                else
                {
                    moveDir = EAgentMovDir.XNegative;
                }
            }
        }

        /// <summary>
        /// Marks the path complete and passes the final node to destinationReached listeners.
        /// </summary>
        public virtual void HandleDestinationReached()
        {
            state = State.PathComplete;
            
            if (destinationReached != null)
            {
                destinationReached(m_NextNode);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            LazyLoad();
            // The NavMeshAgent stays disabled because position is driven directly by
            // updateAgentPos.
            m_NavMeshAgent.enabled = false;
            MoveStopTime = 0;
        }

        /// <summary>
        /// Moves along moveDir toward the destination node and clamps at the node, so no frame
        /// overshoots it.
        /// </summary>
        protected void updateAgentPos(float deltaTime)
        {
            if (!m_CurrentNode || !m_NextNode)
            {
                return;
            }
        
            // The stop timer is counted down with Time.deltaTime. In the frame it runs out, the
            // frost particle stops and movement resumes.
            if (MoveStopTime > 0)
            {
                MoveStopTime -= Time.deltaTime;
                if (MoveStopTime <= 0)
                {
                    StopFrostParticle();
                    MoveStopTime = 0;
                }
                else
                {
                    return;//停止移动
                }
            }
            
            if (fMoveSpeed == 0)
            {
                Debug.Log("当前的移动为零:" + fMoveSpeed);
                return;
            }

            // The slow rate scales the speed: fMoveSpeed 4 with speedSlowRate 0.25 gives 3 units
            // per second. The slow particle follows changes in the rate.
            float curMoveSpeed = fMoveSpeed * (1 - speedSlowRate);
            //特效更新
            if (speedSlowRate > 0 && !isSlowDown)
            {
                isSlowDown = true;
                if (SlowDownParticle != null)
                {
                    SlowDownParticle.Play();
                }
            }
            else if (speedSlowRate == 0 && isSlowDown)
            {
                isSlowDown = false;
                if (SlowDownParticle != null)
                {
                    SlowDownParticle.Stop();
                    SlowDownParticle.Clear();
                }
            }
        
            //开始更新坐标
            Vector3 pos = m_NavMeshAgent.transform.position;
            bool reached = false;
            // Example: at z 9.8 toward z 10, speed 3 and a deltaTime of 0.1 reach 10.1, which is
            // clamped to 10 and counts as arrival.
            if (moveDir == EAgentMovDir.ZPositive)
            {
                pos.z += deltaTime * curMoveSpeed;
                if (pos.z >= m_Destination.transform.position.z)
                {
                    pos.z = m_Destination.transform.position.z;
                    reached = true;
                }
            }
            else if (moveDir == EAgentMovDir.ZNegative)
            {
                pos.z -= deltaTime * curMoveSpeed;
                if (pos.z <= m_Destination.transform.position.z)
                {
                    pos.z = m_Destination.transform.position.z;
                    reached = true;
                }
            }
            else if (moveDir == EAgentMovDir.XPositive)
            {
                pos.x += deltaTime * curMoveSpeed;
                if (pos.x >= m_Destination.transform.position.x)
                {
                    pos.x = m_Destination.transform.position.x;
                    reached = true;
                }
            }
            else if (moveDir == EAgentMovDir.XNegative)
            {
                pos.x -= deltaTime * curMoveSpeed;
                if (pos.x <= m_Destination.transform.position.x)
                {
                    pos.x = m_Destination.transform.position.x;
                    reached = true;
                }
            }
                
            if (reached)
            {
                // On arrival the clamped position is written, so the next segment starts from the
                // node.
                m_NavMeshAgent.transform.position = pos;
                MoveToNextNode(m_NextNode);
            }
            else
            {
                //设置Y值，先不要管有没有容器
                if (!opponentAgent){
                    // Y is pinned to the spawn height only while opponentAgent is false.
                    pos.y = mStartYVal;
                }
                m_NavMeshAgent.transform.position = pos;
            }
        }
        
        /// <summary>
        /// Advances the action state machine when the animation on layer 0 has played once through
        /// (normalized time at least 1).
        /// </summary>
        protected void UpdateAction()
        {
            if (ActionAnimator == null)
            {
                return;
            }
            
            var curInfo = ActionAnimator.GetCurrentAnimatorStateInfo(0);
            switch (ActionState)
            {                  
                // Once the hit reaction finishes, the agent goes back to Move.
                case AgentActionState.GetHit:
                {
                    if (curInfo.normalizedTime >= 1)
                    {
                        ChangeState(AgentActionState.Move);
                    }
                    break;
                }
                // A finished attack removes the agent only if it is dead by then.
                case AgentActionState.Attack:
                {
                    if (curInfo.normalizedTime >= 1)
                    {
                        if (isDead)
                        {
                            AgentInsManager.instance.removeAgent(this);
                            Remove();
                        }
                    }
                    break;
                }
                // A finished death animation removes the agent.
                case AgentActionState.Death:
                {
                    if (curInfo.normalizedTime >= 1)
                    {
                        Remove();
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Setting the same state again does nothing, so the animator parameter is not written
        /// again.
        /// </summary>
        private void ChangeState(AgentActionState state)
        {
            if (state == ActionState){
                return;
            }
            
            ActionState = state;
            if (ActionAnimator != null){
                // The animator parameter receives the enum's integer value, so the animator's
                // transitions depend on the order of AgentActionState.
                ActionAnimator.SetInteger(actionStateParam, (int)state);
            }
        }
        
        /// <summary>
        /// The action state and shield wall update before the death and movement checks, so they
        /// still run while dying or during a knockback.
        /// </summary>
        protected virtual void LateUpdate()
        {
            UpdateAction();

            HandleShieldWall();
            
            if (bInDeathAct){
                return;
            }
            
            if (!CanMove){
                return;
            }
            
            // Each frame the movement target is the next node, so it follows ChangeNextNode when a
            // lane's base switches.
            m_Destination = m_NextNode;

            updateAgentPos(Time.deltaTime);
            
            m_DisToDestination = GetDisToDestination();

            // Poison ticks only while it has remaining ticks and positive damage.
            if (poisonTimes > 0 && poisonHurt > 0){
                updatePoison(Time.deltaTime);
            }
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// A shield is removed once its health is about zero. A shield with a positive effective
        /// time also counts down its remaining time and is removed when that runs out; a zero
        /// effective time means it lasts until its health is gone.
        /// </summary>
        protected void HandleShieldWall()
        {
            if (configuration.IsExistShieldWall)
            {
                if (configuration.ShieldWallCurrentHealth <= 0.00001f)
                {
                    configuration.IsExistShieldWall = false;
                    return;
                }
                
                if (configuration.ShieldWallEffectiveTime > 0.00001f)
                {
                    if (configuration.ShieldWallRemainTime <= 0.00001f)
                    {
                        configuration.IsExistShieldWall = false;
                        return;
                    }
                    configuration.ShieldWallRemainTime -= Time.deltaTime;
                }
            }
        }

        protected void restrictAgentPos()
        {
        }

        /// <summary>
        /// The base version moves nothing and reports true.
        /// </summary>
        protected virtual bool NavigateTo(Vector3 nextPoint)
        {
            return true;
        }

        /// <summary>
        /// Hop count times NODE_DIS plus the straight distance to the next node. With nodes A, B, C
        /// left and A next, A and B each have a successor, so this gives 2000 plus the distance to
        /// A. It returns 0 when no node is current.
        /// </summary>
        protected float GetDisToDestination()
        {
            if (!m_CurrentNode){
                return 0;
            }

            float dis = 0f;

            Node firstNode = m_CurrentNode.GetNextNode();
            
            for (Node node = firstNode;node.GetNextNode() != null;node = node.GetNextNode()){
                dis += NODE_DIS;
            }

            Vector3 nowCenterPos = this.position;
            // Uses the spawn height so a change in Y does not change the measured distance.
            nowCenterPos.y = mStartYVal;
            dis += Vector3.Distance(nowCenterPos, m_Destination.transform.position);
            return dis;
        }

        /// <summary>
        /// Components are fetched once, the first time the NavMeshAgent is missing, and
        /// originalMovementSpeed is recorded then. Awake and Initialize both call this.
        /// </summary>
        protected virtual void LazyLoad()
        {
            if (m_NavMeshAgent == null)
            {                
                m_NavMeshAgent = GetComponent<NavMeshAgent>();
                mLootDrop = GetComponent<Economy.LootDrop>();
                
                originalMovementSpeed = m_NavMeshAgent.speed;
            }
                
            // Each manager singleton is fetched whenever its reference is still missing.
            if (m_LevelManager == null)
            {
                m_LevelManager = LevelManager.instance;
            }

            if (!endlessLevelManager)
            {
                endlessLevelManager = EndlessLevelManager.instance;
            }
        }

        public void PlayOnHit()
        {
            ChangeState(AgentActionState.GetHit);
        }

        /// <summary>
        /// Restarts the GetHit clip from frame zero even when already in GetHit. Update(0) applies
        /// the restart at once without advancing time.
        /// </summary>
        public void PlayOnHitImmediately()
        {
            ChangeState(AgentActionState.GetHit);
            if (ActionAnimator){
                ActionAnimator.Play("GetHit", 0, 0.0f);
                ActionAnimator.Update(0);
            }
        }

        public void PlayFireSkillHit()
        {
            if (FireSkillParticle != null)
            {
                FireSkillParticle.Play();
            }
        }

        /// <summary>
        /// Plays the tower attack sound and switches to Attack. UpdateAction then removes the agent
        /// after the attack clip if it has died.
        /// </summary>
        public void PlayAttack()
        {
            AudioSourceManager.Ins.Play(AudioEnum.AttackTower);
            ChangeState(AgentActionState.Attack);
        }

        public override void PlayDeath()
        {
            // This guard stops a second call from paying the reward twice. Initialize clears the
            // flag, so a pooled agent can die again.
            if (bInDeathAct)
                return;
            
            //如果中毒了，先停止中毒效果
            if (isPoison)
            {
                // Poison visuals are stopped, and the end particle plays only when the poison
                // particle exists.
                isPoison = false;
                if (PoisonParticle != null)
                {
                    PoisonParticle.Stop();
                    PoisonParticle.Clear();

                    if (PoisonEndParticle != null)
                    {
                        PoisonEndParticle.Play();
                    }
                }                
            }
            if (isSlowDown)
            {
                isSlowDown = false;
                if (SlowDownParticle != null)
                {
                    SlowDownParticle.Stop();
                    SlowDownParticle.Clear();
                }
            }

            bInDeathAct = true;
            
            // The energy reward is broadcast only for agents with enemy data and only while the
            // endless UI is not in GameOver.
            if (EnemyData != null && EndlessGameUI.instance.state != EndlessGameUI.State.GameOver)
            {
                EventCenter.Ins.BroadCast<int>(EventType.ENERGY_CHANGE, EnemyData.energy);
            }
            Remove();
        }

        /// <summary>
        /// Drops to OnPartialPath when the NavMeshAgent reports a partial path.
        /// </summary>
        protected virtual void OnCompletePathUpdate()
        {
            if (isPathBlocked)
            {
                state = State.OnPartialPath;
            }
        }

        /// <summary>
        /// Path states: OnCompletePath and OnPartialPath are set from the NavMeshAgent's path
        /// status, and PathComplete is set when the last node is reached.
        /// </summary>
        public enum State
        {
            OnCompletePath,
            OnPartialPath,
            Attacking,
            PushingThrough,
            PathComplete
        }
    }
}
