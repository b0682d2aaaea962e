/*
 * Places a random tower when this buff is picked, and pays currency instead if the placement
 * fails.
 */
using UnityEngine;
using Core.Utilities;
using TowerDefense.Towers;
using TowerDefense.Level;
using UnityEngine.UI;
using Protobuf;

namespace TeldeVio
{
    public class ObtainTower : EndlessBuff
    {
        public override void Handle()
        {
            // A Skill_Fire tower is requested while the game start time is at most
            // SKILL_TOWER_TIME, otherwise the NULL feature. buff_effect[1] minus one and 0 go to
            // RandomPlaceTower, and on failure buff_effect[2] is added as currency.
            bool withinSkillTowerTime = Singleton<EndlessUIStart>.instance.GameStartTime <= EndlessRandomTower.SKILL_TOWER_TIME;
            Tower tower = Singleton<EndlessRandomTower>.instance.GetRandomTower(withinSkillTowerTime ? EFeatureTower.Skill_Fire : EFeatureTower.NULL);
            // 放置塔不成功
            if (!Singleton<EndlessRandomTower>.instance.RandomPlaceTower(tower, (int)BuffList[BuffList.Count - 1].Config.buff_effect[1] - 1, 0))
            {
                // 添加钻石  buff_effect[2] 放置失败加钻石数
                Singleton<EndlessLevelManager>.instance.Currency.AddCurrency((int)BuffList[BuffList.Count - 1].Config.buff_effect[2]);
            }
        }
    }
}
