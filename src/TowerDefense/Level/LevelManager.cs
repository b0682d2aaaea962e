using Core.Economy;
using Core.Utilities;

namespace TowerDefense.Level
{
    /// <summary>
    /// The versus mode's level: its currency and the number of enemies alive. Endless mode uses
    /// EndlessLevelManager instead, and agents fall back to it when there is no LevelManager.
    /// </summary>
    public class LevelManager : Singleton<LevelManager>
    {
        public int startingCurrency;

        public Currency currency { get; protected set; }

        public int numberOfEnemies { get; protected set; }

        protected override void Awake()
        {
            base.Awake();
            currency = new Currency(startingCurrency);
        }

        public void IncrementNumberOfEnemies()
        {
            ++numberOfEnemies;
        }

        public void DecrementNumberOfEnemies()
        {
            --numberOfEnemies;
        }
    }
}
