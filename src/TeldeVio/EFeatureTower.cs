namespace TeldeVio
{
    /// <summary>
    /// What sets a tower apart from a plain gem tower (NULL): skill towers used up on a lane or the
    /// battle area, and towers with a rule of their own.
    /// </summary>
    public enum EFeatureTower
    {
        NULL = 0,
        Skill_Fire,
        Skill_Bomb,
        CopyCat,
        GrowUp,
        LightTower
    }
}
