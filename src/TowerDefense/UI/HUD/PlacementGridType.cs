namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// The kind of a placement cell: a wait-buy cell where bought gems wait, an opened cell, a
    /// destroyed one, or a combo cell.
    /// </summary>
    public enum PlacementGridType
    {
        ENone,
        EGridWaitBuy,
        EGridOpen,
        EGridDestroyed,
        EGridCombo
    }
}
