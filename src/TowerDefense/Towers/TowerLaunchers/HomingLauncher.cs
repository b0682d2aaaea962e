/*
 * Fires a homing projectile at a lead point computed from the firing position, the enemy's
 * position and velocity, and the projectile's start speed and acceleration. The homing target is
 * set before FireAtPoint, and the muzzle particles are aimed at the predicted point.
 */
using ActionGameFramework.Projectiles;
using ActionGameFramework.Health;
using ActionGameFramework.Helpers;
using Core.Utilities;
using TowerDefense.Towers;
using UnityEngine;

namespace TowerDefense.Towers.TowerLaunchers
{
    public class HomingLauncher : Launcher
    {
        public ParticleSystem fireParticleSystem;
        public override void Launch(Targetable enemy, GameObject attack, Transform firingPoint,int idx = 0)
        {
            HomingLinearProjectile projectile = attack.GetComponent<HomingLinearProjectile>();
            if (projectile == null)
            {
                Debug.LogError("No HomingLinearProjectile attached to attack object");
                return;
            }

            Vector3 firingPos = firingPoint.position;
            Vector3 predictedTargetPos
                = Ballistics.CalculateLinearLeadingTargetPoint(firingPos, enemy.position, enemy.velocity,
                    projectile.startSpeed, projectile.acceleration);

            projectile.SetHomingTarget(enemy);
            projectile.FireAtPoint(firingPos, predictedTargetPos);

            PlayParticles(fireParticleSystem, firingPos, predictedTargetPos);
        }
        
    }
}
