namespace TowerDefense.Towers.Placement
{
    /// <summary>
    /// Whether a tower fits on a set of grid cells.
    /// </summary>
    public enum TowerFitStatus
    {
        Fits,
        Overlaps,
        OutOfBounds
    }
}
