namespace TowerDefense.Towers
{
    /// <summary>
    /// The gem towers' names (Tower.towerName) as the prefabs spell them: fire, water, wood. Tiles
    /// and appear effects pick the gem's look by name prefix, so no other tower's name starts with one.
    /// </summary>
    public enum TowerName
    {
        GrowUpTower,
        CopyCatTower,
        BlinkTower
    }
}
