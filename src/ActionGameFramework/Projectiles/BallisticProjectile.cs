/*
 * Flies a pooled shell along an arc from a start to a target point and damages at most one monster
 * where it lands. FireAtPoint sets the start, the target and the flight time, and records the
 * launching tower on the BallisticAttack. Update then moves the shell each frame until the flight
 * time is used up, and calls Land. Land picks the monster with FindHit, raises the Damager's
 * multiplier by the tower's attackRise for that one hit, and returns the object to its pool
 * whether or not anything was hit.
 */
using System.Collections.Generic;
using ActionGameFramework.Health;
using Core.Utilities;
using TowerDefense.Affectors;
using TowerDefense.Agents;
using TowerDefense.Towers.Projectiles;
using UnityEngine;

namespace ActionGameFramework.Projectiles
{
    /// <summary>
    /// A shell thrown in an arc at a point, on an object with a BallisticAttack and a Damager. Where
    /// it lands it hits the live monster nearest the point within hitRadius (measured flat), then
    /// goes back to its pool.
    /// </summary>
    public class BallisticProjectile : MonoBehaviour
    {
        /// <summary>
        /// Speed along the straight line from start to point, units a second.
        /// </summary>
        public float speed = 20f;

        /// <summary>
        /// How high the arc rises above that line at its middle.
        /// </summary>
        public float arcHeight = 3f;

        /// <summary>
        /// Measured flat from the landing point; the nearest monster inside it takes the hit.
        /// </summary>
        public float hitRadius = 2f;

        private Vector3 m_Start;
        private Vector3 m_Target;
        private float m_FlightTime;
        private float m_Time;
        private bool m_Flying;

        /// <summary>
        /// Until this is called, m_Flying stays false and Update does nothing. A speed of zero or
        /// less gives a flight time of 0, so the shell lands on the next Update.
        /// </summary>
        public void FireAtPoint(Vector3 startPoint, Vector3 targetPoint)
        {
            BallisticAttack attack = GetComponent<BallisticAttack>();
            if (AttackAffector.launchingTower != null && attack != null)
            {
                attack.TowerPtr = AttackAffector.launchingTower;
            }
            m_Start = startPoint;
            m_Target = targetPoint;
            m_Time = 0;
            m_FlightTime = speed > 0 ? Vector3.Distance(startPoint, targetPoint) / speed : 0;
            transform.position = startPoint;
            m_Flying = true;
        }

        private void Update()
        {
            if (!m_Flying)
            {
                return;
            }
            m_Time += Time.deltaTime;
            float t = m_FlightTime > 0 ? Mathf.Clamp01(m_Time / m_FlightTime) : 1f;
            Vector3 position = Vector3.Lerp(m_Start, m_Target, t);
            // Adds a hump that is 0 at both ends and peaks in the middle: at t = 0.5, 4 * 0.5 *
            // 0.5 = 1, so the shell is a full arcHeight above the straight line.
            position.y += arcHeight * 4f * t * (1f - t);
            transform.position = position;
            if (t < 1f)
            {
                return;
            }
            m_Flying = false;
            Land();
        }

        private void OnDisable()
        {
            // A shell switched off in flight, for instance when pooled, stays still until
            // FireAtPoint starts it again.
            m_Flying = false;
        }

        private void Land()
        {
            BallisticAttack attack = GetComponent<BallisticAttack>();
            Damager damager = GetComponent<Damager>();
            Targetable hit = FindHit(attack);
            if (hit != null && attack != null && damager != null)
            {
                float rise = attack.TowerPtr != null ? attack.TowerPtr.attackRise : 0f;
                attack.attackRise = rise;
                // The boost lasts for this one hit only: with attackRise 0.5, a multiplier of 1
                // becomes 1.5, and it is then put back to 1.
                damager.damageMulti *= 1f + rise;
                attack.DealDamage(hit, attack.attributeId, damager.IsEnhancedBullet);
                damager.damageMulti = 1f;
            }
            Poolable.TryPool(gameObject);
        }

        private Targetable FindHit(BallisticAttack attack)
        {
            if (!AgentInsManager.instanceExists)
            {
                return null;
            }
            // Shells from an opponent-side tower search the opponent's agent list; all others
            // search the player's.
            bool opponent = attack != null && attack.TowerPtr != null && attack.TowerPtr.opponentSide;
            List<Agent> agents = opponent ? AgentInsManager.instance.oppoAgentList : AgentInsManager.instance.agentList;
            Agent nearest = null;
            // Starting at hitRadius rejects every agent farther away than that. Because the test
            // is <=, a later agent at the same distance as the current nearest replaces it.
            float nearestDistance = hitRadius;
            for (int i = 0; i < agents.Count; i++)
            {
                Agent agent = agents[i];
                if (agent == null || agent.isDead)
                {
                    continue;
                }
                Vector3 offset = agent.position - m_Target;
                offset.y = 0;
                float distance = offset.magnitude;
                if (distance <= nearestDistance)
                {
                    nearest = agent;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
    }
}
