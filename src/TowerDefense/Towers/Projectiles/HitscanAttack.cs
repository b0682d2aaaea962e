using ActionGameFramework.Health;
using Core.Utilities;
using TowerDefense.Affectors;
using UnityEngine;

namespace TowerDefense.Towers.Projectiles
{
    /// <summary>
    /// An attack that hits the moment it is fired (a beam or a strike), on an object with a
    /// BallisticAttack and a Damager. It stays, facing its target, for the time it is given and then
    /// goes back to its pool.
    /// </summary>
    public class HitscanAttack : MonoBehaviour
    {
        /// <summary>
        /// The firing tower's bonus from a LightTower, 0.1 for +10% damage.
        /// </summary>
        public float attackRise;

        private float m_KeepTime;
        private bool m_Kept;

        public void AttackEnemy(Vector3 launchPoint, Targetable enemy, float keepTime)
        {
            BallisticAttack attack = GetComponent<BallisticAttack>();
            Damager damager = GetComponent<Damager>();
            if (AttackAffector.launchingTower != null && attack != null)
            {
                attack.TowerPtr = AttackAffector.launchingTower;
            }
            transform.position = launchPoint;
            transform.LookAt(enemy.position);
            if (attack != null && damager != null && !enemy.isDead)
            {
                attack.attackRise = attackRise;
                damager.damageMulti *= 1f + attackRise;
                attack.DealDamage(enemy, attack.attributeId, damager.IsEnhancedBullet);
                damager.damageMulti = 1f;
            }
            if (keepTime <= 0)
            {
                m_Kept = false;
                Poolable.TryPool(gameObject);
                return;
            }
            m_KeepTime = keepTime;
            m_Kept = true;
        }

        private void Update()
        {
            if (!m_Kept)
            {
                return;
            }
            m_KeepTime -= Time.deltaTime;
            if (m_KeepTime <= 0)
            {
                m_Kept = false;
                Poolable.TryPool(gameObject);
            }
        }
    }
}
