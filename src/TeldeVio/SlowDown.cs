/*
 * Sums the slow amounts of every buff that applies to a gem.
 */
using Core.Utilities;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// 宝石减速
    /// </summary>
    public class SlowDown : EndlessBuff
    {
        public float GetSlowDownAdd(int gemId)
        {
            float slowDownAdd = 0;

            for (int i = 0; i < BuffList.Count; i++)
            {
                // 满足减速的buff效果
                if (IsEffective(BuffList[i], gemId))
                {
                    // 减速求和
                    slowDownAdd += BuffList[i].Config.buff_effect[1];
                }

            }
            // No cap is applied, e.g. 0.1 and 0.15 give 0.25; no matching buff gives 0.
            return slowDownAdd;
        }
    }
}
