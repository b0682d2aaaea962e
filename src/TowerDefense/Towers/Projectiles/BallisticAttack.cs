/*
 * Applies a ballistic projectile's hit to an enemy, with the rule chosen by the enemy's spawn
 * type. Normal agents take the Damager's damage plus endless-mode attack buffs and, on a crit
 * roll, a crit multiplier; chain explosions, the tower attribute's slow or shield-break effect,
 * floating damage text and a hit reaction follow. Bubble bombs only broadcast an arrival event,
 * and wood piles take plain damage, scaled for one attribute id. The Damager is fetched in Awake,
 * so DealDamage must run after it.
 */
using System;
using UnityEngine;
using ActionGameFramework.Health;
using ActionGameFramework.Projectiles;
using TowerDefense.Agents;
using TowerDefense.UI.HUD;
using Core.Utilities;
using TeldeVio;
using EventCenter = TeldeVio.EventCenter;

namespace TowerDefense.Towers.Projectiles
{
    /// <summary>
    /// Handles dealing damage for a ballistic tower.
    /// </summary>
    [RequireComponent(typeof(Damager))]
    public class BallisticAttack : MonoBehaviour
    {
        /// <summary>
        /// Only its sign is read here: any value above zero turns on chain explosions and the
        /// explosion count broadcast.
        /// </summary>
        public float chainAttackRate;
        public float attackRise { get; set; }
        /// <summary>
        /// Field used by normal hits to pick attack buffs and, through its floored ten-thousands
        /// part, the on-hit effect.
        /// </summary>
        public int attributeId;
        /// <summary>
        /// Bonus every crit gets before buff bonuses, so a crit deals at least 1.5 times the
        /// damage.
        /// </summary>
        private float baseCritDamageRate = 0.5f;
        protected Damager damager;
        public Tower TowerPtr;

        public void DealDamage(Targetable enemy,int attributeId = -1, bool isEnhancedBullet = false)
        {
            // Spawn types outside the three cases take nothing from this hit.
            SpawnAgentType agentType = (enemy as Agent).AgentType;
            switch (agentType)
            {
                case SpawnAgentType.Normal:
                    HandleNormal(enemy, isEnhancedBullet);
                    break;
                case SpawnAgentType.BubbleBomb:
                    HandleBubbleBomb(enemy);
                    break;
                case SpawnAgentType.WoodPile:
                    // Only wood piles read the attributeId argument; normal hits use the field of
                    // the same name.
                    HandleWoodPile(enemy,attributeId);
                    break;
            }
        }

        private void HandleWoodPile(Targetable enemy,int attributeId)
        {
            float finalDamage = damager.finalDamage;
            // Id 10101 scales the damage by the pile's FireHurtRate; any other id, including the
            // default -1, leaves the Damager's damage unchanged.
            if(attributeId == 10101)
            {
                var wood = enemy as WoodPileAgent;
                finalDamage *= wood.FireHurtRate;
            }
            // Position is read before TakeDamage so the damage text appears where the hit landed.
            Vector3 position = enemy.position;
            enemy.TakeDamage(finalDamage, enemy.position, damager.alignmentProvider);
            EndlessGameUI.instance.generateBloodText(position, finalDamage, false, false);
        }

        private void HandleBubbleBomb(Targetable enemy)
        {
            EventCenter.Ins.BroadCast<int>((int)EventDefine.FlyObjectArrive, (enemy as BubbleBombAgent).Id);
        }

        private bool IsCrit()
        {
            var buff = EndlessBuffManager.instanceExists ? EndlessBuffManager.instance.GetBuffInstanceByType(EndlessBuffEffectType.CritProbabilityAdd) as CritProbabilityAdd : null;
            if (buff == null)
            {
                return false;
            }
            float crit = buff.GetCrit(TowerPtr.attributeId, 0);

            // Unity's float Range includes both ends, so a crit value of 1 always crits.
            return UnityEngine.Random.Range(0f, 1f) <= crit;
        }

        private float GetCritDamageRate()
        {
            var buff = EndlessBuffManager.instance.GetBuffInstanceByType(EndlessBuffEffectType.CritDamageAdd) as CritDamageAdd;
            if (buff != null)
            {
                return buff.GetCritDamageRate(TowerPtr.attributeId);
            }

            return 0f;
        }

        private void HandleNormal(Targetable enemy,bool isEnhancedBullet)
        {
            float finalDamage = damager.finalDamage;
            // The crit roll comes before the buff bonus, but its multiplier applies to the buffed
            // damage: 100 base plus 40 from buffs, with a 0.2 crit-damage buff, gives 140 × 1.7 =
            // 238.
            bool isCrit = IsCrit();
            finalDamage += ProcessEndlessBuffAttack(finalDamage);

            if (isCrit)
            {
                finalDamage *= (1 + baseCritDamageRate + GetCritDamageRate());
            }

            // StartExplodeAttack returns how many agents the explosion hit; one is added if the
            // primary target dies, and the count is only broadcast when it exceeds one.
            int explosionAttackCount = 0;
            if (chainAttackRate > 0)
            {
                explosionAttackCount = AgentInsManager.instance.StartExplodeAttack(enemy as Agent, finalDamage);
            }
            // liveID is saved so the hit reaction below is skipped if TakeDamage left this object
            // standing for a different life.
            int agentId = enemy.liveID;
            Vector3 position = enemy.position;
            enemy.TakeDamage(finalDamage, enemy.position, damager.alignmentProvider);
            if (chainAttackRate > 0)
            {
                if (enemy.isDead)
                {
                    explosionAttackCount++;
                }
                if (explosionAttackCount > 1)
                {
                    EventCenter.Ins.BroadCast<int>((int)EventDefine.AddExplosionCount, explosionAttackCount);
                }
            }

            // Gets the final damage after buffs and crit, and the field attributeId rather than
            // DealDamage's argument.
            ProcessTowerAttributeAttack(enemy, finalDamage, attributeId);

            // Opponent agents get no damage text; GameUI is preferred when both UIs exist.
            if (!enemy.opponentAgent)
            {
                if (GameUI.instanceExists)
                {
                    GameUI.instance.generateBloodText(position, finalDamage, isCrit, false);
                }
                else if (EndlessGameUI.instanceExists)
                {
                    EndlessGameUI.instance.generateBloodText(position, finalDamage, isCrit);
                }
            }

            if (!enemy.isDead)
            {
                if (agentId == enemy.liveID)
                {
                    var agent = enemy as Agent;
                    agent.PlayOnHit();
                    if (TowerPtr != null & isEnhancedBullet)
                    {
                        agent.AgentBeRepelled();
                    }
                }
            }
        }

        protected float ProcessEndlessBuffAttack(float finalDamage)
        {
            if (EndlessBuffManager.instanceExists == false)
            {
                return 0;
            }
            var buffList = EndlessBuffManager.instance.GetBuffListByEffectType(EndlessBuffEffectType.AttackAdd, attributeId);
            if (buffList.Count == 0)
            {
                return 0;
            }
            float percentSum = 0; float extraSum = 0;
            for (int i = 0; i < buffList.Count; ++i)
            {
                percentSum += buffList[i].Config.buff_effect[1];
                extraSum += buffList[i].Config.buff_effect[2];
            }

            // Percent and flat parts are summed across buffs: on 100 damage, buffs of (10%, +5)
            // and (20%, +5) return 100 × 0.30 + 10 = 40 extra.
            return finalDamage * (percentSum / 100) + extraSum;
        }

        protected void ProcessTowerAttributeAttack(Targetable enemy,float damage,int attributeId)
        {
            // The id divided by 10000 and floored picks the effect: 20301 gives 2 (slow), 50001
            // gives 5 (shield break), others none.
            int towerAttType = (int)Math.Floor(attributeId / 10000f);
            switch (towerAttType)
            {
                case 2:
                    var slowDown = EndlessBuffManager.instanceExists ? EndlessBuffManager.instance.GetBuffInstanceByType(EndlessBuffEffectType.SlowDown) as SlowDown : null;

                    // Slow is 0.15 plus any SlowDown buff bonus for the tower's attribute, and the
                    // enemy is tinted blue.
                    enemy.addSpeedSlowRate(0.15f + (slowDown != null ? slowDown.GetSlowDownAdd(TowerPtr.attributeId) : 0));
                    enemy.SetTargetableMatColor(Color.blue);
                    break;
                case 5:
                    enemy.bShieldBreak = true;
                    break;
            }
        }

        protected virtual void Awake()
        {
            damager = GetComponent<Damager>();
            attackRise = 0;
        }
    }
}
