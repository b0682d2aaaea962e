namespace TeldeVio
{
    /// <summary>
    /// How long a buff lasts: acts once when picked, for a number of rounds, or for the rest of the
    /// run.
    /// </summary>
    public enum EndlessBuffLifeCycleType
    {
        Once = 1,
        LimitedWave = 2,
        Forever = 3
    }
}
