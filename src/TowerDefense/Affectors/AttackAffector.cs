using System.Collections.Generic;
using ActionGameFramework.Health;
using TeldeVio;
using TowerDefense.Agents;
using TowerDefense.Targetting;
using TowerDefense.Towers;
using TowerDefense.Towers.TowerLaunchers;
using UnityEngine;

namespace TowerDefense.Affectors
{
    /// <summary>
    /// A tower level's attack, on the object that also holds its Launcher. While the tower stands in
    /// an attack row and may attack, it fires at the monsters of its lane (its grid column), nearest
    /// to their goal first, every 1 / FireRate seconds: the launcher sends copies of `projectile`
    /// from `projectilePoints`. A tower with a chargeTime charges that long before each shot (a wood
    /// tower aims at its target meanwhile); in the tutorial a full fire tower says so. With a
    /// fireAnimator, a shot plays its "Attack" state, whose animation event (TowerFireTrigger.OnFire)
    /// calls FireProjectile; without one, the shot fires at once. Components without a Tower above
    /// them (an agent's) do nothing.
    /// </summary>
    public class AttackAffector : MonoBehaviour
    {
        private const int FireGemId = 101;
        private const int WoodGemId = 109;
        private const string FireStateName = "Attack";

        /// <summary>
        /// The tower whose shot is being launched; the launched copies take it as their TowerPtr.
        /// </summary>
        internal static Tower launchingTower;

        /// <summary>
        /// The attack prefab (a Poolable with Damager, BallisticAttack and a HitscanAttack,
        /// BallisticProjectile or HomingLinearProjectile).
        /// </summary>
        public GameObject projectile;

        public Transform[] projectilePoints;

        /// <summary>
        /// Shots a second before buffs.
        /// </summary>
        public float fireRate = 1f;

        /// <summary>
        /// Monsters one shot fires at.
        /// </summary>
        public int maxAttack = 1;

        /// <summary>
        /// Seconds of charging before each shot; 0 for none.
        /// </summary>
        public float chargeTime;

        public Animator fireAnimator;

        private readonly List<Targetable> m_Targets = new List<Targetable>();
        private Tower m_Tower;
        private bool m_TowerSearched;
        private Launcher m_Launcher;
        private float m_Cooldown;
        private float m_Charged;
        private bool m_ChargeFull;
        private Agent m_AimTarget;
        private int m_AimLiveID;

        /// <summary>
        /// Shots a second, after the attack-CD buffs of the tower's gem.
        /// </summary>
        public float FireRate
        {
            get
            {
                float interval = AttackInterval();
                return interval > 0 ? 1f / interval : 0f;
            }
        }

        /// <summary>
        /// Launches one shot at the current targets of the tower's lane.
        /// </summary>
        public void FireProjectile()
        {
            Tower tower = GetTower();
            if (m_Launcher == null)
            {
                m_Launcher = GetComponent<Launcher>();
            }
            CollectTargets(tower, Mathf.Max(1, maxAttack));
            if (m_Targets.Count == 0)
            {
                return;
            }
            launchingTower = tower;
            if (maxAttack > 1)
            {
                m_Launcher.Launch(m_Targets, projectile, projectilePoints, maxAttack);
            }
            else
            {
                m_Launcher.Launch(m_Targets[0], projectile, projectilePoints);
            }
            launchingTower = null;
        }

        private void Update()
        {
            Tower tower = GetTower();
            if (tower == null)
            {
                return;
            }
            // Not placed (a drag's copy) or waiting in the wait-buy rows.
            if (tower.placementArea == null || !tower.bInAttackMode)
            {
                ResetCharge(tower);
                return;
            }
            // A held battle freezes the attack where it is.
            if (!MayAttack(tower))
            {
                return;
            }
            if (m_Cooldown > 0)
            {
                m_Cooldown -= Time.deltaTime;
            }

            CollectTargets(tower, 1);
            Targetable target = m_Targets.Count > 0 ? m_Targets[0] : null;
            if (chargeTime > 0 && !m_ChargeFull)
            {
                // The charge starts after the cooldown and runs with or without a target; a full
                // charge waits for one.
                if (m_Cooldown > 0)
                {
                    return;
                }
                tower.IsWoodCharge = true;
                if (target != null)
                {
                    Aim(tower, target);
                }
                else
                {
                    StopAim();
                }
                m_Charged += Time.deltaTime;
                if (m_Charged < ChargeDuration(tower))
                {
                    return;
                }
                m_ChargeFull = true;
                tower.IsWoodCharge = false;
                StopAim();
                if (GameConfig.IsNewbie && tower.attributeId == FireGemId)
                {
                    EventCenter.Ins.BroadCast((int)EventCenterEnum.火塔充能满了);
                }
                // The tutorial holds the battle when the charge is full; the shot waits for it.
                if (!MayAttack(tower))
                {
                    return;
                }
            }
            if (target == null || m_Cooldown > 0)
            {
                return;
            }

            m_Charged = 0;
            m_ChargeFull = false;
            m_Cooldown = AttackInterval();
            if (fireAnimator != null && fireAnimator.gameObject.activeInHierarchy)
            {
                fireAnimator.Play(FireStateName, 0, 0f);
            }
            else
            {
                FireProjectile();
            }
        }

        private void OnDisable()
        {
            ResetCharge(m_Tower);
        }

        private Tower GetTower()
        {
            if (!m_TowerSearched)
            {
                m_Tower = GetComponentInParent<Tower>();
                m_TowerSearched = true;
            }
            return m_Tower;
        }

        private static bool MayAttack(Tower tower)
        {
            return tower.CanAttack && Targetter.bSearchTarget && AgentInsManager.instanceExists
                && (!EndlessUIStart.instanceExists || EndlessUIStart.instance.IsGameRunning);
        }

        /// <summary>
        /// The live monsters of the tower's lane, nearest to their goal first, at most `count`.
        /// </summary>
        private void CollectTargets(Tower tower, int count)
        {
            m_Targets.Clear();
            if (!AgentInsManager.instanceExists)
            {
                return;
            }
            WaveLineAgentInsMgr[] lanes = tower.opponentSide
                ? AgentInsManager.instance.getOppoWaveLineList()
                : AgentInsManager.instance.GetWaveLineList();
            int lane = tower.gridPosition.x;
            // Sorts the lane's list, nearest to the goal first.
            lanes[lane].getMinDisAgent();
            List<Agent> agents = lanes[lane].listAgent;
            for (int i = 0; i < agents.Count && m_Targets.Count < count; i++)
            {
                if (agents[i] != null && !agents[i].isDead)
                {
                    m_Targets.Add(agents[i]);
                }
            }
        }

        private float AttackInterval()
        {
            if (fireRate <= 0)
            {
                return 0f;
            }
            float interval = 1f / fireRate;
            Tower tower = GetTower();
            DecreaseTowerAttackCD buff = GetBuff(EndlessBuffEffectType.DecreaseTowerAttackCD) as DecreaseTowerAttackCD;
            if (buff != null && tower != null)
            {
                interval = buff.GetDecreaseCD(tower.attributeId, interval);
            }
            return interval;
        }

        /// <summary>
        /// chargeTime, shortened for a wood tower by the wood-charge buffs, and sped up by the
        /// charge-speed buffs of the tower's gem (buff_effect[1] 0.5 is 50% faster).
        /// </summary>
        private float ChargeDuration(Tower tower)
        {
            float time = chargeTime;
            if (tower.attributeId == WoodGemId)
            {
                DecreaseWoodChargeTime wood = GetBuff(EndlessBuffEffectType.DecreaseWoodChargeTime) as DecreaseWoodChargeTime;
                if (wood != null)
                {
                    time = wood.GetWoodChargeTime(time);
                }
            }
            FireRateAdd speed = GetBuff(EndlessBuffEffectType.FireRateAdd) as FireRateAdd;
            if (speed != null)
            {
                time /= 1f + speed.GetFireSpeedAdd(tower.attributeId);
            }
            return time;
        }

        private static EndlessBuff GetBuff(EndlessBuffEffectType type)
        {
            if (!TeldeVio.EndlessBuffManager.instanceExists)
            {
                return null;
            }
            return TeldeVio.EndlessBuffManager.instance.GetBuffInstanceByType(type);
        }

        /// <summary>
        /// A charging wood tower shows its aim on its target.
        /// </summary>
        private void Aim(Tower tower, Targetable target)
        {
            Agent agent = target as Agent;
            if (tower.attributeId != WoodGemId || agent == null)
            {
                return;
            }
            if (agent == m_AimTarget && agent.liveID == m_AimLiveID)
            {
                return;
            }
            StopAim();
            m_AimTarget = agent;
            m_AimLiveID = agent.liveID;
            agent.WoodAimCount++;
            agent.PlayWoodAimEffect();
        }

        private void StopAim()
        {
            if (m_AimTarget == null)
            {
                return;
            }
            // A pooled agent that came back as another monster has already dropped its aims.
            if (m_AimTarget.liveID == m_AimLiveID && m_AimTarget.WoodAimCount > 0)
            {
                m_AimTarget.WoodAimCount--;
                if (m_AimTarget.WoodAimCount == 0)
                {
                    m_AimTarget.StopWoodAimEffect();
                }
            }
            m_AimTarget = null;
        }

        private void ResetCharge(Tower tower)
        {
            m_Charged = 0;
            m_ChargeFull = false;
            StopAim();
            if (tower != null)
            {
                tower.IsWoodCharge = false;
            }
        }
    }
}
