using UnityEngine;
using Core.Health;

namespace TeldeVio
{
    /// <summary>
    /// The health bar above an agent (a child of it, so it follows). The bar's x scale is the
    /// health left; the bar is hidden at full health.
    /// </summary>
    public class HealthVisualizer : MonoBehaviour
    {
        public Transform healthBar;

        public Transform backgroundBar;

        private DamageableBehaviour m_Damageable;

        private void Update()
        {
            if (m_Damageable == null)
            {
                m_Damageable = GetComponentInParent<DamageableBehaviour>();
            }
            if (m_Damageable != null)
            {
                SetHealthLevel(m_Damageable.configuration.normalisedHealth);
            }
        }

        public void SetHealthLevel(float normalizedHealth)
        {
            normalizedHealth = Mathf.Clamp01(normalizedHealth);
            Vector3 scale = healthBar.localScale;
            scale.x = normalizedHealth;
            healthBar.localScale = scale;

            bool show = normalizedHealth < 1f;
            healthBar.gameObject.SetActive(show);
            if (backgroundBar != null)
            {
                backgroundBar.gameObject.SetActive(show);
            }
        }
    }
}
