using System;
using UnityEngine;

namespace Core.Health
{
    /// <summary>
    /// The health of a DamageableBehaviour (its configuration): maximum, starting and current
    /// health, invincibility, and the boss's shield wall, which takes damage before the health.
    /// A value type, so a cloned or pooled object never shares its health with another.
    /// </summary>
    [Serializable]
    public struct Damageable
    {
        public float maxHealth;

        public float startingHealth;

        /// <summary>
        /// While true every hit is ignored (the agent's grow-in at spawn).
        /// </summary>
        public bool bInvincible;

        public bool IsExistShieldWall;

        public float ShieldWallCurrentHealth;

        /// <summary>
        /// Seconds the shield lasts; 0 means it lasts until its health is used up.
        /// </summary>
        public float ShieldWallEffectiveTime;

        public float ShieldWallRemainTime;

        public float currentHealth { get; private set; }

        public float normalisedHealth
        {
            get { return maxHealth > 0 ? currentHealth / maxHealth : 0; }
        }

        public bool isDead
        {
            get { return currentHealth <= 0; }
        }

        /// <summary>
        /// Back to the starting health.
        /// </summary>
        public void Init()
        {
            currentHealth = startingHealth;
        }

        public void SetMaxHealth(float health)
        {
            maxHealth = health;
        }

        public void SetHealth(float health)
        {
            currentHealth = health;
        }

        /// <summary>
        /// Returns false when the hit is ignored (dead or invincible). A shield wall absorbs
        /// the damage first; the rest comes off the health, which stops at 0.
        /// </summary>
        public bool TakeDamage(float damage)
        {
            if (isDead || bInvincible)
            {
                return false;
            }

            if (IsExistShieldWall)
            {
                float absorbed = Mathf.Min(ShieldWallCurrentHealth, damage);
                ShieldWallCurrentHealth -= absorbed;
                damage -= absorbed;
            }

            currentHealth = Mathf.Max(0, currentHealth - damage);
            return true;
        }

        /// <summary>
        /// A new shield replaces the old one. effectiveTime is in seconds, 0 for no time limit.
        /// </summary>
        public void AddShieldWall(float hp, float effectiveTime)
        {
            IsExistShieldWall = true;
            ShieldWallCurrentHealth = hp;
            ShieldWallEffectiveTime = effectiveTime;
            ShieldWallRemainTime = effectiveTime;
        }

        public void ClearShieldWall()
        {
            IsExistShieldWall = false;
            ShieldWallCurrentHealth = 0;
            ShieldWallEffectiveTime = 0;
            ShieldWallRemainTime = 0;
        }
    }
}
