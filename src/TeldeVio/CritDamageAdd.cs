namespace TeldeVio
{
    /// <summary>
    /// 宝石暴击伤害
    /// </summary>
    public class CritDamageAdd : EndlessBuff
    {
        /// <summary>
        /// The crit damage added to a gem's base crit: the sum of buff_effect[1] over the buffs
        /// that act on it. 0.5 makes a crit deal 2 times instead of 1.5 times.
        /// </summary>
        public float GetCritDamageRate(int gemId)
        {
            float critDamage = 0;

            for (int i = 0; i < BuffList.Count; i++)
            {
                if (IsEffective(BuffList[i], gemId))
                {
                    critDamage += BuffList[i].Config.buff_effect[1];
                }
            }
            return critDamage;
        }
    }
}
