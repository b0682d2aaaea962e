namespace TeldeVio
{
    /// <summary>
    /// The state of one lane's spawning in a round. The default is Spawning, never Destroyed.
    /// </summary>
    public enum EndlessWaveLineState
    {
        Spawning,
        SpawnCompleted,
        Destroyed
    }
}
