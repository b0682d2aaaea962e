/*
 * Shortens a tower's fire interval by the buffs that apply to its gem.
 */
using Core.Utilities;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    // 宝石减少塔攻击CD
    public class DecreaseTowerAttackCD : EndlessBuff
    {
        public float GetDecreaseCD(int gemId, float fireDuration)
        {
            float decreasedCD = fireDuration;

            for (int i = 0; i < BuffList.Count; i++)
            {
                // 满足减少攻击cd的buff效果
                if (IsEffective(BuffList[i], gemId))
                {
                    // Each matching buff subtracts buff_effect[1]. Once the result drops to that
                    // buff's buff_effect[2], it is clamped there and later buffs are skipped, e.g.
                    // 2.0 minus 0.5 twice with a floor of 1.2 gives 1.2.
                    decreasedCD -= BuffList[i].Config.buff_effect[1];
                    if(decreasedCD <= BuffList[i].Config.buff_effect[2])
                    {
                        decreasedCD = BuffList[i].Config.buff_effect[2];
                        break;
                    }
                }
            }
            return decreasedCD;
        }
    }
}
