/*
 * A debug panel for a running endless game. Start hides the panel, and OnClick shows it and labels
 * the current tower-merge mode, which OnClick5 flips via GameConfig.CreateRandomTower. The other
 * buttons add 1000 currency, place one named tower at a random spot, or call GuideEnergyUp(200).
 */
using UnityEngine;
using UnityEngine.UI;
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using TowerDefense.Towers;
using TowerDefense.Towers.Projectiles;
using Core.Utilities;
using DG.Tweening;
namespace TeldeVio
{
    public class GM : MonoBehaviour
    {
        public GameObject GMPanel;
        public Text RandomText;

        void Start()
        {
            OnClick7();
        }


        void Update()
        {
        }

        public void OnClick()
        {
            GMPanel.SetActive(true);
            if (GameConfig.CreateRandomTower)
            {
                RandomText.text = "合成模式（随机）";
            }
            else
            {
                RandomText.text = "合成模式（定向）";
            }
        }

        public void OnClick1()
        {
            EndlessLevelManager.Ins.Currency.AddCurrency(1000);
        }

        public void OnClick2()
        {
            Tower tower = EndlessRandomTower.Ins.getTowerByName(TowerName.CopyCatTower.ToString());
            int level = 0;
            // Before LEVELUP_TOWER_TIME the tower is placed at level 0; afterwards at
            // min(MinLevel, 1). A MinLevel of 3 still gives 1, and a MinLevel of 0 gives 0.
            if(EndlessUIStart.Ins. GameStartTime >= EndlessRandomTower.LEVELUP_TOWER_TIME)
            {
                level = Mathf.Min(EndlessGameUI.Ins.MinLevel, 1);
            }
            EndlessRandomTower.Ins.RandomPlaceTower(tower, level);
        }
        public void OnClick3()
        {
            // Same level rule as OnClick2, with the GrowUpTower.
            Tower tower = EndlessRandomTower.Ins.getTowerByName(TowerName.GrowUpTower.ToString());
            int level = 0;
            if (EndlessUIStart.Ins.GameStartTime >= EndlessRandomTower.LEVELUP_TOWER_TIME)
            {
                level = Mathf.Min(EndlessGameUI.Ins.MinLevel, 1);
            }
            EndlessRandomTower.Ins.RandomPlaceTower(tower, level);
        }

        public void OnClick4()
        {
            // Same level rule, with the BlinkTower.
            Tower tower = EndlessRandomTower.Ins.getTowerByName(TowerName.BlinkTower.ToString());
            int level = 0;
            if (EndlessUIStart.Ins.GameStartTime >= EndlessRandomTower.LEVELUP_TOWER_TIME)
            {
                level = Mathf.Min(EndlessGameUI.Ins.MinLevel, 1);
            }
            EndlessRandomTower.Ins.RandomPlaceTower(tower, level);
        }

        public void OnClick5()
        {
            // The label is rewritten right after the flip so it matches the new mode.
            GameConfig.CreateRandomTower = !GameConfig.CreateRandomTower;     
            if (GameConfig.CreateRandomTower)
            {
                RandomText.text = "合成模式（随机）";
            }
            else
            {
                RandomText.text = "合成模式（定向）";
            }
        }

        public void OnClick6()
        {
            EndlessUIStart.Ins.GuideEnergyUp(200);
        }

        public void OnClick7()
        {
            GMPanel.SetActive(false);
        }
    }
}
