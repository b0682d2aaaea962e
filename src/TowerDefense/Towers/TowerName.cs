namespace TowerDefense.Towers
{
    /// <summary>
    /// The towers' names (Tower.towerName) as the prefabs spell them. The three gem towers come first
    /// (fire, water, wood); the feature towers' names start with none of the gem names, because tiles
    /// and appear effects pick the gem's look by name prefix.
    /// </summary>
    public enum TowerName
    {
        GrowUpTower,
        CopyCatTower,
        BlinkTower,
        SkillFireTower,
        SkillBombTower,
        CopyTower,
        GrowTower,
        LightTower
    }
}
