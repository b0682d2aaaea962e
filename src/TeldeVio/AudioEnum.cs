namespace TeldeVio
{
    /// <summary>
    /// The game's sounds.
    /// </summary>
    public enum AudioEnum
    {
        BGM2,
        UI,
        UIDisable,
        AttackTower,
        BossDie,
        BuffAppear,
        ChooseBuff,
        End,
    }
}
