namespace TeldeVio
{
    /// <summary>
    /// Event ids of the tutorial (values shared with the other id holders, see EventType).
    /// </summary>
    public enum GuideEventId
    {
        /// <summary>All monsters killed.</summary>
        KillDone = 6,
        /// <summary>Drag the towers.</summary>
        DragStep = 12,
        /// <summary>Flash the warning.</summary>
        ShowWarningTips = 13,
        AddCard = 16,
        CreateFireLv2 = 18,
        StartCharge = 19,
        ChargingEnd = 20,
        GenerateEnemy = 21,
        /// <summary>&lt;int gold&gt;.</summary>
        AddEnemy = 22,
        GetOneTowerPos = 23,
        CreateWaterLv1 = 24,
        ShowAllTowerPos = 25,
        CreateThirdWaveDone = 27,
        New_BuyNewTower = 29,
    }
}
