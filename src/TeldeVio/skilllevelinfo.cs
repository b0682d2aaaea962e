using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the skilllevelinfo table: a skill (or skill tower) at one level.
    /// </summary>
    public class skilllevelinfo
    {
        public int id;
        public int level;

        /// <summary>
        /// Energy the skill button costs.
        /// </summary>
        public int cost;

        /// <summary>
        /// [1] percent of the target's max health, [2] flat damage.
        /// </summary>
        public List<float> skilleffect;

        /// <summary>
        /// [1] the bomb's radius.
        /// </summary>
        public List<float> atcmod;
    }
}
