/*
 * Shortens a charge time by every held buff of this type, with no per-gem filter.
 */
using Core.Utilities;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    // 木塔充能时间减少
    public class DecreaseWoodChargeTime : EndlessBuff
    {
        public float GetWoodChargeTime(float preTime)
        {
            float newTime = preTime;
            for (int i = 0; i < BuffList.Count; i++)
            {
                newTime -= BuffList[i].Config.buff_effect[1];
                // Each buff subtracts buff_effect[1], and a result below buff_effect[2] is clamped
                // there and stops the loop. A result exactly at the floor keeps going.
                if(newTime < BuffList[i].Config.buff_effect[2])
                {
                    newTime = BuffList[i].Config.buff_effect[2];
                    break;
                }
            }

            return newTime;
        }
    }
}
