namespace TeldeVio
{
    /// <summary>
    /// 宝石暴击子弹. Holds its buffs like the other handlers; no tower reads it.
    /// </summary>
    public class CritBulletAdd : EndlessBuff
    {
    }
}
