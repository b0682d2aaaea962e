using System;
using UnityEngine;

namespace Core.Health
{
    /// <summary>
    /// A scene object with health (configuration) that can be hurt, killed and removed.
    /// </summary>
    public class DamageableBehaviour : MonoBehaviour
    {
        public Damageable configuration;

        /// <summary>
        /// Raised when a hit takes the last of the health, before PlayDeath.
        /// </summary>
        public event Action<DamageableBehaviour> died;

        /// <summary>
        /// Raised by Remove.
        /// </summary>
        public event Action<DamageableBehaviour> removed;

        public bool isDead
        {
            get { return configuration.isDead; }
        }

        public virtual Vector3 position
        {
            get { return transform.position; }
        }

        protected virtual void Awake()
        {
            configuration.Init();
        }

        /// <summary>
        /// Hits on a dead or invincible object are ignored. A hit that kills raises died and
        /// then calls PlayDeath.
        /// </summary>
        public virtual void TakeDamage(float damageValue, Vector3 damagePoint, IAlignmentProvider alignment)
        {
            if (!configuration.TakeDamage(damageValue))
            {
                return;
            }

            if (configuration.isDead)
            {
                if (died != null)
                {
                    died(this);
                }
                PlayDeath();
            }
        }

        public virtual void PlayDeath()
        {
            Remove();
        }

        /// <summary>
        /// Zero health, so anything still holding this object sees it as dead, then raises
        /// removed.
        /// </summary>
        public virtual void Remove()
        {
            configuration.SetHealth(0);
            if (removed != null)
            {
                removed(this);
            }
        }
    }
}
