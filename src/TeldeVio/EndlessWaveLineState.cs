namespace TeldeVio
{
    /// <summary>
    /// The state of one lane's spawning in a round. A lane that has not started spawning counts as
    /// completed (the default), so restarting or stopping the waves passes it by.
    /// </summary>
    public enum EndlessWaveLineState
    {
        SpawnCompleted,
        Spawning,
        Destroyed
    }
}
