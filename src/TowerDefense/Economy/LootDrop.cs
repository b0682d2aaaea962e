/*
 * Pays gold when the agent on this object dies: enabling subscribes OnDied to its
 * DamageableBehaviour's died event and disabling unsubscribes, so handlers never pile up across
 * pooled re-enables.
 */
using UnityEngine;
using Core.Health;
using TeldeVio;
using TowerDefense.Level;

namespace TowerDefense.Economy
{
    /// <summary>
    /// Pays lootDropped gold when its agent is killed, and plays the gold-gain effect.
    /// </summary>
    public class LootDrop : MonoBehaviour
    {
        public int lootDropped;

        private DamageableBehaviour m_Damageable;

        private void OnEnable()
        {
            m_Damageable = GetComponent<DamageableBehaviour>();
            if (m_Damageable != null)
            {
                m_Damageable.died += OnDied;
            }
        }

        private void OnDisable()
        {
            if (m_Damageable != null)
            {
                m_Damageable.died -= OnDied;
            }
        }

        private void OnDied(DamageableBehaviour damageable)
        {
            // Zero or negative loot pays nothing and plays no gold effect.
            if (lootDropped <= 0)
            {
                return;
            }
            // Gold goes to the endless level's currency.
            EndlessLevelManager.instance.Currency.AddCurrency(lootDropped);
            EventCenter.Ins.BroadCast(TeldeVio.EventType.playGetGoldNum);
        }
    }
}
