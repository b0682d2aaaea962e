using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Settings and state of the run shared by the game's parts.
    /// </summary>
    public static class GameConfig
    {
        /// <summary>
        /// The tutorial runs until it has once been finished (PlayerPrefs GemBattleGuide 1).
        /// </summary>
        public static bool IsNewbie;

        /// <summary>
        /// Every table has been read.
        /// </summary>
        public static bool JsonReadDone;

        /// <summary>
        /// The scene the loading scene leads to.
        /// </summary>
        public static string NextSceneName = "EndlessBattle";

        /// <summary>
        /// A merge gives a random plain tower.
        /// </summary>
        public static bool CreateRandomTower;

        // Counters for the analytics.
        public static int EndlessOpenAttackTowerCount;
        public static int EndlessBuyTowerCount;
        public static int EndlessPortUseSkillTowerCount;

        /// <summary>
        /// Skill energy, up to battle 22.
        /// </summary>
        public static int EnergyCount;

        /// <summary>
        /// The fire skill's level, 1 to 5.
        /// </summary>
        public static int SkillLevel = 1;

        // Tutorial locks.
        public static bool CanDragTower = true;
        public static bool CanOpenNewTower = true;
        public static bool CanBuyNewTower = true;

        static GameConfig()
        {
            IsNewbie = PlayerPrefs.GetInt("GemBattleGuide") != 1;
        }
    }
}
