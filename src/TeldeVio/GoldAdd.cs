/*
 * Adds currency equal to buff_effect[1] of the newest buff, which AddBuff appends before calling
 * Handle.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using TowerDefense.Level;
using TeldeVio;
using TowerDefense.Towers;

namespace TeldeVio
{
    public class GoldAdd : EndlessBuff
    {
        public override void Handle()
        {
            Singleton<EndlessLevelManager>.instance.Currency.AddCurrency((int)BuffList[BuffList.Count - 1].Config.buff_effect[1]);
        }
    }
}
