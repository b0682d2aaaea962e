using UnityEngine;
using Core.Health;

namespace ActionGameFramework.Health
{
    /// <summary>
    /// Something towers can aim at: its position and speed, and the state of the effects
    /// towers put on it (slow, frost stop, poison, shield break) with their particles and tint.
    /// </summary>
    public class Targetable : DamageableBehaviour
    {
        /// <summary>
        /// The slow rates of repeated hits add up to at most this, so a slowed agent keeps
        /// moving.
        /// </summary>
        protected const float MaxSpeedSlowRate = 0.6f;

        /// <summary>
        /// Seconds between two poison hurts.
        /// </summary>
        protected const float PoisonHurtInterval = 1f;

        public bool opponentAgent;

        public bool bBoss;

        /// <summary>
        /// Raised each time the object goes back to the pool, so holders can tell a reused
        /// object from the one they hit.
        /// </summary>
        public int liveID;

        /// <summary>
        /// Set by a shield-break hit: the next hit clears any shield wall first.
        /// </summary>
        public bool bShieldBreak;

        public bool bInPoison;

        public ParticleSystem SlowDownParticle;
        public ParticleSystem FrostParticle;
        public ParticleSystem PoisonParticle;
        public ParticleSystem PoisonEndParticle;
        public ParticleSystem FireSkillParticle;

        /// <summary>
        /// Fraction of the speed taken away: 0.3 leaves 70 percent.
        /// </summary>
        protected float speedSlowRate;
        protected bool isSlowDown;
        protected bool isFrost;

        protected bool isPoison;
        protected float poisonHurt;
        protected int poisonAttid;
        protected int poisonTimes;
        protected float timeToPoisonHurt;

        protected Vector3 m_CurrentPosition;
        protected Vector3 m_PreviousPosition;

        private Color m_MatColor = Color.white;

        public float healthVal
        {
            get { return configuration.currentHealth; }
        }

        /// <summary>
        /// Movement over the last frame.
        /// </summary>
        public virtual Vector3 velocity
        {
            get
            {
                if (Time.deltaTime <= 0)
                {
                    return Vector3.zero;
                }
                return (m_CurrentPosition - m_PreviousPosition) / Time.deltaTime;
            }
        }

        public virtual bool isAgent()
        {
            return false;
        }

        protected override void Awake()
        {
            base.Awake();
            ResetPositionData();
        }

        private void Update()
        {
            m_PreviousPosition = m_CurrentPosition;
            m_CurrentPosition = position;
        }

        /// <summary>
        /// After a jump to a new place: the movement starts again from here.
        /// </summary>
        public void ResetPositionData()
        {
            m_CurrentPosition = position;
            m_PreviousPosition = position;
        }

        public override void TakeDamage(float damageValue, Vector3 damagePoint, IAlignmentProvider alignment)
        {
            if (bShieldBreak && configuration.IsExistShieldWall)
            {
                configuration.ClearShieldWall();
            }
            base.TakeDamage(damageValue, damagePoint, alignment);
        }

        public void addSpeedSlowRate(float rate)
        {
            speedSlowRate = Mathf.Min(speedSlowRate + rate, MaxSpeedSlowRate);
        }

        /// <summary>
        /// Tints every renderer of the model. The same colour again is skipped unless forced.
        /// </summary>
        public void SetTargetableMatColor(Color color, bool force = false)
        {
            if (!force && color == m_MatColor)
            {
                return;
            }
            m_MatColor = color;
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.color = color;
            }
        }

        /// <summary>
        /// Hurts poisonHurt every PoisonHurtInterval seconds, poisonTimes times, with the poison
        /// particle playing until the last hurt.
        /// </summary>
        public void updatePoison(float deltaTime)
        {
            if (!isPoison)
            {
                isPoison = true;
                bInPoison = true;
                if (PoisonParticle != null)
                {
                    PoisonParticle.Play();
                }
            }

            timeToPoisonHurt -= deltaTime;
            if (timeToPoisonHurt > 0)
            {
                return;
            }
            timeToPoisonHurt = PoisonHurtInterval;

            poisonTimes--;
            if (poisonTimes <= 0)
            {
                isPoison = false;
                bInPoison = false;
                if (PoisonParticle != null)
                {
                    PoisonParticle.Stop();
                }
                if (PoisonEndParticle != null)
                {
                    PoisonEndParticle.Play();
                }
            }

            TakeDamage(poisonHurt, position, null);
        }
    }
}
