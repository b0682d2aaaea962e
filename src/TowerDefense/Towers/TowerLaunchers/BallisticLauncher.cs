/*
 * Fires a ballistic projectile from the firing point at the enemy's current position, with no lead
 * for its movement. If the object lacks a BallisticProjectile it is logged and destroyed at once.
 */
using UnityEngine;


using ActionGameFramework.Projectiles;
using ActionGameFramework.Health;

namespace TowerDefense.Towers.TowerLaunchers
{
    public class BallisticLauncher : Launcher
    {
        public GameObject fireParticleObj;
        public override void Launch(Targetable enemy, GameObject projectile, Transform firingPoint,int idx = 0)
        {
            Vector3 firingPos = firingPoint.position;
            BallisticProjectile ballisticProjectile = projectile.GetComponent<BallisticProjectile>();
            if (ballisticProjectile == null)
            {
                Debug.LogError("No ballistic projectile attached to projectile");
                DestroyImmediate(projectile);
                return;
            }
            ballisticProjectile.FireAtPoint(firingPos, enemy.position);
        }
        
    }
}
