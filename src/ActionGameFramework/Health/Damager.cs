using UnityEngine;
using Core.Health;

namespace ActionGameFramework.Health
{
    /// <summary>
    /// The damage a projectile or attack carries. The in-scene upgrade and the multiplier are
    /// copied onto each pooled shot by the launcher.
    /// </summary>
    public class Damager : MonoBehaviour
    {
        /// <summary>
        /// Base damage of one hit.
        /// </summary>
        public float damage;

        /// <summary>
        /// Damage added by the tower's in-scene upgrades.
        /// </summary>
        public float inSceneUpGradeDamage;

        /// <summary>
        /// Multiplies one shot; the launcher puts it back to 1 after using it.
        /// </summary>
        public float damageMulti = 1;

        public int doubleHit;

        /// <summary>
        /// An enhanced bullet pushes the agent it hits back along its lane.
        /// </summary>
        public bool IsEnhancedBullet;

        public IAlignmentProvider alignmentProvider { get; protected set; }

        public float finalDamage
        {
            get { return (damage + inSceneUpGradeDamage) * damageMulti; }
        }
    }
}
