namespace TeldeVio
{
    /// <summary>
    /// Steps of the boss skill scheduler; Init (idle) is the default.
    /// </summary>
    public enum EndlessBossSkillState
    {
        Init = 0,
        Wait,
        FloatWord,
        PerformAction,
        ReleaseSkill
    }
}
