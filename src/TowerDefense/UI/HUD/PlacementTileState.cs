namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// Whether a tower stands on a placement tile.
    /// </summary>
    public enum PlacementTileState
    {
        Empty,
        Filled
    }
}
