using ActionGameFramework.Health;
using Core.Utilities;
using TowerDefense.Affectors;
using TowerDefense.Towers.Projectiles;
using UnityEngine;

namespace ActionGameFramework.Projectiles
{
    /// <summary>
    /// A shot that flies straight at its target, turning after it as it moves, on an object with a
    /// BallisticAttack and a Damager. It starts at startSpeed and speeds up by acceleration. It hits
    /// on reaching the target; if the target dies first, it flies on to where the target was and
    /// goes back to its pool there.
    /// </summary>
    public class HomingLinearProjectile : MonoBehaviour
    {
        public float startSpeed = 20f;

        /// <summary>
        /// Units a second the speed grows each second.
        /// </summary>
        public float acceleration;

        /// <summary>
        /// Closer than this to its target, the shot hits.
        /// </summary>
        public float hitDistance = 0.5f;

        private Targetable m_Target;
        private int m_TargetLiveID;
        private Vector3 m_AimPoint;
        private float m_Speed;
        private bool m_Flying;

        public void SetHomingTarget(Targetable target)
        {
            m_Target = target;
            m_TargetLiveID = target != null ? target.liveID : 0;
        }

        public void FireAtPoint(Vector3 startPoint, Vector3 targetPoint)
        {
            BallisticAttack attack = GetComponent<BallisticAttack>();
            if (AttackAffector.launchingTower != null && attack != null)
            {
                attack.TowerPtr = AttackAffector.launchingTower;
            }
            transform.position = startPoint;
            transform.LookAt(targetPoint);
            m_AimPoint = targetPoint;
            m_Speed = startSpeed;
            m_Flying = true;
        }

        private void Update()
        {
            if (!m_Flying)
            {
                return;
            }
            float deltaTime = Time.deltaTime;
            m_Speed += acceleration * deltaTime;
            // A pooled target that came back as another monster is no longer this shot's.
            bool targetAlive = m_Target != null && !m_Target.isDead && m_Target.liveID == m_TargetLiveID;
            if (targetAlive)
            {
                m_AimPoint = m_Target.position;
            }
            Vector3 toAim = m_AimPoint - transform.position;
            float step = m_Speed * deltaTime;
            if (toAim.magnitude > Mathf.Max(step, hitDistance))
            {
                transform.position += toAim.normalized * step;
                transform.LookAt(m_AimPoint);
                return;
            }
            transform.position = m_AimPoint;
            m_Flying = false;
            if (targetAlive)
            {
                Hit(m_Target);
            }
            Poolable.TryPool(gameObject);
        }

        private void OnDisable()
        {
            m_Flying = false;
        }

        private void Hit(Targetable enemy)
        {
            BallisticAttack attack = GetComponent<BallisticAttack>();
            Damager damager = GetComponent<Damager>();
            if (attack == null || damager == null)
            {
                return;
            }
            float rise = attack.TowerPtr != null ? attack.TowerPtr.attackRise : 0f;
            attack.attackRise = rise;
            damager.damageMulti *= 1f + rise;
            attack.DealDamage(enemy, attack.attributeId, damager.IsEnhancedBullet);
            damager.damageMulti = 1f;
        }
    }
}
