/*
 * Gives the fire-speed bonus for a gem, taken from the buffs that apply to it.
 */
using Core.Utilities;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// 火塔充能速度
    /// </summary>
    public class FireRateAdd : EndlessBuff
    {
        public float GetFireSpeedAdd(int gemId)
        {
            float fireSpeedAdd = 0;

            for (int i = 0; i < BuffList.Count; i++)
            {
                // 满足充能速度的buff效果
                if (IsEffective(BuffList[i], gemId))
                {
                    // Takes the largest buff_effect[1] rather than a sum, e.g. 0.2 and 0.5 give
                    // 0.5; no matching buff gives 0.
                    if (BuffList[i].Config.buff_effect[1] > fireSpeedAdd)
                    {
                        fireSpeedAdd = BuffList[i].Config.buff_effect[1];
                    }          
                }
            }
            return fireSpeedAdd;
        }
    }
}
