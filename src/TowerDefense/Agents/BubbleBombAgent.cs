using UnityEngine;
using TeldeVio;

namespace TowerDefense.Agents
{
    /// <summary>
    /// A bubble bomb of the boss's bubble-bomb skill, which moves it, counts its hits and
    /// recycles it. It takes no damage and does not count as an enemy of the round.
    /// </summary>
    public class BubbleBombAgent : Agent
    {
        /// <summary>
        /// Floating while it lives.
        /// </summary>
        public ParticleSystem NormalEffect;

        /// <summary>
        /// Played when it is destroyed or reaches the base.
        /// </summary>
        public ParticleSystem ExplodeEffect;

        protected override void PathUpdate()
        {
        }

        protected override void OnPartialPathUpdate()
        {
        }

        /// <summary>
        /// Health 1 only keeps it alive for the skills that pass over dead agents; the enemy
        /// count and the spawn grow-in are left out.
        /// </summary>
        public override void Initialize()
        {
            LazyLoad();
            ResetPositionData();
            m_NavMeshAgent.enabled = false;
            configuration.SetMaxHealth(1);
            configuration.SetHealth(1);
        }

        /// <summary>
        /// Ready to float again after being stunned or recycled.
        /// </summary>
        public void Reset()
        {
            CanMove = true;
        }

        /// <summary>
        /// The skill moves it: only the animation and the shield timers run here.
        /// </summary>
        protected override void LateUpdate()
        {
            UpdateAction();
            HandleShieldWall();
        }

        /// <summary>
        /// Killing a bomb is its skill's kill: it explodes and leaves the agent lists.
        /// </summary>
        public override void PlayDeath()
        {
            EventCenter.Ins.BroadCast<int>(EventDefine.FireSkillKillBubbleBomb, Id);
            AgentInsManager.instance.removeAgent(this);
        }

        /// <summary>
        /// Seconds the explosion plays.
        /// </summary>
        public float GetExplodeTime()
        {
            if (ExplodeEffect == null)
            {
                return 0;
            }
            return ExplodeEffect.main.duration;
        }

        public void PlayNormalEffect()
        {
            if (NormalEffect != null)
            {
                NormalEffect.Play();
            }
        }

        public void StopNormalEffect()
        {
            if (NormalEffect != null)
            {
                NormalEffect.Stop();
                NormalEffect.Clear();
            }
        }

        public void PlayExplodeEffect()
        {
            if (ExplodeEffect != null)
            {
                ExplodeEffect.Play();
            }
        }

        public void StopExplodeEffect()
        {
            if (ExplodeEffect != null)
            {
                ExplodeEffect.Stop();
                ExplodeEffect.Clear();
            }
        }
    }
}
