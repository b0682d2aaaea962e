using System.Collections.Generic;

namespace TeldeVio
{
    /// <summary>
    /// A row of the endless_buff table.
    /// </summary>
    public class endless_buff
    {
        public int id;
        public string name;
        public string brief;
        public int image;
        public int rare;

        /// <summary>
        /// Times the buff can be picked in a run; 0 is no limit.
        /// </summary>
        public int get_times;

        /// <summary>
        /// [0] EndlessBuffEffectType, then the effect's values.
        /// </summary>
        public List<float> buff_effect;

        /// <summary>
        /// [0] EndlessBuffUseTarget, [1] element (1 fire, 2 water, 3 wood) or gem id.
        /// </summary>
        public List<int> target_type;

        /// <summary>
        /// [0] EndlessBuffLifeCycleType, [1] rounds for LimitedWave.
        /// </summary>
        public List<int> life_cycle;

        /// <summary>
        /// [0] first and [1] last level at which the buff is offered.
        /// </summary>
        public List<int> level;
    }
}
