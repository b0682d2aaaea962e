namespace TeldeVio
{
    /// <summary>
    /// A boss skill: the value is boss_skill.skill_class and the title sprite's name
    /// (UI/Endless/SkillTitle/{value}).
    /// </summary>
    public enum EndlessBossSkillType
    {
        ShieldWall = 1,
        BubbleBomb = 2,
        WoodPile = 3
    }
}
