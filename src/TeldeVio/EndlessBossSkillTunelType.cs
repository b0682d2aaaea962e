namespace TeldeVio
{
    /// <summary>
    /// Where on a tunnel a boss skill puts its objects: boss_skill.target[1]. Top is the
    /// lane's start, Center half a tunnel on, Bottom a full tunnel on.
    /// </summary>
    public enum EndlessBossSkillTunelType
    {
        Top = 1,
        Center = 2,
        Bottom = 3
    }
}
