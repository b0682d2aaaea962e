namespace TeldeVio
{
    /// <summary>
    /// 宝石暴击率
    /// </summary>
    public class CritProbabilityAdd : EndlessBuff
    {
        /// <summary>
        /// The crit probability (0 to 1) of a gem: the base in percent plus buff_effect[1] of every
        /// buff that acts on it. E.g. base 0 with buffs of 0.1 and 0.15 gives 0.25.
        /// </summary>
        public float GetCrit(int gemId, int basePercent)
        {
            float crit = basePercent / 100f;

            for (int i = 0; i < BuffList.Count; i++)
            {
                if (IsEffective(BuffList[i], gemId))
                {
                    crit += BuffList[i].Config.buff_effect[1];
                }
            }
            return crit;
        }
    }
}
