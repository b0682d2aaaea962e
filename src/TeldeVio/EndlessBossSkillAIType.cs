namespace TeldeVio
{
    /// <summary>
    /// How a boss skill decides when it may be released.
    /// </summary>
    public enum EndlessBossSkillAIType
    {
        Normal
    }
}
