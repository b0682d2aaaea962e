/*
 * Fires an instant hitscan attack and shows a muzzle effect chosen by the launch index. The
 * attack's duration is one fire interval from the AttackAffector, and the tower level's attack
 * bonus is copied onto the attack before it fires. Each launch starts a timer for a fifth of that
 * duration; Update ticks it, and on expiry stopParticle stops particleToPlay and the timer is
 * reset for the next shot.
 */
using ActionGameFramework.Health;
using Core.Utilities;
using UnityEngine;
using TowerDefense.Towers.Projectiles;
using TowerDefense.Affectors;

namespace TowerDefense.Towers.TowerLaunchers
{
    public class HitscanLauncher : Launcher
    {
        public GameObject fireParticleObj;
        public ParticleSystem fireParticleSystem1;
        public ParticleSystem fireParticleSystem2;
        protected Timer effectStopTimer;
        protected bool bTimerStart = false;
        protected int times = 0;
        void Awake()
        {
            // The 1-second time is replaced on each launch by SetTime.
            effectStopTimer = new Timer(1, stopParticle);
            bTimerStart = false;
        }

        protected void stopParticle()
        {
            if (particleToPlay)
            {
                particleToPlay.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        private void Update()
        {
            if (bTimerStart)
            {
                if (effectStopTimer.Tick(Time.deltaTime))
                {
                    bTimerStart = false;
                    effectStopTimer.Reset();
                }
            }
        }

        public override void Launch(Targetable enemy, GameObject attack, Transform firingPoint,int idx = 0)
        {
            HitscanAttack hitscanAttack = attack.GetComponent<HitscanAttack>();
            if (hitscanAttack == null)
            {
                return;
            }
            AttackAffector attackAffector = GetComponent<AttackAffector>();
            float attKeepTime = 0;
            if (attackAffector)
            {
                float fireRate = attackAffector.FireRate;
                if (fireRate > 0)
                {
                    attKeepTime = 1f / fireRate;
                }
            }
            // Expects the launcher to have a parent; attackRise is reset first so a missing
            // TowerLevel leaves no bonus from an earlier shot.
            TowerLevel towerLevel = transform.parent.GetComponent<TowerLevel>();
            hitscanAttack.attackRise = 0f;
            if (towerLevel != null)
            {
                hitscanAttack.attackRise = towerLevel.attackRise;
            }

            hitscanAttack.transform.position = firingPoint.position;
            hitscanAttack.AttackEnemy(firingPoint.position, enemy, attKeepTime);

            // Index 0 spawns a new effect object aimed at the enemy, using its first child's
            // ParticleSystem if the root has none; index 1 reuses fireParticleSystem1 and every
            // higher index fireParticleSystem2.
            if (idx == 0)
            {
                GameObject fireEffectObj = GameObject.Instantiate(fireParticleObj, firingPoint.position, Quaternion.identity);
                fireEffectObj.transform.LookAt(enemy.position);
                ParticleSystem fireEffect = fireEffectObj.GetComponent<ParticleSystem>();
                if (fireEffect == null)
                {
                    fireEffect = fireEffectObj.transform.GetChild(0).GetComponent<ParticleSystem>();
                }
                fireEffect?.Play();
            }
            else if (idx == 1)
            {
                PlayParticles(fireParticleSystem1,firingPoint.position,enemy.position);
            }
            else
            {
                PlayParticles(fireParticleSystem2, firingPoint.position, enemy.position);
            }
            // With a fire rate of 2, attKeepTime is 0.5 s and the timer runs 0.1 s; with no
            // affector or a zero rate both are 0.
            effectStopTimer.SetTime(attKeepTime / 5f);
            bTimerStart = true;
        }

    }
}
