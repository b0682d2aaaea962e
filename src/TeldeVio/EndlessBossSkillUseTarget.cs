namespace TeldeVio
{
    /// <summary>
    /// What a boss skill is used on: boss_skill.target[0].
    /// </summary>
    public enum EndlessBossSkillUseTarget
    {
        Tower = 1,
        Agent = 2,
        Tunel = 3
    }
}
