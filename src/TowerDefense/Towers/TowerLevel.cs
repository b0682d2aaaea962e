using UnityEngine;

namespace TowerDefense.Towers
{
    /// <summary>
    /// One level of a tower: a child of the tower that holds this level's model and attack (the
    /// attack object, with its AttackAffector and launcher, is a direct child of this one). Only
    /// the tower's current level is active.
    /// </summary>
    public class TowerLevel : MonoBehaviour
    {
        /// <summary>
        /// Gold to upgrade to this level.
        /// </summary>
        public int cost;

        /// <summary>
        /// Gold a tower at this level sells for.
        /// </summary>
        public int sell;

        /// <summary>
        /// Played when a tower reaches this level by a merge or an upgrade.
        /// </summary>
        public ParticleSystem upgradeEffect;

        /// <summary>
        /// Shown while a dragged tower may be dropped on this one.
        /// </summary>
        public GameObject canPlaceEffect;

        private Tower m_Tower;

        /// <summary>
        /// The tower's attack bonus from a LightTower beside it (0.1 is +10%).
        /// </summary>
        public float attackRise
        {
            get
            {
                if (m_Tower == null)
                {
                    m_Tower = GetComponentInParent<Tower>();
                }
                return m_Tower != null ? m_Tower.attackRise : 0f;
            }
        }

        public void PlayUpGradeEffect()
        {
            if (upgradeEffect != null)
            {
                upgradeEffect.Play();
            }
        }

        public void SetCanPlace(bool canPlace)
        {
            if (canPlaceEffect != null)
            {
                canPlaceEffect.SetActive(canPlace);
            }
        }
    }
}
