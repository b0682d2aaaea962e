/*
 * Forwards OnFire to the assigned AttackAffector's FireProjectile.
 */
using UnityEngine;
using TowerDefense.Affectors;

namespace TeldeVio
{
    public class TowerFireTrigger : MonoBehaviour
    {
        public AttackAffector Affector;

        public void OnFire()
        {
            Affector.FireProjectile();
        }
    }
}
