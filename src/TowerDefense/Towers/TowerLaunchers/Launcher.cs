/*
 * Base for tower launchers that take attack objects from a pool and hand them to the subclass's
 * single-target Launch. Before each launch, damage settings are copied from the template attack
 * object onto the pooled copy. The multi-target form spreads enemies over firing points in turn
 * and passes each enemy's index, which subclasses may use to pick effects.
 */
using System.Collections.Generic;
using UnityEngine;
using ActionGameFramework.Health;
using Core.Utilities;
using TowerDefense.Towers.Projectiles;

namespace TowerDefense.Towers.TowerLaunchers
{
    public abstract class Launcher : MonoBehaviour, ILauncher
    {
        public abstract void Launch(Targetable enemy, GameObject attack, Transform firingPoint,int idx = 0 );

        public virtual void Launch(List<Targetable> enemies, GameObject attack, Transform[] firingPoints, int maxAttack = 1)
        {
            int enemiesCount = enemies.Count;
            int firingIdx = 0;
            int firingPointsCount = firingPoints.Length;
            // At most maxAttack enemies are fired at; firing points rotate, so three enemies and
            // two points use points 0, 1, 0.
            enemiesCount = enemiesCount > maxAttack ? maxAttack : enemiesCount;
            for (int i = 0; i < enemiesCount; ++i)
            {
                Targetable target = enemies[i];
                Transform firingPoint = firingPoints[firingIdx];
                firingIdx = (firingIdx + 1) % firingPointsCount;
                Poolable poolable = Poolable.TryGetPoolable<Poolable>(attack);
                if (poolable == null)
                {
                    // A failed pool fetch ends the whole volley, not just this enemy.
                    return;
                }
                var damager = poolable.gameObject.GetComponent<Damager>();
                if (damager)
                {
                    var template = attack.GetComponent<Damager>();
                    damager.inSceneUpGradeDamage = template.inSceneUpGradeDamage;
                    damager.doubleHit = template.doubleHit;
                }
                // The loop index is passed as idx, so later enemies in a volley can get different
                // effects.
                this.Launch(target,poolable.gameObject, firingPoint, i);
            }
        }

        public virtual void Launch(Targetable enemy, GameObject attack, Transform[] firingPoints)
        {
            Poolable poolable = Poolable.TryGetPoolable<Poolable>(attack);
            if (poolable == null)
            {
                return;
            }
            var damager = poolable.gameObject.GetComponent<Damager>();

            if (damager)
            {
                // The single-target form also copies IsEnhancedBullet and damageMulti, and then
                // sets the template's multiplier back to 1 so it applies to this shot only.
                damager.IsEnhancedBullet = attack.GetComponent<Damager>().IsEnhancedBullet;
                var template = attack.GetComponent<Damager>();
                damager.inSceneUpGradeDamage = template.inSceneUpGradeDamage;
                damager.doubleHit = template.doubleHit;
                damager.damageMulti = template.damageMulti;
                template.damageMulti = 1;
            }
            // Always fires from the first firing point.
            this.Launch(enemy, poolable.gameObject, firingPoints[0], 0);
        }

        protected ParticleSystem particleToPlay;

        /// <summary>
        /// A null particle system is ignored; otherwise it is moved to the origin and turned toward
        /// the look position before playing.
        /// </summary>
        public void PlayParticles(ParticleSystem particleSystemToPlay, Vector3 origin, Vector3 lookPosition)
        {
            if (particleSystemToPlay == null)
            {
                return;
            }
            particleSystemToPlay.transform.position = origin;
            particleSystemToPlay.transform.LookAt(lookPosition);
            particleSystemToPlay.Play();
        }
        public Transform GetRandomTransform(Transform[] launchPoints)
        {
            // The integer Range excludes its upper bound, so any element can be picked.
            return launchPoints[Random.Range(0, launchPoints.Length)];
        }
    }
}
