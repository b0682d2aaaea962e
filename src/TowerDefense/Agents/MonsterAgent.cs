using UnityEngine;
using Core.Health;
using TeldeVio;

namespace TowerDefense.Agents
{
    /// <summary>
    /// The ordinary monster a lane spawns. It walks its lane to the end node, where it attacks
    /// the base and takes a heart. Every hit it takes counts for the combo, and the health it
    /// loses comes off the boss bar.
    /// </summary>
    public class MonsterAgent : Agent
    {
        protected override void PathUpdate()
        {
        }

        protected override void OnPartialPathUpdate()
        {
        }

        public override void TakeDamage(float damageValue, Vector3 damagePoint, IAlignmentProvider alignment)
        {
            bool canBeHit = !isDead && !configuration.bInvincible;
            float healthBefore = configuration.currentHealth;
            base.TakeDamage(damageValue, damagePoint, alignment);
            if (!canBeHit)
            {
                return;
            }

            EventCenter.Ins.BroadCast(39);
            float healthLost = healthBefore - configuration.currentHealth;
            if (healthLost > 0)
            {
                EventCenter.Ins.BroadCast<float>(EventID.COLLISION_HIT_BASE, healthLost);
            }
        }

        /// <summary>
        /// At the base: the monster is spent (dead, so towers leave it), plays its attack and
        /// takes one heart. The end of the attack clip removes it; without an animator it goes
        /// at once.
        /// </summary>
        public override void HandleDestinationReached()
        {
            base.HandleDestinationReached();
            configuration.SetHealth(0);
            PlayAttack();
            EventCenter.Ins.BroadCast<int>(TeldeVio.EventType.EndlessEnemyReachedEndOfPath, 1);
            if (ActionAnimator == null)
            {
                Remove();
            }
        }
    }
}
