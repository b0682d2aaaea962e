namespace TowerDefense.Level
{
    /// <summary>
    /// The states of a level: Intro, then SpawningEnemies, AllEnemiesSpawned and Win; Lose can come
    /// at any time.
    /// </summary>
    public enum LevelState
    {
        Intro,
        Building,
        SpawningEnemies,
        AllEnemiesSpawned,
        Lose,
        Win
    }
}
